namespace DLibV1Connector
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// A table of the older format. File layout: name, Int32 column count, each column's name and
    /// Int32 TypeCode, Int64 row count, then per row each value (Int32 length, -1 for none, and
    /// the bytes) and its dynamic values (Int32 count, then Int16 key, Int32 length, bytes).
    /// </summary>
    public class DTable
    {
        private readonly List<DRow> rows = new List<DRow>();

        internal DTable(string name)
        {
            Info = new TableInfo() { Name = name };
        }

        internal DTable(BinaryReader reader)
            : this(reader.ReadString())
        {
            int columns = reader.ReadInt32();
            for (int i = 0; i < columns; i++)
                Info.Columns.Add(new KeyValuePair<string, TypeCode>(reader.ReadString(), (TypeCode)reader.ReadInt32()));
            long count = reader.ReadInt64();
            for (long r = 0; r < count; r++)
            {
                DRow row = new DRow();
                for (int i = 0; i < columns; i++)
                    row.Values.Add(ReadValue(reader));
                int dynamic = reader.ReadInt32();
                for (int i = 0; i < dynamic; i++)
                    row.DynValues[reader.ReadInt16()] = ReadValue(reader);
                rows.Add(row);
            }
        }

        public TableInfo Info { get; private set; }

        public long RowCount
        {
            get { return rows.Count; }
        }

        /// <summary>
        /// Rows from .. toInclusive, cut at the end of the table
        /// </summary>
        public List<DRow> GetRows(long from, long toInclusive)
        {
            return rows.Skip((int)from).Take((int)Math.Max(0, toInclusive - from + 1)).ToList();
        }

        /// <summary>
        /// The numbers of count rows from start on, cut at the end of the table
        /// </summary>
        public List<long> GetRowIds(long start, long count)
        {
            List<long> ids = new List<long>();
            for (long id = start; id < Math.Min(start + count, RowCount); id++)
                ids.Add(id);
            return ids;
        }

        public List<PseudoRow> GetPseudoRowsByIds(List<long> ids)
        {
            return ids.Select(id => new PseudoRow() { Id = id }).ToList();
        }

        public List<DRow> GetRows(List<PseudoRow> pseudoRows)
        {
            return pseudoRows.Select(p => rows[(int)p.Id]).ToList();
        }

        private static byte[] ReadValue(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            return length < 0 ? null : reader.ReadBytes(length);
        }
    }
}
