namespace NSESMSettings.NSAdvancedSettings.NSSyslogSettings
{
    /// <summary>
    /// The syslog listener's settings, under AdvancedSettings/SyslogSettings in Data\ESMSettings.xml.
    /// </summary>
    public static class O_SyslogSettings
    {
        /// <summary>
        /// "1" when the listener takes UDP messages
        /// </summary>
        public static string Enabled
        {
            get { return AdvancedSettingsFile.Read("SyslogSettings/Enabled") ?? "0"; }
        }

        /// <summary>
        /// The UDP port
        /// </summary>
        public static string Port
        {
            get { return AdvancedSettingsFile.Read("SyslogSettings/Port") ?? "514"; }
        }

        /// <summary>
        /// True when the listener takes TCP connections
        /// </summary>
        public static bool TCPEnabled
        {
            get { return bool.Parse(AdvancedSettingsFile.Read("SyslogSettings/TCPEnabled") ?? "false"); }
        }

        public static int TCPPort
        {
            get { return int.Parse(AdvancedSettingsFile.Read("SyslogSettings/TCPPort") ?? "514"); }
        }
    }
}
