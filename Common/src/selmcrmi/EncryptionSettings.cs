namespace selmcrmi
{
    using System;
    using System.IO;
    using System.Xml.Linq;

    /// <summary>
    /// Anonymization settings, read once from &lt;data folder&gt;\encryption_settings.xml:
    /// &lt;EncryptionSettings&gt;&lt;AnonymizeData&gt;false&lt;/AnonymizeData&gt;&lt;Password1/&gt;&lt;Password2/&gt;&lt;/EncryptionSettings&gt;.
    /// A missing file means no anonymization.
    /// </summary>
    public static class EncryptionSettings
    {
        private static XElement settings;

        private static string Read(string name)
        {
            if (settings == null)
            {
                string path = Path.Combine(Config.DataFolder, "encryption_settings.xml");
                try
                {
                    settings = XElement.Load(path);
                }
                catch (Exception ex)
                {
                    Logger.LANDETROLog.LogWarning("Cannot read {0}: {1}", path, ex.Message);
                    settings = new XElement("EncryptionSettings");
                }
            }
            return (string)settings.Element(name) ?? "";
        }

        /// <summary>
        /// Whether sensitive event fields are stored encrypted
        /// </summary>
        public static bool AnonymizeData
        {
            get { return Read("AnonymizeData").Trim().ToLowerInvariant() == "true"; }
        }

        public static string Password1
        {
            get { return Read("Password1"); }
        }

        public static string Password2
        {
            get { return Read("Password2"); }
        }

        /// <summary>
        /// The anonymization key made of the two passwords
        /// </summary>
        public static string ComposePasswords(string password1, string password2)
        {
            return password1 + "\n" + password2;
        }
    }
}
