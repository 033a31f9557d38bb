namespace UpdaterLib
{
    using System.Collections.Generic;
    using System.IO;
    using MiscUtils.Object;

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
            return ObjectUtils.ObjectFromXMLFileOrNew<AutoUpdateConfiguration>(path);
        }

        public void SaveAutoUpdateConfiguration(string path, AutoUpdateConfiguration configuration)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            ObjectUtils.ObjectToXMLFile(path, configuration);
        }

        /// <summary>
        /// The updates that the updater found and that are not installed, as the file lists them
        /// (&lt;MissingUpdates&gt;&lt;UpdatePackage&gt;...).
        /// </summary>
        public List<UpdatePackage> LoadMissingUpdates(string path)
        {
            return ObjectUtils.ObjectFromXMLFile<List<UpdatePackage>>(path, "MissingUpdates");
        }
    }
}
