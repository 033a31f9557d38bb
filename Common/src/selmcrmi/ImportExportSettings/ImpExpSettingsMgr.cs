namespace selmcrmi.ImportExportSettings
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;
    using MiscUtils.Object;

    /// <summary>
    /// The data maintenance settings: on or off, the schedule and the import and export jobs, kept in
    /// &lt;data&gt;\toolcfg_impexp.xml.
    /// </summary>
    public static class ImpExpSettingsMgr
    {
        /// <summary>
        /// The settings file as it is written
        /// </summary>
        [XmlRoot("ImportExportSettings")]
        public class Settings
        {
            public bool Enabled;
            public Schedule Schedule = new Schedule();
            public List<ImpExpJob> Jobs = new List<ImpExpJob>();
        }

        private static Settings settings = new Settings();

        private static string SettingsFile
        {
            get { return Path.Combine(Config.DataFolder, "toolcfg_impexp.xml"); }
        }

        /// <summary>
        /// Reads the settings file again
        /// </summary>
        public static void ReloadData()
        {
            settings = ObjectUtils.ObjectFromXMLFileOrNew<Settings>(SettingsFile);
        }

        public static bool ImportExportEnabled
        {
            get { return settings.Enabled; }
        }

        public static Schedule Schedule
        {
            get { return settings.Schedule; }
        }

        public static List<ImpExpJob> GetJobs()
        {
            return settings.Jobs;
        }
    }
}
