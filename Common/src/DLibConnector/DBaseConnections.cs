namespace DLibConnector
{
    using System.IO;

    /// <summary>
    /// The databases the product works on.
    /// </summary>
    public static class DBaseConnections
    {
        /// <summary>
        /// The main database: "main" in &lt;data folder&gt;\DLib
        /// </summary>
        public static DFileStorage MainFileStorage
        {
            get { return new DFileStorage { Path = Path.Combine(selmcrmi.Config.DataFolder, "DLib"), DbName = "main" }; }
        }
    }
}
