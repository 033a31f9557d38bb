namespace UpdaterLib
{
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Where the installed product lives: the home folder is the folder of the running executable.
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// Folder of the running executable
        /// </summary>
        public static string HomeFolder
        {
            get
            {
                // a program started through a path with backslashes gets that path as its location
                Assembly entry = Assembly.GetEntryAssembly();
                if (entry == null)
                    return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
                return Path.GetDirectoryName(entry.Location.Replace('\\', Path.DirectorySeparatorChar));
            }
        }

        /// <summary>
        /// The automatic update settings: Data\AutoUpdate\autoUpdateConfig.xml
        /// </summary>
        public static string UpdateConfigFilePath
        {
            get { return Path.Combine(AutoUpdateFolder, "autoUpdateConfig.xml"); }
        }

        /// <summary>
        /// The updates installed so far: Data\AutoUpdate\updateHistory.xml
        /// </summary>
        public static string UpdateHistoryFilePath
        {
            get { return Path.Combine(AutoUpdateFolder, "updateHistory.xml"); }
        }

        /// <summary>
        /// The updates found and not installed yet: Data\AutoUpdate\updatesMissing.xml
        /// </summary>
        public static string UpdatesMissingFilePath
        {
            get { return Path.Combine(AutoUpdateFolder, "updatesMissing.xml"); }
        }

        private static string AutoUpdateFolder
        {
            get { return Path.Combine(selmcrmi.Config.DataFolder, "AutoUpdate"); }
        }
    }
}
