/*
 * Queues rows for one dashboard cache table and later inserts them into the cache database. The
 * constructor copies the table's column names and types, so every queued row has the table's
 * schema. Producers call CreateNewRow, fill the row and pass it to AddRowToTable; SaveData takes
 * the queued rows, empties the queue and inserts them one by one in the caller's transaction.
 * Every access to queuedRows locks on the DataTable itself, so producers and the saving thread can
 * run at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Linq;
using Logger;
namespace EvtMgrs
{
    /// <summary>
    /// The queue of rows for one dashboard cache table. Rows take the table's columns from the cache
    /// database; SaveData writes the queued rows in the caller's transaction.
    /// </summary>
    public class GraphicsCacheObject
    {
        protected string tableName;
        protected DataTable queuedRows;

        public GraphicsCacheObject(string _tableName, SqlCeConnection _connection)
        {
            tableName = _tableName;
            queuedRows = new DataTable(_tableName);
            using (SqlCeCommand cmd = _connection.CreateCommand())
            {
                // A condition that matches no row still lets the reader describe every column of
                // the table.
                cmd.CommandText = "SELECT * FROM " + _tableName + " WHERE 1 = 0";
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                        queuedRows.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                }
            }
        }

        public DataRow CreateNewRow()
        {
            // The new row stays detached, and is not queued, until it is passed to AddRowToTable.
            lock (queuedRows)
                return queuedRows.NewRow();
        }

        public void AddRowToTable(DataRow _row)
        {
            lock (queuedRows)
                queuedRows.Rows.Add(_row);
        }

        /// <summary>
        /// Inserts the queued rows and empties the queue. On an error the rows stay queued and false is
        /// returned, so the caller does not commit.
        /// </summary>
        public bool SaveData(SqlCeConnection _connection, SqlCeTransaction _tx)
        {
            List<object[]> rows;
            lock (queuedRows)
            {
                // The values are copied and the queue emptied under the lock, so the inserts run
                // outside it while producers keep queueing.
                rows = queuedRows.Rows.Cast<DataRow>().Select(r => r.ItemArray).ToList();
                queuedRows.Rows.Clear();
            }
            try
            {
                string[] columns = queuedRows.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
                foreach (object[] values in rows)
                {
                    using (SqlCeCommand cmd = _connection.CreateCommand())
                    {
                        cmd.Transaction = _tx;
                        // ItemArray follows the order of the columns, so parameter @pN binds
                        // column N; with columns A and B this reads INSERT INTO t (A, B) VALUES
                        // (@p0, @p1).
                        cmd.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", tableName,
                            string.Join(", ", columns), string.Join(", ", columns.Select((c, i) => "@p" + i)));
                        for (int i = 0; i < values.Length; i++)
                        {
                            DbParameter p = cmd.CreateParameter();
                            p.ParameterName = "@p" + i;
                            p.Value = values[i];
                            cmd.Parameters.Add(p);
                        }
                        cmd.ExecuteNonQuery();
                    }
                }
                LANDETROLog.LogInfo("Saved {0} rows into {1}", rows.Count, tableName);
                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Cannot save {0} rows into {1}: {2}", rows.Count, tableName, ex.Message);
                // Rows.Add builds new rows from the saved values; they go after any rows queued
                // during the save.
                lock (queuedRows)
                {
                    foreach (object[] values in rows)
                        queuedRows.Rows.Add(values);
                }
                return false;
            }
        }
    }
}
