namespace selmcrmi
{
    using System.IO;

    /// <summary>
    /// Folders of the installed product. The data folder is &lt;home&gt;\Data.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// the data folder: settings and data files of the product
        /// </summary>
        public static string DataFolder
        {
            get { return Path.Combine(UpdaterLib.Configuration.HomeFolder, "Data"); }
        }

        /// <summary>
        /// the operational data folder (&lt;data&gt;\Operational): what the programs record as they run, such as the
        /// monitoring statistics. It is created when missing.
        /// </summary>
        public static string DataFolder_Operational
        {
            get { return Directory.CreateDirectory(Path.Combine(DataFolder, "Operational")).FullName; }
        }
    }
}
