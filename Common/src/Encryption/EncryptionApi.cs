namespace Encryption
{
    using System;
    using System.Security.Cryptography;
    using System.Text;
    using EncryptionModule;
    using selmcrmi;

    /// <summary>
    /// Encrypts the anonymized event fields (AES, key derived from the composed anonymization passwords)
    /// and decrypts them again once the same key is given. A value is Base64 of IV + cipher text.
    /// </summary>
    public static class EncryptionApi
    {
        private static readonly byte[] salt = Encoding.UTF8.GetBytes("anonymized event fields");
        private static byte[] decryptionKey;

        private static byte[] DeriveKey(string composedPasswords)
        {
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(composedPasswords, salt, 10000))
                return kdf.GetBytes(32);
        }

        /// <summary>
        /// Encrypts with the passwords of the settings
        /// </summary>
        public static string EncryptStringForAnon(string value)
        {
            byte[] key = DeriveKey(EncryptionSettings.ComposePasswords(EncryptionSettings.Password1, EncryptionSettings.Password2));
            return Encrypter.Encrypt(key, value ?? "");
        }

        /// <summary>
        /// Sets the key for DecryptStringForAnon (the ComposePasswords result of the two passwords)
        /// </summary>
        public static void InitializeAnonDecryption(string composedPasswords)
        {
            decryptionKey = DeriveKey(composedPasswords);
        }

        /// <summary>
        /// Decrypts a value of EncryptStringForAnon; throws when the key is wrong or was not initialized
        /// </summary>
        public static string DecryptStringForAnon(string value)
        {
            if (decryptionKey == null)
                throw new InvalidOperationException("Anonymization decryption was not initialized");
            return Encrypter.Decrypt(decryptionKey, value);
        }
    }
}
