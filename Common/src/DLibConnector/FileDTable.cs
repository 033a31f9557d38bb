/*
 * Keeps one table in an append-only file and mirrors the file's entries in memory as a list of
 * rows plus the current column layout. Every change (insert, added column, deleted flag) goes
 * through Append, which writes one entry at the end of the file and then reads all unread entries.
 * Reads go through Sync, which does the same when the file has grown. Because both go through Read
 * from the position saved in loaded, entries written by other processes are picked up in file
 * order too. Queries are kept in memory under generated ids: QueryAdd checks the filters, RunQuery
 * fills the result row numbers, and QueryGetResults and MarkDeletedFlag use them.
 */
namespace DLibConnector
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using DLibCommon.FilterEval;
    using DLibCommon.Interfaces;
    using DLibCommon.Meta;
    using DLibCommon.Query;
    using DLibCommon.Row;
    using DLibCommon.Storage.Streams;
    using Filtering;
    using Logger;

    /// <summary>
    /// A table kept as a file of entries, each a letter and its data: 'H' the table's name and
    /// fixed columns, 'C' an added column, 'R' inserted rows (as RowUtils packs them), 'D' rows
    /// marked (1) or unmarked (0) deleted. Changes are appended; the table reads the entries
    /// added since it last looked, whichever process wrote them.
    /// </summary>
    internal class FileDTable : IDTable
    {
        /// <summary>
        /// A dynamic one-byte column that exists only once MarkDeletedFlag has run; a non-zero
        /// value there hides the row from RunQuery.
        /// </summary>
        private const string IsDeletedColumn = "is deleted";

        private readonly FileDBase dbase;
        private readonly string file;
        /// <summary>
        /// Rows in file order; a row's index is the row number that query results and 'D' entries
        /// refer to.
        /// </summary>
        private readonly List<byte[][]> rows = new List<byte[][]>();
        private readonly Dictionary<string, Query> queries = new Dictionary<string, Query>();
        private DTableInfo info;
        /// <summary>
        /// The stream position just after the last entry read in full; Read starts from here.
        /// </summary>
        private long loaded;

        internal FileDTable(FileDBase dbase, string file, string name)
        {
            this.dbase = dbase;
            this.file = file;
            Name = name;
        }

        public string Name { get; private set; }

        public IDBase DBase
        {
            get { return dbase; }
        }

        public DTableInfo Info
        {
            get
            {
                // Sync changes info and rows, so it runs under the same lock as every other use of
                // them.
                lock (this)
                {
                    Sync();
                    return info;
                }
            }
        }

        public int NumFixedCols
        {
            get { return Info.NumFixedCols; }
        }

        public long RowCount
        {
            get
            {
                lock (this)
                {
                    Sync();
                    // Counts rows marked deleted too.
                    return rows.Count;
                }
            }
        }

        internal static void Create(string file, string password, string name, DColInfo[] columns)
        {
            // FileMode.Create empties an existing file, which a reader detects later because the
            // file is then shorter than its loaded position.
            using (BinaryWriter w = new BinaryWriter(Open(file, password, FileMode.Create, FileAccess.ReadWrite)))
            {
                w.Write((byte)'H');
                w.Write(name);
                w.Write((short)columns.Length);
                foreach (DColInfo column in columns)
                    WriteColumn(w, column);
            }
        }

        public string QueryAdd(List<FilterLine> filters, List<string> columns, out int error, out string errorText, EvaluationPolicy policy, QueryCompileMode compileMode)
        {
            error = 0;
            errorText = string.Empty;
            FilterEvaluator evaluator = new FilterEvaluator(this);
            try
            {
                // Null filters count as none. A filter with no field name, or one the table lacks,
                // is reported as error 1 with the message, and no query is made.
                FilterLine unknown = (filters ?? new List<FilterLine>()).FirstOrDefault(line => line.FieldName == null || !Info.HasCol(line.FieldName));
                if (unknown != null)
                    throw new ArgumentException(string.Format("Table {0} has no column {1}.", Name, unknown.FieldName));
                evaluator.Initialize(filters);
            }
            catch (ArgumentException ex)
            {
                error = 1;
                errorText = ex.Message;
                return null;
            }
            // The "N" format gives 32 hex digits without hyphens.
            string queryId = Guid.NewGuid().ToString("N");
            lock (this)
                queries[queryId] = new Query { Evaluator = evaluator };
            return queryId;
        }

        public void RunQuery(string queryId, bool wait)
        {
            lock (this)
            {
                Query query = GetQuery(queryId);
                if (query == null)
                    return;
                Sync();
                // The result is -1 until the deleted column has been added, which makes every row
                // count as not deleted.
                short deletedCol = info.GetColNoByName(IsDeletedColumn);
                query.Results = new List<int>();
                for (int i = 0; i < rows.Count; i++)
                {
                    // A row written before the column existed is shorter than the column number or
                    // has a null cell; either way it counts as not deleted.
                    bool deleted = deletedCol >= 0 && deletedCol < rows[i].Length && rows[i][deletedCol] != null && rows[i][deletedCol][0] != 0;
                    // Results are indexes into rows; running the query again replaces them with
                    // the matches as of that run.
                    if (!deleted && query.Evaluator.IsMatch(ToDRow(rows[i]).ToDataRow()))
                        query.Results.Add(i);
                }
            }
        }

        public long QueryGetResultsCount(string queryId)
        {
            lock (this)
            {
                Query query = GetQuery(queryId);
                // -4 means an unknown query id, and -3 means a query that has not been run yet.
                return query == null ? -4 : query.Results == null ? -3 : query.Results.Count;
            }
        }

        public List<DRow> QueryGetResults(string queryId, long first, long last)
        {
            lock (this)
            {
                Query query = GetQuery(queryId);
                if (query == null || query.Results == null)
                    return null;
                List<DRow> result = new List<DRow>();
                // first is raised to 0 and last is inclusive, capped at the result count. With 4
                // results, first -5 and last 9 give results 0 to 3.
                for (long i = Math.Max(0, first); i <= last && i < query.Results.Count; i++)
                    result.Add(ToDRow(rows[query.Results[(int)i]]));
                return result;
            }
        }

        public void RemoveQuery(string queryId)
        {
            // Dictionary keys cannot be null, so a null id is looked up as the empty string, which
            // is never a generated id.
            lock (this)
                queries.Remove(queryId ?? string.Empty);
        }

        public int MarkDeletedFlag(string queryId, bool deleted)
        {
            lock (this)
            {
                // The lock is re-entrant, so QueryGetResultsCount, AddDynamicColumn and Append can
                // take it again inside this one.
                long count = QueryGetResultsCount(queryId);
                if (count < 0)
                    return (int)count;
                // The column entry must come before the 'D' entry, because Read looks up the
                // column's number when it reads a 'D' entry.
                AddDynamicColumn(IsDeletedColumn, TypeCode.Byte, false);
                List<int> results = GetQuery(queryId).Results;
                Append(w =>
                {
                    w.Write((byte)'D');
                    w.Write((byte)(deleted ? 1 : 0));
                    // The entry holds the flag byte, the Int32 count and then each row index as an
                    // Int32.
                    w.Write(results.Count);
                    foreach (int i in results)
                        w.Write(i);
                });
                return 0;
            }
        }

        public bool Insert(List<DRow> rows)
        {
            try
            {
                // Any failure, including a locked encrypted database, is logged and reported as
                // false. InsertPacked lets its exceptions reach the caller.
                AppendRows(rows.Select(row => row.ToCells()).ToList());
                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogExceptionEx("Insert into table " + Name + " failed", ex);
                return false;
            }
        }

        public void InsertPacked(byte[] packedRows)
        {
            using (BinaryReader r = new BinaryReader(new MemoryStream(packedRows)))
                AppendRows(RowUtils.ReadRows(r));
        }

        public void AddDynamicColumn(string name, TypeCode type, bool indexed)
        {
            lock (this)
            {
                // Info syncs first, so a column already added by another process is not appended
                // again; if two processes still race, Read keeps the first entry.
                if (!Info.HasCol(name))
                    Append(w => { w.Write((byte)'C'); WriteColumn(w, new DColInfo { Name = name, Type = type }); });
            }
        }

        public DRow NewRow()
        {
            // Reads Info once so the layout and its fixed column count come from the same
            // snapshot.
            DTableInfo current = Info;
            return new DRow(this, current, current.NumFixedCols);
        }

        private static Stream Open(string file, string password, FileMode mode, FileAccess access)
        {
            // Readers let others read and write, so appends can continue while they read. A writer
            // lets others only read, so a second writer opening the file at the same time gets an
            // IOException.
            FileStream stream = new FileStream(file, mode, access, access == FileAccess.Read ? FileShare.ReadWrite : FileShare.Read);
            return password == null ? (Stream)stream : new EncryptedStream(stream, password);
        }

        private static void WriteColumn(BinaryWriter w, DColInfo column)
        {
            w.Write(column.Name);
            w.Write((byte)column.Type);
        }

        private Query GetQuery(string queryId)
        {
            Query query;
            return queries.TryGetValue(queryId ?? string.Empty, out query) ? query : null;
        }

        private DRow ToDRow(byte[][] cells)
        {
            // Uses the layout read so far. Cells past the fixed columns go to DynValues under
            // their column number, and null cells are left out.
            DRow row = new DRow(this, info, info.NumFixedCols);
            for (short i = 0; i < cells.Length; i++)
            {
                if (cells[i] != null && i < info.NumFixedCols)
                    row.Values[i] = cells[i];
                else if (cells[i] != null)
                    row.DynValues[i] = cells[i];
            }
            return row;
        }

        private void AppendRows(List<byte[][]> newRows)
        {
            Append(w =>
            {
                w.Write((byte)'R');
                RowUtils.WriteRows(w, newRows);
            });
        }

        /// <summary>
        /// Writes an entry at the end of the file, then reads all entries not read yet, this one included
        /// </summary>
        private void Append(Action<BinaryWriter> write)
        {
            lock (this)
            {
                // Gets dbase.Password before the file is opened, so an encrypted database that was
                // not unlocked throws here.
                using (Stream stream = Open(file, dbase.Password, FileMode.Open, FileAccess.ReadWrite))
                {
                    stream.Position = stream.Length;
                    BinaryWriter w = new BinaryWriter(stream);
                    write(w);
                    // Flushes so the new bytes are in the stream before Read. Read starts at
                    // loaded, so entries from other processes that come before this one are read
                    // first.
                    w.Flush();
                    Read(stream);
                }
            }
        }

        /// <summary>
        /// Reads the entries added to the file since it was last read
        /// </summary>
        private void Sync()
        {
            // loaded counts positions in the opened stream, which for an encrypted file comes
            // after the header, so the header size is taken off the file's length before
            // comparing.
            long length = new FileInfo(file).Length - (dbase.Metadata.Encrypted ? EncryptedStream.HeaderSize : 0);
            if (length == loaded)
                return;
            using (Stream stream = Open(file, dbase.Password, FileMode.Open, FileAccess.Read))
                Read(stream);
        }

        private void Read(Stream stream)
        {
            // A stream shorter than what was read means the file was replaced. The old info is
            // kept until the new header entry replaces it.
            if (stream.Length < loaded)
            {
                // the file was made anew
                rows.Clear();
                loaded = 0;
            }
            stream.Position = loaded;
            BinaryReader r = new BinaryReader(stream);
            try
            {
                while (stream.Position < stream.Length)
                {
                    switch ((char)r.ReadByte())
                    {
                        case 'H':
                            string name = r.ReadString();
                            short fixedCols = r.ReadInt16();
                            List<DColInfo> columns = new List<DColInfo>();
                            for (int i = 0; i < fixedCols; i++)
                                columns.Add(ReadColumn(r));
                            // A header entry replaces the whole layout, dropping dynamic columns
                            // until later 'C' entries add them again.
                            info = new DTableInfo(name, fixedCols, columns);
                            break;
                        case 'C':
                            DColInfo column = ReadColumn(r);
                            // two processes may add the same column: the first entry counts
                            if (!info.HasCol(column.Name))
                                info = info.AddColumn(column);
                            break;
                        case 'R':
                            rows.AddRange(RowUtils.ReadRows(r));
                            break;
                        case 'D':
                            // One flag array is shared by every row in this entry.
                            byte[] flag = { r.ReadByte() };
                            short col = info.GetColNoByName(IsDeletedColumn);
                            for (int n = r.ReadInt32(); n > 0; n--)
                            {
                                int i = r.ReadInt32();
                                byte[][] cells = rows[i];
                                // Grows a short row to reach the column: a row of 5 cells with col
                                // 7 becomes 8 cells, with cells 5 and 6 null.
                                if (cells.Length <= col)
                                    Array.Resize(ref cells, col + 1);
                                cells[col] = flag;
                                rows[i] = cells;
                            }
                            break;
                        default:
                            // An unknown entry letter stops the read without moving loaded, so the
                            // next read hits the same entry again.
                            throw new InvalidDataException("Table file " + file + " is damaged.");
                    }
                    // Moves only after a whole entry is read, so a cut-off entry is read again
                    // from its start.
                    loaded = stream.Position;
                }
            }
            catch (EndOfStreamException)
            {
                // an entry still being written by another process: it is read next time
            }
        }

        private static DColInfo ReadColumn(BinaryReader r)
        {
            return new DColInfo { Name = r.ReadString(), Type = (TypeCode)r.ReadByte() };
        }

        /// <summary>
        /// A query's compiled filter and, after RunQuery, the indexes of its matching rows.
        /// </summary>
        private class Query
        {
            public FilterEvaluator Evaluator;
            public List<int> Results;
        }
    }
}
