// Stand-in for SQL Server Compact (System.Data.SqlServerCe), Microsoft's embedded database engine, which is
// not served on Linux. Only the members that the product calls; each one hands on to Mono's Mono.Data.Sqlite
// (Debian's SQLite). A database file is a SQLite file; T-SQL's CONVERT(datetime, '...', 120) is turned into
// the ISO text that SQLite stores for dates.
namespace System.Data.SqlServerCe
{
    using System.Data.Common;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using Mono.Data.Sqlite;

    public enum CommitMode
    {
        Immediate
    }

    public sealed class SqlCeConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        /// <summary>
        /// Keeps the data source only: like SQL Server Compact, opening a missing file fails
        /// </summary>
        public SqlCeConnection(string connectionString)
        {
            DbConnectionStringBuilder given = new DbConnectionStringBuilder { ConnectionString = connectionString };
            SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
            sqlite.DataSource = (string)given["Data Source"];
            sqlite.FailIfMissing = true;
            Inner = new SqliteConnection(sqlite.ConnectionString);
        }

        public ConnectionState State
        {
            get { return Inner.State; }
        }

        public void Open()
        {
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }

        public SqlCeTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return new SqlCeTransaction(Inner.BeginTransaction(isolationLevel));
        }

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand(Inner.CreateCommand());
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public sealed class SqlCeTransaction : IDisposable
    {
        internal readonly SqliteTransaction Inner;

        internal SqlCeTransaction(SqliteTransaction inner)
        {
            Inner = inner;
        }

        public void Commit(CommitMode mode)
        {
            Inner.Commit();
        }

        /// <summary>
        /// Disposing a transaction that was not committed rolls it back
        /// </summary>
        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public sealed class SqlCeCommand : IDisposable
    {
        private static readonly Regex convertDate = new Regex(@"CONVERT\s*\(\s*datetime\s*,\s*'([^']*)'\s*,\s*120\s*\)", RegexOptions.IgnoreCase);
        private readonly SqliteCommand inner;

        internal SqlCeCommand(SqliteCommand inner)
        {
            this.inner = inner;
        }

        public SqlCeTransaction Transaction
        {
            set { inner.Transaction = value == null ? null : value.Inner; }
        }

        public string CommandText
        {
            set
            {
                inner.CommandText = convertDate.Replace(value, m => "'" + DateTime.ParseExact(m.Groups[1].Value, "yyyy-M-d H:m:s", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'");
            }
        }

        public DbParameterCollection Parameters
        {
            get { return inner.Parameters; }
        }

        public DbParameter CreateParameter()
        {
            return inner.CreateParameter();
        }

        public int ExecuteNonQuery()
        {
            return inner.ExecuteNonQuery();
        }

        public DbDataReader ExecuteReader()
        {
            return inner.ExecuteReader();
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }
}
