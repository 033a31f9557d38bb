namespace selmcrmi.DbStructure
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// The log kinds of the event store, read from &lt;data&gt;\toolcfg_logtables.xml (a serialized List of LogTableInfo).
    /// </summary>
    public static class DbStructureInfo
    {
        private static readonly List<LogTableInfo> logTables = Load();

        private static List<LogTableInfo> Load()
        {
            string file = Path.Combine(Config.DataFolder, "toolcfg_logtables.xml");
            if (!File.Exists(file))
                return new List<LogTableInfo>();
            using (StreamReader reader = new StreamReader(file))
                return (List<LogTableInfo>)new XmlSerializer(typeof(List<LogTableInfo>)).Deserialize(reader);
        }

        /// <summary>
        /// the known log kind of that name, or null
        /// </summary>
        public static LogTableInfo GetLogTableInfoByName(string name)
        {
            return logTables.Find(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// the name of the log kind with that id, or null
        /// </summary>
        public static string GetLogNameFromId(Guid id)
        {
            LogTableInfo table = logTables.Find(t => t.Id == id);
            return table == null ? null : table.Name;
        }
    }
}
