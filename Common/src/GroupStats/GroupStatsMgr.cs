namespace GroupStats
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// The next scan time of each computer group, kept across restarts in &lt;operational data&gt;\groupStats.xml
    /// as &lt;groups&gt;&lt;group name="..." nextScan="..." /&gt;...&lt;/groups&gt;.
    /// </summary>
    public class GroupStatsMgr
    {
        private static string StatsFile
        {
            get { return Path.Combine(selmcrmi.Config.DataFolder_Operational, "groupStats.xml"); }
        }

        /// <summary>
        /// Group name to its next scan time
        /// </summary>
        public Dictionary<string, DateTime> GetGroupInfos()
        {
            Dictionary<string, DateTime> infos = new Dictionary<string, DateTime>();
            if (!File.Exists(StatsFile))
                return infos;
            XmlDocument doc = new XmlDocument();
            doc.Load(StatsFile);
            foreach (XmlElement group in doc.SelectNodes("/groups/group"))
                infos[group.GetAttribute("name")] = DateTime.Parse(group.GetAttribute("nextScan"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            return infos;
        }

        /// <summary>
        /// Stores the next scan times
        /// </summary>
        public void SetGroupInfos(Dictionary<string, DateTime> infos)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("groups");
            doc.AppendChild(root);
            foreach (KeyValuePair<string, DateTime> info in infos)
            {
                XmlElement group = doc.CreateElement("group");
                group.SetAttribute("name", info.Key);
                group.SetAttribute("nextScan", info.Value.ToString("o", CultureInfo.InvariantCulture));
                root.AppendChild(group);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(StatsFile));
            doc.Save(StatsFile);
        }
    }
}
