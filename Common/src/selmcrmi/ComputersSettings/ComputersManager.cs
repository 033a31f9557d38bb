namespace selmcrmi.ComputersSettings
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Logger;
    using MiscUtils.Object;

    /// <summary>
    /// The computers and their groups, read from &lt;data folder&gt;\computers.xml (a serialized List of
    /// ComputerGroupInfo, each holding its computers). A missing or unreadable file gives no groups.
    /// </summary>
    public class ComputersManager
    {
        private List<ComputerGroupInfo> groups = new List<ComputerGroupInfo>();

        public ComputersManager()
        {
            Load();
        }

        /// <summary>
        /// Reads the computers file again
        /// </summary>
        private void Load()
        {
            string path = Path.Combine(Config.DataFolder, "computers.xml");
            try
            {
                groups = ObjectUtils.ObjectFromXMLFile<List<ComputerGroupInfo>>(path);
                foreach (ComputerGroupInfo group in groups)
                    foreach (ComputerInfo computer in group.Computers)
                        computer.GroupId = group.Id;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogWarning("Cannot read the computers from {0}: {1}", path, ex.Message);
            }
        }

        /// <summary>
        /// The groups as the file holds them now (the service keeps one manager while the console edits the file)
        /// </summary>
        public IEnumerable<ComputerGroupInfo> GetComputersGroups()
        {
            Load();
            return groups;
        }

        public ComputerGroupInfo GetGroup(Guid groupId)
        {
            return groups.FirstOrDefault(g => g.Id == groupId);
        }

        public List<ComputerInfo> GetComputers(Guid groupId)
        {
            ComputerGroupInfo group = GetGroup(groupId);
            return group == null ? new List<ComputerInfo>() : group.Computers;
        }

        /// <summary>
        /// The computer of that name, case-insensitive; null when unknown
        /// </summary>
        public ComputerInfo GetComputerByName(string name)
        {
            return groups.SelectMany(g => g.Computers).FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
