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

        /// <summary>
        /// general files of the product, such as mail templates: &lt;data&gt;\General
        /// </summary>
        public static string GeneralFolder
        {
            get { return Path.Combine(DataFolder, "General"); }
        }

        /// <summary>
        /// the ids of the data maintenance jobs still to run (&lt;operational data&gt;\DbMaintenance\pendingJobs.xml)
        /// </summary>
        public static string DataFolder_OperationalDbMaintenance_PendingJobsFile
        {
            get
            {
                string folder = Path.Combine(DataFolder_Operational, "DbMaintenance");
                Directory.CreateDirectory(folder);
                return Path.Combine(folder, "pendingJobs.xml");
            }
        }
    }
}
