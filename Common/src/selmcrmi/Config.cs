namespace selmcrmi
{
    using System.IO;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// Folders of the installed product. The data folder is &lt;home&gt;\Data.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// The data folder: settings and data files of the product
        /// </summary>
        public static string DataFolder
        {
            get { return Path.Combine(UpdaterLib.Configuration.HomeFolder, "Data"); }
        }

        /// <summary>
        /// The node at that XPath in that settings file of the data folder; null when the file or the node is missing
        /// </summary>
        internal static XmlNode DataFileNode(string file, string xpath)
        {
            string path = Path.Combine(DataFolder, file);
            if (!File.Exists(path))
                return null;
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc.SelectSingleNode(xpath);
        }

        /// <summary>
        /// The operational data folder (&lt;data&gt;\Operational): what the programs record as they run, such as the
        /// monitoring statistics. It is created when missing.
        /// </summary>
        public static string DataFolder_Operational
        {
            get { return Directory.CreateDirectory(Path.Combine(DataFolder, "Operational")).FullName; }
        }

        /// <summary>
        /// General files of the product, such as mail templates: &lt;data&gt;\General
        /// </summary>
        public static string GeneralFolder
        {
            get { return Path.Combine(DataFolder, "General"); }
        }

        /// <summary>
        /// The ids of the data maintenance jobs still to run (&lt;operational data&gt;\DbMaintenance\pendingJobs.xml)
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

        #region Operational dashboard cache: one database per cache table, each with its blank copy

        /// <summary>
        /// Folder of the dashboard cache databases
        /// </summary>
        public static string DataFolder_OperationalDashboard
        {
            get { return Path.Combine(DataFolder, "OperationalDashboard"); }
        }

        public static string DashboardCriticalEventsDbName { get { return "cache_critical_events.sdf"; } }
        public static string DashboardLogonsDbName { get { return "cache_logons.sdf"; } }
        public static string DashboardNetFilteringDbName { get { return "cache_netfiltering.sdf"; } }
        public static string DashboardNSMDbName { get { return "cache_nsm.sdf"; } }
        public static string DashboardServicesDbName { get { return "cache_services.sdf"; } }

        public static string DashboardBlankCriticalEventsDbName { get { return "blank_" + DashboardCriticalEventsDbName; } }
        public static string DashboardBlankLogonsDbName { get { return "blank_" + DashboardLogonsDbName; } }
        public static string DashboardBlankNetFilteringDbName { get { return "blank_" + DashboardNetFilteringDbName; } }
        public static string DashboardBlankNSMDbName { get { return "blank_" + DashboardNSMDbName; } }
        public static string DashboardBlankServicesDbName { get { return "blank_" + DashboardServicesDbName; } }

        public static string DashboardCacheCriticalEventsConnectionString { get { return DashboardConnectionString(DashboardCriticalEventsDbName); } }
        public static string DashboardCacheLogonsConnectionString { get { return DashboardConnectionString(DashboardLogonsDbName); } }
        public static string DashboardCacheNetFilteringConnectionString { get { return DashboardConnectionString(DashboardNetFilteringDbName); } }
        public static string DashboardCacheNSMConnectionString { get { return DashboardConnectionString(DashboardNSMDbName); } }
        public static string DashboardCacheServicesConnectionString { get { return DashboardConnectionString(DashboardServicesDbName); } }

        private static string DashboardConnectionString(string dbName)
        {
            return "Data Source=" + Path.Combine(DataFolder_OperationalDashboard, dbName);
        }

        /// <summary>
        /// Full paths of the cache databases whose name starts with baseDbName, newest first
        /// </summary>
        public static string[] GetDbFiles(string baseDbName)
        {
            return new DirectoryInfo(DataFolder_OperationalDashboard).GetFiles(baseDbName + "*.sdf")
                .OrderByDescending(f => f.LastWriteTimeUtc).Select(f => f.FullName).ToArray();
        }

        #endregion
    }
}
