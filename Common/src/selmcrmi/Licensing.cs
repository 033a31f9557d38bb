namespace selmcrmi
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// The licence as installed: &lt;data&gt;\toolcfg_licensing.xml, read when the object is made.
    /// &lt;licensing&gt;&lt;LicenseKey/&gt;&lt;SuspectKey/&gt;&lt;HackedKey/&gt;&lt;LastValidDate/&gt;&lt;/licensing&gt;
    /// </summary>
    public class Licensing
    {
        /// <summary>
        /// The licence key, empty when none is installed
        /// </summary>
        public string LicenseKey { get; private set; }

        /// <summary>
        /// The key was seen in use where it should not be
        /// </summary>
        public bool SuspectKey { get; private set; }

        /// <summary>
        /// The key is known to be forged
        /// </summary>
        public bool HackedKey { get; private set; }

        /// <summary>
        /// The last day the key was found valid (UTC)
        /// </summary>
        public DateTime LastValidDate { get; private set; }

        public Licensing()
        {
            LicenseKey = string.Empty;
            string file = Path.Combine(Config.DataFolder, "toolcfg_licensing.xml");
            if (!File.Exists(file))
                return;

            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            LicenseKey = Read(doc, "LicenseKey", string.Empty);
            SuspectKey = bool.Parse(Read(doc, "SuspectKey", "false"));
            HackedKey = bool.Parse(Read(doc, "HackedKey", "false"));
            LastValidDate = DateTime.Parse(Read(doc, "LastValidDate", "0001-01-01"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }

        private static string Read(XmlDocument doc, string name, string defaultValue)
        {
            XmlNode node = doc.SelectSingleNode("/licensing/" + name);
            return (node == null || node.InnerText.Trim().Length == 0) ? defaultValue : node.InnerText.Trim();
        }
    }
}
