namespace selmcrmi
{
    using System;
    using System.IO;

    /// <summary>
    /// What the service knows of the settings that the console writes into the data folder.
    /// </summary>
    public static class ConfigMgr
    {
        /// <summary>
        /// The last change the console made: the newest write among the settings files (*.xml) of the data folder
        /// </summary>
        public static DateTime LastUIActivity
        {
            get
            {
                DateTime last = DateTime.MinValue;
                foreach (string file in Directory.GetFiles(Config.DataFolder, "*.xml"))
                {
                    DateTime written = File.GetLastWriteTime(file);
                    if (written > last)
                        last = written;
                }
                return last;
            }
        }

        /// <summary>
        /// The settings held in memory are read again from their files
        /// </summary>
        public static void RefreshSettings()
        {
            Nvps.Reload();
        }

        /// <summary>
        /// When the service last worked; kept across restarts
        /// </summary>
        public static DateTime LastServiceActivity
        {
            set { ServiceState.Set("Service.LastServiceActivity", value); }
        }
    }
}
