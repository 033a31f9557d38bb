namespace DLibCommon.Meta
{
    /// <summary>
    /// What a database says of itself.
    /// </summary>
    public class DBaseMetadata
    {
        internal DBaseMetadata(bool encrypted)
        {
            Encrypted = encrypted;
        }

        /// <summary>
        /// True when the database's files are encrypted with a password
        /// </summary>
        public bool Encrypted { get; private set; }
    }
}
