namespace selmcrmi.ComputersSettings
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// A monitored computer and its collection settings, kept inside its group in computers.xml.
    /// </summary>
    public class ComputerInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public bool EnableMonitoring { get; set; }
        public bool InheritMonitoring { get; set; }
        public bool WindowsEventsInheritSettings { get; set; }
        public bool WindowsPurgeEvents { get; set; }
        public bool WindowsArchiveAllEvents { get; set; }
        public bool WindowsWriteExtTags { get; set; }
        public List<Guid> WindowsEventsLogs { get; set; }
        public bool W3CInheritSettings { get; set; }
        public List<string> W3CFolders { get; set; }

        /// <summary>
        /// Id of the group that holds the computer (set when the file is read)
        /// </summary>
        [XmlIgnore]
        public Guid GroupId { get; set; }

        public ComputerInfo()
        {
            WindowsEventsLogs = new List<Guid>();
            W3CFolders = new List<string>();
        }
    }
}
