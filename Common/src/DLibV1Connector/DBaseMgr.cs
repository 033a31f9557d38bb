namespace DLibV1Connector
{
    using System.IO;

    /// <summary>
    /// Opens databases of the older event store format (read only).
    /// </summary>
    public static class DBaseMgr
    {
        /// <summary>
        /// Extension of a database file: &lt;path&gt;\&lt;name&gt;.db1
        /// </summary>
        public const string FileExtension = ".db1";

        /// <summary>
        /// The older main database, &lt;data folder&gt;\DLibV1\main.db1
        /// </summary>
        public static DBase GetMainDBase()
        {
            return GetMainDBase(Path.Combine(selmcrmi.Config.DataFolder, "DLibV1"), "main");
        }

        public static DBase GetMainDBase(string path, string name)
        {
            string file = Path.Combine(path, name + FileExtension);
            if (!File.Exists(file))
                throw new FileNotFoundException("No database of the older format \"" + name + "\" at \"" + path + "\".", file);
            using (BinaryReader reader = new BinaryReader(new FileStream(file, FileMode.Open, FileAccess.Read)))
                return new DBase(reader);
        }
    }
}
