namespace NSESMSettings.NSAdvancedSettings.NSUsersAndGroups
{
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Users and groups settings, kept in Data\ESMSettings.xml under AdvancedSettings/UsersAndGroups.
    /// </summary>
    public static class O_UsersAndGroups
    {
        /// <summary>
        /// name of the user who administers the events manager (receives its alerts); null when not set
        /// </summary>
        public static string EventsManagerAdministrator
        {
            get
            {
                string path = Path.Combine(selmcrmi.Config.DataFolder, "ESMSettings.xml");
                if (!File.Exists(path))
                    return null;
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                XmlNode node = doc.SelectSingleNode("/ESMSettings/AdvancedSettings/UsersAndGroups/EventsManagerAdministrator");
                return node == null ? null : node.InnerText;
            }
        }
    }
}
