namespace DLibConnector
{
    /// <summary>
    /// What DLibAPI.DBaseOpen opens: the database (Path, Name) and its password.
    /// </summary>
    public class DConnectionInfo
    {
        public string Path { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Whether a database that does not exist yet is created encrypted with EncryptionPassword
        /// </summary>
        public bool IsEncrypted { get; set; }

        public string EncryptionPassword { get; set; }
    }
}
