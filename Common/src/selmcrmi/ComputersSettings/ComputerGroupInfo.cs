namespace selmcrmi.ComputersSettings
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A group of computers with the settings that its computers may inherit.
    /// </summary>
    public class ComputerGroupInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }

        /// <summary>
        /// Seconds between scans; 5 or less means real time
        /// </summary>
        public int ScanFrequency { get; set; }
        public bool EnableMonitoring { get; set; }
        public bool WindowsPurgeEvents { get; set; }
        public bool WindowsArchiveAllEvents { get; set; }
        public bool WindowsWriteExtTags { get; set; }
        public List<Guid> WindowsEventsLogs { get; set; }
        public List<string> W3CFolders { get; set; }
        public List<ComputerInfo> Computers { get; set; }

        public ComputerGroupInfo()
        {
            WindowsEventsLogs = new List<Guid>();
            W3CFolders = new List<string>();
            Computers = new List<ComputerInfo>();
        }
    }
}
