namespace DLibV1Connector
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The name and the columns (name, type) of a table of the older format.
    /// </summary>
    public class TableInfo
    {
        public string Name { get; set; }

        public List<KeyValuePair<string, TypeCode>> Columns { get; } = new List<KeyValuePair<string, TypeCode>>();

        /// <summary>
        /// The column's number, or -1 when the table has no such column
        /// </summary>
        public short GetColNoByName(string name)
        {
            return (short)Columns.FindIndex(c => string.Equals(c.Key, name, StringComparison.OrdinalIgnoreCase));
        }

        public string GetColumnName(ushort colNo)
        {
            return Columns[colNo].Key;
        }
    }
}
