namespace UpdaterLib
{
    using System.Collections.Generic;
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

        public void SaveAutoUpdateConfiguration(string path, AutoUpdateConfiguration configuration)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (StreamWriter writer = new StreamWriter(path))
                new XmlSerializer(typeof(AutoUpdateConfiguration)).Serialize(writer, configuration);
        }

        /// <summary>
        /// The updates that the updater found and that are not installed, as the file lists them
        /// (&lt;MissingUpdates&gt;&lt;UpdatePackage&gt;...).
        /// </summary>
        public List<UpdatePackage> LoadMissingUpdates(string path)
        {
            using (StreamReader reader = new StreamReader(path))
                return (List<UpdatePackage>)new XmlSerializer(typeof(List<UpdatePackage>), new XmlRootAttribute("MissingUpdates")).Deserialize(reader);
        }
    }
}
