namespace DLibConnector
{
    using System;
    using System.Collections.Generic;
    using DLibCommon;
    using DLibCommon.Interfaces;
    using DLibCommon.Meta;
    using DLibCommon.Query;
    using DLibCommon.Row;
    using Filtering;

    /// <summary>
    /// The product's event store. It runs in-process: a database is (path, name), kept as files
    /// (see FileDBase, FileDTable); what one process writes, another reads. A database is opened
    /// once per process and shared by its callers.
    /// </summary>
    public static class DLibAPI
    {
        private static readonly Dictionary<string, FileDBase> opened = new Dictionary<string, FileDBase>();
        private static string mainId;
        private static readonly DLibServer server = new DLibServer();

        public delegate void DatabaseChangedHandler();

        /// <summary>
        /// Raised when the main database is found to be another database than before
        /// (its files were made anew)
        /// </summary>
        public static event DatabaseChangedHandler DatabaseChanged;

        /// <summary>
        /// The store's server (the store itself)
        /// </summary>
        public static DLibServer Server
        {
            get { return server; }
        }

        public static bool DBaseExists(string path, string name)
        {
            return FileDBase.Exists(path, name);
        }

        public static bool DBaseIsEncrypted(string path, string name)
        {
            return Get(path, name).Metadata.Encrypted;
        }

        public static bool DBaseIsPasswordOK(string path, string name, string password)
        {
            return Server.DBaseIsPasswordOK(path, name, password);
        }

        /// <summary>
        /// Opens the database, creating it with the standard tables when it does not exist
        /// (encrypted when IsEncrypted and a password are given). Null when an encrypted database
        /// is not given its password, or a wrong one.
        /// </summary>
        public static IDBase DBaseOpen(DConnectionInfo connection)
        {
            if (!FileDBase.Exists(connection.Path, connection.Name))
            {
                if (connection.IsEncrypted && string.IsNullOrEmpty(connection.EncryptionPassword))
                    return null;
                FileDBase.Create(connection.Path, connection.Name, connection.IsEncrypted ? connection.EncryptionPassword : null);
            }
            FileDBase dbase = Get(connection.Path, connection.Name);
            return dbase.Unlock(connection.EncryptionPassword) ? dbase : null;
        }

        /// <summary>
        /// The main database (DBaseConnections.MainFileStorage), created when missing
        /// </summary>
        public static IDBase GetMainDBase()
        {
            DFileStorage main = DBaseConnections.MainFileStorage;
            if (!FileDBase.Exists(main.Path, main.DbName))
                FileDBase.Create(main.Path, main.DbName, null);
            FileDBase dbase = Get(main.Path, main.DbName);
            string previous = mainId;
            mainId = dbase.Id;
            if (previous != null && previous != dbase.Id && DatabaseChanged != null)
                DatabaseChanged();
            return dbase;
        }

        public static IDTable MainDBaseGetTable(string name)
        {
            return GetMainDBase().GetTable(name);
        }

        public static List<DRow> MainDBaseCreateNRows(string table, int n)
        {
            IDTable dtable = MainDBaseGetTable(table);
            return RowUtils.CreateNRows(n, dtable, dtable.Info, dtable.NumFixedCols);
        }

        /// <summary>
        /// The main "events" table's columns of the given names; throws for a name it lacks
        /// </summary>
        public static List<DColInfo> GetListDColInfo(List<string> names)
        {
            DTableInfo info = MainDBaseGetTable("events").Info;
            List<DColInfo> columns = new List<DColInfo>();
            foreach (string name in names)
            {
                if (!info.HasCol(name))
                    throw new ArgumentException("The events table has no column " + name + ".");
                columns.Add(info.Columns[info.GetColNoByName(name)]);
            }
            return columns;
        }

        public static string TableAddQuery(IDTable table, List<FilterLine> filters, List<string> columns, out int error, out string errorText, EvaluationPolicy policy, QueryCompileMode compileMode)
        {
            return table.QueryAdd(filters, columns, out error, out errorText, policy, compileMode);
        }

        public static List<DRow> TableGetRows(IDTable table, long first, long last, string queryId)
        {
            return table.QueryGetResults(queryId, first, last);
        }

        /// <summary>
        /// Whether the main database opens; otherwise false, with the reason
        /// </summary>
        public static bool GetDependencies(string host, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                GetMainDBase();
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = "The main database cannot be opened: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The database as opened in this process; opened anew when its files were made anew
        /// </summary>
        internal static FileDBase Get(string path, string name)
        {
            string folder = FileDBase.Folder(path, name);
            lock (opened)
            {
                FileDBase dbase;
                if (!opened.TryGetValue(folder, out dbase) || dbase.Id != FileDBase.ReadId(folder))
                    opened[folder] = dbase = new FileDBase(folder);
                return dbase;
            }
        }
    }
}
