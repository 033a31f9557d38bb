namespace selmcrmi.DbStructure
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// A log that the event store holds: its name, the table it went to in the older product, its type
    /// and index.
    /// </summary>
    [XmlType("LogTable")]
    public class LogTableInfo
    {
        [XmlAttribute]
        public Guid Id = Guid.NewGuid();

        [XmlAttribute]
        public string LogName = "";

        /// <summary>
        /// Name shown for the log; the log name when empty
        /// </summary>
        [XmlAttribute]
        public string DisplayString = "";

        [XmlAttribute]
        public string TableName = "";

        [XmlAttribute]
        public LogType Type;

        /// <summary>
        /// Number of the log, unique over the operational and extended logs
        /// </summary>
        [XmlAttribute]
        public int Index;
    }
}
