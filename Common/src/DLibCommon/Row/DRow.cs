namespace DLibCommon.Row
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using DLibCommon.Interfaces;
    using DLibCommon.Meta;

    /// <summary>
    /// A row of a table: the fixed columns' values by column number in Values, the dynamic
    /// columns' values in DynValues keyed by column number; null or absent means no value.
    /// Setting a value of a column that the table lacks adds it to the table as a dynamic column.
    /// </summary>
    public class DRow
    {
        private IDTable table;

        internal DRow(IDTable table, DTableInfo info, int numFixedCols)
        {
            this.table = table;
            TableInfo = info;
            Values = new List<byte[]>(new byte[numFixedCols][]);
            DynValues = new Dictionary<short, byte[]>();
        }

        /// <summary>
        /// The table's columns as this row knows them
        /// </summary>
        public DTableInfo TableInfo { get; private set; }

        public List<byte[]> Values { get; private set; }

        public Dictionary<short, byte[]> DynValues { get; private set; }

        public byte[] GetValue(short colNo)
        {
            byte[] value = null;
            if (colNo >= 0 && colNo < Values.Count)
                value = Values[colNo];
            else if (colNo >= 0)
                DynValues.TryGetValue(colNo, out value);
            return value;
        }

        /// <summary>
        /// The column's value, or null when the row has none or the table has no such column
        /// </summary>
        public byte[] GetValue(string column)
        {
            return GetValue(ColNo(column));
        }

        public void SetValue(string column, byte[] value)
        {
            Set(column, value, TypeCode.String);
        }

        public void SetValue(string column, string value)
        {
            Set(column, ByteConverter.ToByteArray(value), TypeCode.String);
        }

        public void SetValue(string column, int value)
        {
            Set(column, ByteConverter.ToByteArray(value), TypeCode.Int32);
        }

        public void SetValue(string column, DateTime value)
        {
            Set(column, ByteConverter.ToByteArray(value), TypeCode.DateTime);
        }

        /// <summary>
        /// Sets the value when the column has the given type, adding the column with that type
        /// when the table lacks it; false, and nothing set, when the column has another type.
        /// </summary>
        public bool SafeSetValue(string column, byte[] value, TypeCode type)
        {
            short colNo = ColNo(column);
            if (colNo >= 0 && TableInfo.GetColumnType(colNo) != type)
                return false;
            Set(column, value, type);
            return true;
        }

        /// <summary>
        /// The row's values with their column names and types
        /// </summary>
        public DataRow ToDataRow()
        {
            DataRow row = new DataRow();
            for (short i = 0; i < Values.Count && i < TableInfo.Columns.Count; i++)
            {
                if (Values[i] != null)
                    row.Add(TableInfo.Columns[i].Name, ByteConverter.ToObject(Values[i], TableInfo.Columns[i].Type));
            }
            foreach (KeyValuePair<short, byte[]> pair in DynValues.OrderBy(p => p.Key))
            {
                if (pair.Value != null && IsDynamic(pair.Key))
                    row.Add(TableInfo.Columns[pair.Key].Name, ByteConverter.ToObject(pair.Value, TableInfo.Columns[pair.Key].Type));
            }
            return row;
        }

        /// <summary>
        /// Makes this row a row of the table holding the flattened row's values, each converted
        /// to its column's type; columns the table lacks are added with the value's type.
        /// </summary>
        public void FromDataRow(DataRow dataRow, DTableInfo info, IDTable table)
        {
            this.table = table;
            TableInfo = info != null && info.Name == table.Name ? info : table.Info;
            Values = new List<byte[]>(new byte[TableInfo.NumFixedCols][]);
            DynValues.Clear();

            List<string> columns = null;
            List<DataValue> values = null;
            dataRow.GetColumnsAndValues(ref columns, ref values);
            for (int i = 0; i < columns.Count; i++)
            {
                short colNo = ColNo(columns[i]);
                object value = values[i].Value;
                TypeCode type = colNo < 0 ? Type.GetTypeCode(value.GetType()) : TableInfo.GetColumnType(colNo);
                Set(columns[i], ByteConverter.FromObject(Convert.ChangeType(value, type, CultureInfo.InvariantCulture)), type);
            }
        }

        public void UpdateTable(IDTable table, DTableInfo info)
        {
            this.table = table;
            TableInfo = info;
        }

        /// <summary>
        /// Brings the row to the table's current columns and drops values of no dynamic column
        /// </summary>
        public void PrepareForInsert()
        {
            if (table != null)
                TableInfo = table.Info;
            while (Values.Count < TableInfo.NumFixedCols)
                Values.Add(null);
            foreach (short key in DynValues.Keys.Where(k => !IsDynamic(k)).ToList())
                DynValues.Remove(key);
        }

        /// <summary>
        /// The cells of the row by column number, as the table stores them
        /// </summary>
        internal byte[][] ToCells()
        {
            byte[][] cells = new byte[TableInfo.Columns.Count][];
            for (int i = 0; i < Values.Count && i < cells.Length; i++)
                cells[i] = Values[i];
            foreach (KeyValuePair<short, byte[]> pair in DynValues)
            {
                if (IsDynamic(pair.Key))
                    cells[pair.Key] = pair.Value;
            }
            return cells;
        }

        private bool IsDynamic(short colNo)
        {
            return colNo >= TableInfo.NumFixedCols && colNo < TableInfo.Columns.Count;
        }

        private short ColNo(string column)
        {
            short colNo = TableInfo.GetColNoByName(column);
            if (colNo < 0 && table != null && table.Info.HasCol(column))
            {
                TableInfo = table.Info;
                colNo = TableInfo.GetColNoByName(column);
            }
            return colNo;
        }

        private void Set(string column, byte[] value, TypeCode typeOfNewColumn)
        {
            short colNo = ColNo(column);
            if (colNo < 0)
            {
                if (table == null)
                    throw new InvalidOperationException("The row belongs to no table, so column " + column + " cannot be added.");
                table.AddDynamicColumn(column, typeOfNewColumn, false);
                TableInfo = table.Info;
                colNo = TableInfo.GetColNoByName(column);
            }
            if (colNo < TableInfo.NumFixedCols)
                Values[colNo] = value;
            else
                DynValues[colNo] = value;
        }
    }
}
