namespace NSESMSettings.NSAdvancedSettings
{
    using System.Xml;

    /// <summary>
    /// Reads the advanced settings in Data\ESMSettings.xml (under /ESMSettings/AdvancedSettings).
    /// </summary>
    internal static class AdvancedSettingsFile
    {
        /// <summary>
        /// The text of the setting at that path below AdvancedSettings, e.g. "SyslogSettings/Port"; null when not set
        /// </summary>
        internal static string Read(string setting)
        {
            XmlNode node = selmcrmi.Config.DataFileNode("ESMSettings.xml", "/ESMSettings/AdvancedSettings/" + setting);
            return node == null ? null : node.InnerText;
        }
    }
}
