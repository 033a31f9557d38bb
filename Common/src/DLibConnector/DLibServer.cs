namespace DLibConnector
{
    using System.IO;

    /// <summary>
    /// The store's server: here the in-process store itself.
    /// </summary>
    public class DLibServer
    {
        internal DLibServer()
        {
        }

        /// <summary>
        /// Answers when the main database's folder can be reached (it is made when missing); throws otherwise
        /// </summary>
        public void Ping()
        {
            Directory.CreateDirectory(DBaseConnections.MainFileStorage.Path);
        }

        /// <summary>
        /// Whether the password opens the database: true for a database that is not encrypted,
        /// false for one that does not exist. The right password also unlocks the database as
        /// already opened in this process, as a server keeps it for its clients.
        /// </summary>
        public bool DBaseIsPasswordOK(string path, string name, string password)
        {
            return FileDBase.Exists(path, name) && DLibAPI.Get(path, name).Unlock(password);
        }
    }
}
