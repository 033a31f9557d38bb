namespace selmcrmi
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using MiscUtils.Object;

    /// <summary>
    /// The custom Windows event logs to collect besides the standard ones, kept in
    /// Data\CustomLogsFilters.xml (one name each).
    /// </summary>
    public static class CustomLogsFilters
    {
        private static readonly object _lock = new object();

        private static string FilePath
        {
            get { return Path.Combine(Config.DataFolder, "CustomLogsFilters.xml"); }
        }

        /// <summary>
        /// The custom logs to collect
        /// </summary>
        private static List<string> GetCustomLogFilters()
        {
            lock (_lock)
            {
                return ObjectUtils.ObjectFromXMLFileOrNew<List<string>>(FilePath, "CustomLogsFilters");
            }
        }

        /// <summary>
        /// Adds a log to collect (once)
        /// </summary>
        public static void AddCustomLogFilter(string logName)
        {
            lock (_lock)
            {
                List<string> logs = GetCustomLogFilters();
                if (logs.Exists(l => string.Equals(l, logName, StringComparison.OrdinalIgnoreCase)))
                    return;
                logs.Add(logName);
                ObjectUtils.ObjectToXMLFile(FilePath, logs, "CustomLogsFilters");
            }
        }
    }
}
