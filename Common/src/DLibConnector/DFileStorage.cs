namespace DLibConnector
{
    /// <summary>
    /// Where a database's files are: the folder Path and the database's name DbName.
    /// </summary>
    public class DFileStorage
    {
        public string Path { get; set; }

        public string DbName { get; set; }
    }
}
