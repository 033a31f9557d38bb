/*
 * Keeps the processing service's state as name and value attributes in an XML file in the
 * operational data folder. Every Get and Set reloads the file, so each read sees the last write,
 * and each Set rewrites the whole file. One shared lock makes these reads and writes take turns
 * within the process. Dates are written in the round-trip "o" format and read back with
 * RoundtripKind, and other values are converted with the invariant culture so the file reads the
 * same whatever the machine's locale. DisabledMachinesCount is not stored; it is worked out from
 * the computer configuration on each read.
 */
namespace selmcrmi
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// State of the processing service kept across restarts, in &lt;operational data&gt;\serviceState.xml
    /// as &lt;state&gt;&lt;var name="..." value="..." /&gt;...&lt;/state&gt;.
    /// </summary>
    public static class ServiceState
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// The scheduled data maintenance
        /// </summary>
        public static class DbOpsStateVars
        {
            /// <summary>
            /// When the maintenance last started
            /// </summary>
            public static DateTime LastRun
            {
                // DateTime.MinValue comes back until the first maintenance run sets it.
                get { return Get("DbOps.LastRun", DateTime.MinValue); }
                set { Set("DbOps.LastRun", value); }
            }

            /// <summary>
            /// The schedule start date that LastRun counts from
            /// </summary>
            public static DateTime UsedScheduleDate
            {
                get { return Get("DbOps.UsedScheduleDate", DateTime.MinValue); }
                set { Set("DbOps.UsedScheduleDate", value); }
            }

            /// <summary>
            /// 1 once a maintenance ran through
            /// </summary>
            public static int LastRunState
            {
                // 0 until a value has been stored.
                get { return Get("DbOps.LastRunState", 0); }
                set { Set("DbOps.LastRunState", value); }
            }
        }

        /// <summary>
        /// The licence reminder mails
        /// </summary>
        public static class NagwareStateVars
        {
            public static DateTime LastNagwareEmailDate
            {
                get { return Get("Nagware.LastNagwareEmailDate", DateTime.MinValue); }
                set { Set("Nagware.LastNagwareEmailDate", value); }
            }

            public static int LastLicenseState
            {
                get { return Get("Nagware.LastLicenseState", 0); }
                set { Set("Nagware.LastLicenseState", value); }
            }
        }

        /// <summary>
        /// The configured computers (Data\computers.xml)
        /// </summary>
        public static class ComputersInfo
        {
            /// <summary>
            /// Computers switched off in the configuration; they do not count against the licence
            /// </summary>
            public static int DisabledMachinesCount
            {
                // Flattens the computers of every group and counts those with Enabled false; for
                // example, two groups holding 3 and 2 computers, one of them disabled, give 1.
                get { return new ComputersSettings.ComputersManager().GetComputersGroups().SelectMany(group => group.Computers).Count(computer => !computer.Enabled); }
            }
        }

        private static string StateFile
        {
            get { return Path.Combine(Config.DataFolder_Operational, "serviceState.xml"); }
        }

        private static T Get<T>(string name, T defaultValue)
        {
            lock (_lock)
            {
                // A missing file or a name not yet written both end here with the caller's
                // default, because Load then yields a root with no var elements.
                XmlElement var = (XmlElement)Load().SelectSingleNode("/state/var[@name='" + name + "']");
                if (var == null)
                    return defaultValue;
                // The value was written with "o", and RoundtripKind keeps its Kind, so a UTC time
                // is read back as UTC rather than shifted to local time.
                if (typeof(T) == typeof(DateTime))
                    return (T)(object)DateTime.Parse(var.GetAttribute("value"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                // Other types go through ChangeType with the invariant culture; for example, the
                // stored text "1" becomes the int 1 for LastRunState.
                return (T)Convert.ChangeType(var.GetAttribute("value"), typeof(T), CultureInfo.InvariantCulture);
            }
        }

        internal static void Set(string name, object value)
        {
            lock (_lock)
            {
                XmlDocument doc = Load();
                XmlElement var = (XmlElement)doc.SelectSingleNode("/state/var[@name='" + name + "']");
                // The first write of a name adds its var element under the root; later writes
                // reuse the element and only change its value.
                if (var == null)
                {
                    var = doc.CreateElement("var");
                    var.SetAttribute("name", name);
                    doc.DocumentElement.AppendChild(var);
                }
                var.SetAttribute("value", value is DateTime ? ((DateTime)value).ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture));
                // The operational data folder may not exist yet, and without it the first save
                // would fail.
                Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
                doc.Save(StateFile);
            }
        }

        private static XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(StateFile))
                doc.Load(StateFile);
            else
                doc.AppendChild(doc.CreateElement("state"));
            return doc;
        }
    }
}
