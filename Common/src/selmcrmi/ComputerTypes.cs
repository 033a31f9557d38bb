namespace selmcrmi
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using selmcrmi.ComputersSettings;

    /// <summary>
    /// How many computers the configuration holds, and how many of them are servers. The kind of each
    /// machine is what the collectors found: &lt;operational data&gt;\computerTypes.xml, as
    /// &lt;computers&gt;&lt;computer name="..." type="server|workstation" /&gt;...&lt;/computers&gt;.
    /// </summary>
    public static class ComputerTypes
    {
        /// <summary>
        /// The computers of all groups
        /// </summary>
        public static int ComputersCount
        {
            get { return new ComputersManager().GetComputersGroups().Sum(group => group.Computers.Count); }
        }

        /// <summary>
        /// The computers of all groups that the collectors found to be servers
        /// </summary>
        public static int ServersCount
        {
            get
            {
                string file = Path.Combine(Config.DataFolder_Operational, "computerTypes.xml");
                if (!File.Exists(file))
                    return 0;
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                return new ComputersManager().GetComputersGroups().SelectMany(group => group.Computers)
                    .Count(computer => doc.SelectSingleNode("/computers/computer[@type='server' and @name='" + computer.Name + "']") != null);
            }
        }
    }
}
