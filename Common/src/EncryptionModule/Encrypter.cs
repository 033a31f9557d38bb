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
        /// encrypts a text: base64 of the IV followed by the cipher text; empty stays empty
        /// </summary>
        public static string Encrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            using (Aes aes = CreateAes())
            {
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
        /// gives back the text that Encrypt was given
        /// </summary>
        public static string Decrypt(string encrypted)
        {
            if (string.IsNullOrEmpty(encrypted))
                return "";
            byte[] all = Convert.FromBase64String(encrypted);
            using (Aes aes = CreateAes())
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(all, iv, iv.Length);
                aes.IV = iv;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(all, iv.Length, all.Length - iv.Length);
                    }
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
        }

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes("EncryptionModule.Encrypter", _salt, 1000))
            {
                aes.Key = key.GetBytes(32);
            }
            return aes;
        }
    }
}
