namespace selmcrmi
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// The custom Windows event logs to collect besides the standard ones, kept in
    /// Data\CustomLogsFilters.xml (one name each).
    /// </summary>
    public static class CustomLogsFilters
    {
        private static readonly object _lock = new object();

        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(List<string>), new XmlRootAttribute("CustomLogsFilters"));

        private static string FilePath
        {
            get { return Path.Combine(Config.DataFolder, "CustomLogsFilters.xml"); }
        }

        /// <summary>
        /// the custom logs to collect
        /// </summary>
        private static List<string> GetCustomLogFilters()
        {
            lock (_lock)
            {
                if (!File.Exists(FilePath))
                    return new List<string>();
                using (StreamReader reader = new StreamReader(FilePath))
                    return (List<string>)_serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// adds a log to collect (once)
        /// </summary>
        public static void AddCustomLogFilter(string logName)
        {
            lock (_lock)
            {
                List<string> logs = GetCustomLogFilters();
                if (logs.Exists(l => string.Equals(l, logName, StringComparison.OrdinalIgnoreCase)))
                    return;
                logs.Add(logName);
                using (StreamWriter writer = new StreamWriter(FilePath))
                    _serializer.Serialize(writer, logs);
            }
        }
    }
}
