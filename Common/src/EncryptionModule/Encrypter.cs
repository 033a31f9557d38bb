namespace EncryptionModule
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Keeps settings such as proxy credentials encrypted in the settings files (AES, reversible).
    /// </summary>
    public static class Encrypter
    {
        private static readonly byte[] _salt = Encoding.ASCII.GetBytes("EncryptionModule.Settings");

        /// <summary>
        /// Encrypts a text: base64 of the IV followed by the cipher text; empty stays empty
        /// </summary>
        public static string Encrypt(string text)
        {
            return string.IsNullOrEmpty(text) ? "" : Encrypt(Key(), text);
        }

        /// <summary>
        /// Gives back the text that Encrypt was given
        /// </summary>
        public static string Decrypt(string encrypted)
        {
            return string.IsNullOrEmpty(encrypted) ? "" : Decrypt(Key(), encrypted);
        }

        /// <summary>
        /// AES with that key: base64 of a new IV followed by the cipher text of the UTF-8 text
        /// </summary>
        internal static string Encrypt(byte[] key, string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(text);
                        cs.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// The text that Encrypt(key, text) was given; throws when the key is wrong
        /// </summary>
        internal static string Decrypt(byte[] key, string encrypted)
        {
            byte[] all = Convert.FromBase64String(encrypted);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(all, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(all, iv.Length, all.Length - iv.Length));
            }
        }

        private static byte[] Key()
        {
            using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes("EncryptionModule.Encrypter", _salt, 1000))
                return key.GetBytes(32);
        }
    }
}
