namespace Encryption
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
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
        /// encrypts with the passwords of the settings
        /// </summary>
        public static string EncryptStringForAnon(string value)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(EncryptionSettings.ComposePasswords(EncryptionSettings.Password1, EncryptionSettings.Password2));
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(value ?? "");
                        cs.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// sets the key for DecryptStringForAnon (the ComposePasswords result of the two passwords)
        /// </summary>
        public static void InitializeAnonDecryption(string composedPasswords)
        {
            decryptionKey = DeriveKey(composedPasswords);
        }

        /// <summary>
        /// decrypts a value of EncryptStringForAnon; throws when the key is wrong or was not initialized
        /// </summary>
        public static string DecryptStringForAnon(string value)
        {
            if (decryptionKey == null)
                throw new InvalidOperationException("Anonymization decryption was not initialized");
            byte[] data = Convert.FromBase64String(value);
            using (Aes aes = Aes.Create())
            {
                aes.Key = decryptionKey;
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
