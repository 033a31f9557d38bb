namespace selmcrmi
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Name-value settings of the product, kept in &lt;data&gt;\toolcfg_nvps.xml as
    /// &lt;nvps&gt;&lt;nvp name="Database.RotationEnabled" value="false" /&gt;...&lt;/nvps&gt;.
    /// </summary>
    public class Nvps
    {
        private static readonly object _lock = new object();
        private static Dictionary<string, string> _values;

        /// <summary>
        /// Settings of the main database
        /// </summary>
        public static class Database
        {
            /// <summary>
            /// The main database is rotated
            /// </summary>
            public static bool RotationEnabled
            {
                get { return bool.Parse(Get("Database.RotationEnabled", "false")); }
            }

            /// <summary>
            /// The rotation runs after each data maintenance
            /// </summary>
            public static bool RotateAfterMaintenance
            {
                get { return bool.Parse(Get("Database.RotateAfterMaintenance", "false")); }
            }
        }

        /// <summary>
        /// The value of a setting, or the default when the file does not name it
        /// </summary>
        public static string Get(string name, string defaultValue)
        {
            lock (_lock)
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, string>();
                    string file = Path.Combine(Config.DataFolder, "toolcfg_nvps.xml");
                    if (File.Exists(file))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(file);
                        foreach (XmlElement nvp in doc.SelectNodes("/nvps/nvp"))
                            _values[nvp.GetAttribute("name")] = nvp.GetAttribute("value");
                    }
                }
                string value;
                return _values.TryGetValue(name, out value) ? value : defaultValue;
            }
        }

        /// <summary>
        /// Forgets the values read, so the next read takes the file as it is now
        /// </summary>
        public static void Reload()
        {
            lock (_lock)
                _values = null;
        }
    }
}
