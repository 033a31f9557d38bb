namespace DLibV1Connector
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// A database of the older format, read whole. File layout: Int32 table count, then each table
    /// (see DTable).
    /// </summary>
    public class DBase
    {
        private readonly Dictionary<string, DTable> tables = new Dictionary<string, DTable>(StringComparer.OrdinalIgnoreCase);

        internal DBase(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                DTable table = new DTable(reader);
                tables[table.Info.Name] = table;
            }
        }

        /// <summary>
        /// The table of that name; a table the database lacks is empty
        /// </summary>
        public DTable GetTable(string name)
        {
            DTable table;
            return tables.TryGetValue(name, out table) ? table : new DTable(name);
        }

        public void ShutDown()
        {
            tables.Clear();
        }
    }
}
