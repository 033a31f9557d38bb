namespace DLibCommon.Meta
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The columns of a table at one moment. Adding a column gives the table a new DTableInfo;
    /// an info already handed out stays as it was. Column names are matched ignoring case.
    /// </summary>
    public class DTableInfo
    {
        private readonly Dictionary<string, short> colNumbers = new Dictionary<string, short>(StringComparer.OrdinalIgnoreCase);

        internal DTableInfo(string name, int numFixedCols, IEnumerable<DColInfo> columns)
        {
            Name = name;
            NumFixedCols = numFixedCols;
            Columns = new DColInfoList(columns, numFixedCols);
            for (short i = 0; i < Columns.Count; i++)
                colNumbers[Columns[i].Name] = i;
        }

        public string Name { get; private set; }

        public int NumFixedCols { get; private set; }

        public DColInfoList Columns { get; private set; }

        public bool HasCol(string name)
        {
            return colNumbers.ContainsKey(name);
        }

        /// <summary>
        /// The column's number, or -1 when the table has no such column
        /// </summary>
        public short GetColNoByName(string name)
        {
            short colNo;
            return colNumbers.TryGetValue(name, out colNo) ? colNo : (short)-1;
        }

        public TypeCode GetColumnType(short colNo)
        {
            return Columns[colNo].Type;
        }

        internal DTableInfo AddColumn(DColInfo column)
        {
            return new DTableInfo(Name, NumFixedCols, Columns.Concat(new[] { column }));
        }
    }
}
