namespace selmcrmi.DbStructure
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The log kinds of the event store.
    /// </summary>
    public static class DbStructureInfo
    {
        private static readonly List<LogTableInfo> logTables = new List<LogTableInfo>();

        /// <summary>
        /// the known log kind of that name, or null
        /// </summary>
        public static LogTableInfo GetLogTableInfoByName(string name)
        {
            return logTables.Find(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
