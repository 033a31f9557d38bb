namespace selmcrmi.DbStructure
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using MiscUtils.Object;

    /// <summary>
    /// The log kinds of the event store, kept in Data\LogTables.xml: the Windows logs shipped and the
    /// custom logs added.
    /// </summary>
    public static class DbStructureInfo
    {
        private static readonly object _lock = new object();

        private static string FilePath
        {
            get { return Path.Combine(Config.DataFolder, "LogTables.xml"); }
        }

        /// <summary>
        /// All known logs
        /// </summary>
        public static List<LogTableInfo> GetLogTables()
        {
            lock (_lock)
            {
                return ObjectUtils.ObjectFromXMLFileOrNew<List<LogTableInfo>>(FilePath, "LogTables");
            }
        }

        /// <summary>
        /// The known log kind of that table name, or null
        /// </summary>
        public static LogTableInfo GetLogTableInfoByName(string name)
        {
            return GetLogTables().Find(t => string.Equals(t.TableName, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The highest index of the logs of that type, 0 when there is none
        /// </summary>
        public static int GetMaxIndexForType(LogType type)
        {
            int max = 0;
            foreach (LogTableInfo info in GetLogTables())
                if (info.Type == type)
                    max = Math.Max(max, info.Index);
            return max;
        }

        /// <summary>
        /// Registers a log (such as a custom log) so the programs know it
        /// </summary>
        public static void AddLogTableInfo(LogTableInfo info)
        {
            lock (_lock)
            {
                List<LogTableInfo> logs = GetLogTables();
                logs.Add(info);
                ObjectUtils.ObjectToXMLFile(FilePath, logs, "LogTables");
            }
        }

        /// <summary>
        /// The name of the log kind with that id, or null
        /// </summary>
        public static string GetLogNameFromId(Guid id)
        {
            LogTableInfo table = GetLogTables().Find(t => t.Id == id);
            return table == null ? null : table.LogName;
        }
    }
}
