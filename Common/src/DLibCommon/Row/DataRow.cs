namespace DLibCommon.Row
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A row flattened to its column names and typed values; only the columns that have a value.
    /// </summary>
    public class DataRow
    {
        private readonly List<string> columns = new List<string>();
        private readonly List<DataValue> values = new List<DataValue>();

        internal void Add(string column, object value)
        {
            columns.Add(column);
            values.Add(new DataValue(value));
        }

        /// <summary>
        /// Fills the lists (made when null) with the row's columns and values, in the same order
        /// </summary>
        public void GetColumnsAndValues(ref List<string> cols, ref List<DataValue> vals)
        {
            cols = cols ?? new List<string>();
            vals = vals ?? new List<DataValue>();
            cols.Clear();
            vals.Clear();
            cols.AddRange(columns);
            vals.AddRange(values);
        }

        public bool HasCol(string column)
        {
            return IndexOf(column) >= 0;
        }

        /// <summary>
        /// The column's value, or null when the row has none
        /// </summary>
        public DataValue GetValue(string column)
        {
            int i = IndexOf(column);
            return i < 0 ? null : values[i];
        }

        private int IndexOf(string column)
        {
            return columns.FindIndex(c => string.Equals(c, column, StringComparison.OrdinalIgnoreCase));
        }
    }
}
