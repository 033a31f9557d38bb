namespace UpdaterLib
{
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Reads and writes the files of the automatic update.
    /// </summary>
    public class Operations
    {
        /// <summary>
        /// A missing file gives the default settings.
        /// </summary>
        public AutoUpdateConfiguration LoadAutoUpdateConfiguration(string path)
        {
            if (!File.Exists(path))
                return new AutoUpdateConfiguration();
            using (StreamReader reader = new StreamReader(path))
                return (AutoUpdateConfiguration)new XmlSerializer(typeof(AutoUpdateConfiguration)).Deserialize(reader);
        }
    }
}
