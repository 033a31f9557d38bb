namespace NSESMSettings.NSAdvancedSettings.NSPerformance
{
    /// <summary>
    /// Performance settings, under AdvancedSettings/Performance in Data\ESMSettings.xml.
    /// </summary>
    public static class O_Performance
    {
        /// <summary>
        /// The working set, in bytes, the processing service aims to stay below
        /// </summary>
        public static long MaxWorkingSet
        {
            get { return long.Parse(AdvancedSettingsFile.Read("Performance/MaxWorkingSet") ?? "1073741824"); }
        }
    }
}
