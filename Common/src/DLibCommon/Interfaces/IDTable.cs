namespace DLibCommon.Interfaces
{
    using System;
    using System.Collections.Generic;
    using DLibCommon.Meta;
    using DLibCommon.Query;
    using DLibCommon.Row;
    using Filtering;

    /// <summary>
    /// A table of the store. Rows are read through queries: add one (a filter), run it, then read
    /// its results by index range. A row marked deleted is left out of the queries run after.
    /// </summary>
    public interface IDTable
    {
        string Name { get; }

        IDBase DBase { get; }

        /// <summary>
        /// The table's columns as they are now
        /// </summary>
        DTableInfo Info { get; }

        int NumFixedCols { get; }

        /// <summary>
        /// Rows stored, deleted ones included
        /// </summary>
        long RowCount { get; }

        /// <summary>
        /// Adds a query over the rows matching all the filter lines (null or empty: all rows) and
        /// returns its id. When the filter names an unknown column, or its brackets do not balance,
        /// error is not 0, errorText tells why, and no query is added.
        /// The columns list is reserved (callers pass null); policy and compile mode change nothing here.
        /// </summary>
        string QueryAdd(List<FilterLine> filters, List<string> columns, out int error, out string errorText, EvaluationPolicy policy, QueryCompileMode compileMode);

        /// <summary>
        /// Runs the query over the table's current rows; the file store always runs it to its end
        /// </summary>
        void RunQuery(string queryId, bool wait);

        /// <summary>
        /// The number of results, or an error: -3 the query has not run, -4 no such query
        /// </summary>
        long QueryGetResultsCount(string queryId);

        /// <summary>
        /// Results from index first to last, both included (the range is cut to the results);
        /// null when the query does not exist or has not run
        /// </summary>
        List<DRow> QueryGetResults(string queryId, long first, long last);

        void RemoveQuery(string queryId);

        /// <summary>
        /// Marks (or unmarks) the query's results deleted; 0 on success, else the error of
        /// QueryGetResultsCount
        /// </summary>
        int MarkDeletedFlag(string queryId, bool deleted);

        bool Insert(List<DRow> rows);

        /// <summary>
        /// Inserts rows packed by RowUtils.PackRows
        /// </summary>
        void InsertPacked(byte[] packedRows);

        /// <summary>
        /// Adds a column after the fixed ones; the store keeps no indexes, so indexed changes nothing
        /// </summary>
        void AddDynamicColumn(string name, TypeCode type, bool indexed);

        DRow NewRow();
    }
}
