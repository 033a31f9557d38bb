namespace NSESMSettings.NSAdvancedSettings.NSSnmpTrapsSettings
{
    /// <summary>
    /// The SNMP trap listener's settings, under AdvancedSettings/SnmpTrapsSettings in Data\ESMSettings.xml.
    /// </summary>
    public static class O_SnmpTrapsSettings
    {
        /// <summary>
        /// "1" when the listener takes traps over UDP
        /// </summary>
        public static string Enabled
        {
            get { return AdvancedSettingsFile.Read("SnmpTrapsSettings/Enabled") ?? "0"; }
        }

        /// <summary>
        /// The UDP port
        /// </summary>
        public static string Port
        {
            get { return AdvancedSettingsFile.Read("SnmpTrapsSettings/Port") ?? "162"; }
        }

        /// <summary>
        /// True when the listener takes traps over TCP
        /// </summary>
        public static bool TcpEnabled
        {
            get { return bool.Parse(AdvancedSettingsFile.Read("SnmpTrapsSettings/TcpEnabled") ?? "false"); }
        }

        public static int TcpPort
        {
            get { return int.Parse(AdvancedSettingsFile.Read("SnmpTrapsSettings/TcpPort") ?? "162"); }
        }
    }
}
