/*
 * Makes blank rows for a table and turns rows into bytes and back. Table rows are written as their
 * non-null cells keyed by column number, so reading them back needs the table's columns to give
 * them names and types. Flattened rows carry each column's name and type code, so UnpackDataRows
 * rebuilds them alone. Pack supplies the writer and returns what it wrote; WriteBytes
 * length-prefixes each run of bytes.
 */
namespace DLibCommon.Row
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using DLibCommon.Interfaces;
    using DLibCommon.Meta;

    /// <summary>
    /// Creates rows, and packs rows to bytes and back.
    /// Packed rows: Int32 count, then for each row Int16 cell count and per cell Int16 column
    /// number, Int32 length, the bytes. Packed flattened rows: Int32 count, then for each row Int16
    /// value count and per value the column name, Byte type code, Int32 length, the bytes.
    /// </summary>
    public static class RowUtils
    {
        /// <summary>
        /// Each row gets numFixedCols empty fixed slots and no dynamic values; n of zero gives an
        /// empty list, and a negative n makes the List constructor throw.
        /// </summary>
        public static List<DRow> CreateNRows(int n, IDTable table, DTableInfo info, int numFixedCols)
        {
            List<DRow> rows = new List<DRow>(n);
            for (int i = 0; i < n; i++)
                rows.Add(new DRow(table, info, numFixedCols));
            return rows;
        }

        public static byte[] PackRows(List<DRow> rows)
        {
            // ToCells sizes each row's array to the column count its TableInfo knows, and
            // WriteRows then writes only the non-null cells.
            return Pack(w => WriteRows(w, rows.Select(r => r.ToCells()).ToList()));
        }

        public static byte[] PackDataRows(List<DataRow> rows)
        {
            return Pack(w =>
            {
                w.Write(rows.Count);
                foreach (DataRow row in rows)
                {
                    List<string> columns = null;
                    List<DataValue> values = null;
                    row.GetColumnsAndValues(ref columns, ref values);
                    w.Write((short)columns.Count);
                    for (int i = 0; i < columns.Count; i++)
                    {
                        w.Write(columns[i]);
                        // The type code comes from the value's runtime type, so UnpackDataRows
                        // hands the same TypeCode back to ByteConverter.ToObject.
                        w.Write((byte)Type.GetTypeCode(values[i].Value.GetType()));
                        WriteBytes(w, ByteConverter.FromObject(values[i].Value));
                    }
                }
            });
        }

        /// <summary>
        /// The flattened rows of what PackDataRows gave (a byte array)
        /// </summary>
        public static List<DataRow> UnpackDataRows(object packed)
        {
            // The argument must be a byte array, or the cast throws InvalidCastException.
            using (BinaryReader r = new BinaryReader(new MemoryStream((byte[])packed)))
            {
                int count = r.ReadInt32();
                List<DataRow> rows = new List<DataRow>(count);
                for (int i = 0; i < count; i++)
                {
                    DataRow row = new DataRow();
                    // Reads must mirror PackDataRows exactly: name, type byte, Int32 length, then
                    // that many bytes.
                    for (int n = r.ReadInt16(); n > 0; n--)
                    {
                        string column = r.ReadString();
                        TypeCode type = (TypeCode)r.ReadByte();
                        row.Add(column, ByteConverter.ToObject(r.ReadBytes(r.ReadInt32()), type));
                    }
                    rows.Add(row);
                }
                return rows;
            }
        }

        internal static void WriteRows(BinaryWriter w, List<byte[][]> rows)
        {
            w.Write(rows.Count);
            foreach (byte[][] cells in rows)
            {
                // The count of non-null cells comes first so ReadRows knows how many pairs follow;
                // cells [a, null, c] give count 2, then pairs (0, a) and (2, c).
                w.Write((short)cells.Count(c => c != null));
                for (short col = 0; col < cells.Length; col++)
                {
                    if (cells[col] == null)
                        continue;
                    w.Write(col);
                    WriteBytes(w, cells[col]);
                }
            }
        }

        internal static List<byte[][]> ReadRows(BinaryReader r)
        {
            int count = r.ReadInt32();
            List<byte[][]> rows = new List<byte[][]>(count);
            for (int i = 0; i < count; i++)
            {
                // The array starts empty and grows to the highest column number read plus one:
                // pairs (0, a) and (2, c) give length 3 with cells[1] null. Trailing null columns
                // are not restored, so a row may be shorter than its table's column count.
                byte[][] cells = new byte[0][];
                for (int n = r.ReadInt16(); n > 0; n--)
                {
                    short col = r.ReadInt16();
                    if (col >= cells.Length)
                        Array.Resize(ref cells, col + 1);
                    cells[col] = r.ReadBytes(r.ReadInt32());
                }
                rows.Add(cells);
            }
            return rows;
        }

        private static void WriteBytes(BinaryWriter w, byte[] bytes)
        {
            w.Write(bytes.Length);
            w.Write(bytes);
        }

        private static byte[] Pack(Action<BinaryWriter> write)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(stream))
            {
                write(w);
                // Flushing first puts every byte the writer buffered into the stream before
                // ToArray copies it out.
                w.Flush();
                return stream.ToArray();
            }
        }
    }
}
