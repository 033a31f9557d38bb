namespace DLibCommon.Encryption
{
    using System.Collections.Generic;
    using System.Security.Cryptography;

    /// <summary>
    /// The 256-bit key that a password gives with a salt (PBKDF2 over HMAC-SHA256). Keys already
    /// derived are kept, since a database derives the same key each time it reads its files.
    /// </summary>
    public static class PasswordKey
    {
        private const int Iterations = 10000;
        private static readonly Dictionary<string, byte[]> keys = new Dictionary<string, byte[]>();

        public static byte[] Derive(string password, byte[] salt)
        {
            string id = System.Convert.ToBase64String(salt) + "\n" + password;
            lock (keys)
            {
                byte[] key;
                if (!keys.TryGetValue(id, out key))
                {
                    using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password ?? string.Empty, salt, Iterations, HashAlgorithmName.SHA256))
                        key = keys[id] = kdf.GetBytes(32);
                }
                return key;
            }
        }

        public static byte[] NewSalt()
        {
            byte[] salt = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);
            return salt;
        }
    }
}
