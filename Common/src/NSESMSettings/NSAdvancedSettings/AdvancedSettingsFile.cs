namespace NSESMSettings.NSAdvancedSettings
{
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Reads the advanced settings in Data\ESMSettings.xml (under /ESMSettings/AdvancedSettings).
    /// </summary>
    internal static class AdvancedSettingsFile
    {
        /// <summary>
        /// the text of the setting at that path below AdvancedSettings, e.g. "SyslogSettings/Port"; null when not set
        /// </summary>
        internal static string Read(string setting)
        {
            string path = Path.Combine(selmcrmi.Config.DataFolder, "ESMSettings.xml");
            if (!File.Exists(path))
                return null;
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNode node = doc.SelectSingleNode("/ESMSettings/AdvancedSettings/" + setting);
            return node == null ? null : node.InnerText;
        }
    }
}
