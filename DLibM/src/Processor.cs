namespace DLibM
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;
    using DLibCommon;
    using DLibCommon.Interfaces;
    using DLibCommon.Meta;
    using DLibCommon.Query;
    using DLibCommon.Row;
    using DLibCommon.Storage;
    using DLibCommon.Storage.Streams;
    using DLibConnector;
    using DLibV1Connector;
    using Encryption;
    using Filtering;
    using MiscUtils.Object;
    using selmcrmi.DataStructure;
    using DLibCommon.FilterEval;
    using DbImportExport;
    using DataRow = DLibCommon.Row.DataRow;
    using DRow = DLibCommon.Row.DRow;
    using Logger;

    /// <summary>
    /// Holds the maps, the row pool and the counters for import and export runs. Each constructor
    /// overwrites the static fields, so all instances share the database, tables, filter lines,
    /// anonymization flag and W3C maps that were assigned last.
    /// </summary>
    public class Processor
    {
        // set default values
        private readonly int m_maxrecords;

        // global field declarations
        private readonly SqlConnection m_connection;
        /// <summary>
        /// Old-to-new field name map. The standard-column processors and the v1 imports copy a
        /// column only when its name is a key here, and TryAddItemToDRow renames a field that
        /// appears here before storing it.
        /// </summary>
        private readonly Dictionary<string, string> m_nameMap;
        /// <summary>
        /// Second-stage rename, applied to a name that m_nameMap has already produced, wherever
        /// both maps are consulted.
        /// </summary>
        private readonly Dictionary<string, string> m_sqlLegacyNameMap;
        /// <summary>
        /// Maps keys found in ext tag strings to the field names that receive their values. The
        /// value is also stored under a numbered "field NN" name, except in the v1 "security" rows.
        /// </summary>
        private readonly Dictionary<string, string> m_hashMap;
        /// <summary>
        /// Maps W3C extra-field keys to field names for entries read from SQL. It is built through
        /// the connection, so only the constructor that takes one sets it.
        /// </summary>
        private readonly Dictionary<string, string> m_w3CMap;
        /// <summary>
        /// Ext tag key map that is consulted only for "sql_server_audit" rows, and in the v1 "sql"
        /// import, where it is the only map used for ext tags.
        /// </summary>
        private readonly Dictionary<string, string> m_sqlExtTagsMap;
        /// <summary>
        /// Field names whose text must be converted before it is stored. TryAddItemToDRow parses
        /// the text to the listed TypeCode and stores the raw text for names that are not listed.
        /// </summary>
        private readonly Dictionary<string, TypeCode> m_typeMap;
        /// <summary>
        /// Field names for sys tags, read by position: the n-th value in a sys tag string is stored
        /// under the n-th entry, cast to string.
        /// </summary>
        private readonly ArrayList m_sysTagMap;
        /// <summary>
        /// Column names skipped on import. GetColumns removes their upper-case form from SQL
        /// schemas, and the list-based and v1 paths look up the lower-cased source name in this
        /// list.
        /// </summary>
        private readonly List<string> m_ignoredColumns;
        /// <summary>
        /// Static map from w3celf_id to its version, software and file name. ImportW3Celfs or
        /// ImportW3CelfsFromFile fills it, keeping the first entry for each id, and the W3C entry
        /// imports read it to add those three tags.
        /// </summary>
        private static Dictionary<string, W3CTags> m_w3celfs;
        /// <summary>
        /// Static map from a W3C field_id to the field name used for file imports. The
        /// "w3celf_extra_fields" blocks fill it and ProcessW3cExtTagsFromList reads it, so an extra
        /// field whose id was never mapped is dropped.
        /// </summary>
        private static Dictionary<string, string> m_w3CMapForFiles;
        /// <summary>
        /// Scratch object that receives a new W3CTags for each w3celfs record before it is stored
        /// in m_w3celfs, so each map entry keeps its own instance.
        /// </summary>
        private static W3CTags m_w3cTags;

        /// <summary>
        /// Folder scanned for "*.exp" files. OpenFolders sets it only when the job's source
        /// location is a folder.
        /// </summary>
        private static string m_sourceFolder;
        /// <summary>
        /// Destination folder taken from the job by OpenFolders when the destination location is a
        /// folder.
        /// </summary>
        private static string m_destinationFolder;
        private static ICompoundFile m_cf;
        private static selmcrmi.ResStrings m_strings;
        /// <summary>
        /// UTF-16 little-endian decoder that turns the raw bytes of each legacy data block into
        /// text before ProcessDataBlock parses it.
        /// </summary>
        private static UnicodeEncoding m_encoding;
        /// <summary>
        /// Switches every import path to its decrypting branch. The import entry points set it when
        /// anonymized data must be decrypted, and the constructors reset it to false.
        /// </summary>
        private static bool m_Anonymized;
        /// <summary>
        /// Format number that ExportToFile writes first as an Int32. ImportFromFile requires the
        /// same number at the start of every file and skips any file carrying another one.
        /// </summary>
        private static int m_RWToFileVersionNo;
        /// <summary>
        /// Written before each exported event batch. ImportFromFile matches the same string to
        /// choose its target table, so the two must stay equal.
        /// </summary>
        private static string m_eventsTableName;
        /// <summary>
        /// Written before each exported description batch. It must match the "descriptions" case in
        /// ImportFromFile's table switch.
        /// </summary>
        private static string m_descriptionsTableName;
        /// <summary>
        /// Names of event fields whose values DecryptList (compared against the lower-cased name)
        /// and the v1 "evt" import pass through EncryptionApi.DecryptStringForAnon.
        /// </summary>
        private readonly List<string> m_evtFieldsAnonymized;
        /// <summary>
        /// Names of SQL audit fields whose values are decrypted when anonymized data is imported.
        /// </summary>
        private readonly List<string> m_sqlFieldsAnonymized;
        /// <summary>
        /// Names of fields in the "oracle" log format whose values are decrypted when anonymized
        /// data is imported.
        /// </summary>
        private readonly List<string> m_oracleFieldsAnonymized;
        /// <summary>
        /// Positions within a sys tag string whose values are decrypted. When anonymized data is
        /// imported, these positions also drive the "computer" substitution in the sys tag
        /// processors.
        /// </summary>
        private readonly List<int> m_sysIndexesAnonymized;
        /// <summary>
        /// Main database opened at construction. ExportToFile replaces it with the database it
        /// opens when the source is encrypted, and that replacement stays in place afterwards.
        /// </summary>
        private static IDBase m_database;
        /// <summary>
        /// Cached layout of the events table. It is refreshed after a dynamic column is added and
        /// before the row pool is refilled, so column numbers match the rows handed out.
        /// </summary>
        private static DTableInfo m_evtTableInfo;
        /// <summary>
        /// Events table of the main database. The SQL and legacy-file imports write their event
        /// rows here.
        /// </summary>
        private static IDTable m_tableEvents;
        /// <summary>
        /// Descriptions table of the main database. The legacy-file import writes description
        /// blocks here.
        /// </summary>
        private static IDTable m_tableDescriptions;
        /// <summary>
        /// Filter lines read by every FillTable overload. Each public entry point assigns it first,
        /// so rows are checked against the filters passed to the most recent call.
        /// </summary>
        private static List<FilterLine> m_filterLines;
        /// <summary>
        /// Event rows built ahead of time and handed out one by one by CreateEventRow. The pool is
        /// refilled with m_maxrecords rows whenever it runs empty.
        /// </summary>
        private List<DRow> m_rowsPool = new List<DRow>();

        /// <summary>
        /// Undoes two escapes in order: backslash-quote becomes a quote, then a double backslash
        /// becomes one backslash. For the text a\"b\\c the result is a"b\c. ProcessDataBlock
        /// applies this to every token that SplitEx returns.
        /// </summary>
        public static string UnescapeString(string str)
        {
            return str.Replace("\\\"", "\"").Replace("\\\\", "\\");
        }

        public static string ConvertTrapDataFormat(string oldFormat)
        {
            string newFormat = "";
            while (oldFormat.Length > 0)
            {
                // The key lies between the leading '@' and the next '@'; starting the search at
                // index 1 skips the opening one.
                string key = oldFormat.Substring(1, oldFormat.IndexOf('@', 1) - 1);
                // string.Replace removes every occurrence of "@key@". The first one is at the
                // front, so the remaining text starts with the value.
                oldFormat = oldFormat.Replace(string.Format("@{0}@", key), "");
                string terminator = string.Format("~{0}~", key);
                // The value runs up to the first "~key~" terminator that follows it.
                string value = oldFormat.Substring(0, oldFormat.IndexOf(terminator, 0));
                // Removes the value and its terminator, so the next pass starts at the following
                // group's '@'.
                oldFormat = oldFormat.Replace(value + terminator, "");
                // Groups are appended in input order, with no separator between "$...$" groups.
                newFormat += string.Format("${0}:{1}$", key, value);
            }

            return newFormat;
        }

        /// <summary>
        /// Builds all name, type and anonymization maps, then opens the main database and caches
        /// the events table, the descriptions table and the events layout. This overload also keeps
        /// the SQL connection, which ImportFromSql and its helpers read through m_connection.
        /// </summary>
        public Processor(SqlConnection connection, List<FilterLine> filterLines)
        {
            // Global values
            m_filterLines = filterLines;

            // initialize field declarations
            m_connection = connection;
            m_nameMap = FieldMappings.NameMapper();
            m_sqlLegacyNameMap = FieldMappings.ImportOpNameMapper();
            m_hashMap = FieldMappings.HashToNameMapper();
            // The W3C key map is read through the connection, which is why only this constructor
            // can build it.
            m_w3CMap = FieldMappings.W3CToNameMapper(m_connection);
            // The sys tag names come in positional order, since the parsers index this list by
            // each value's position.
            m_sysTagMap = new FieldMappings.SysTags();
            m_typeMap = FieldMappings.TagConflictMapper();
            m_sqlExtTagsMap = FieldMappings.SqlExtTagMapper();
            m_ignoredColumns = FieldMappings.IgnoredColumnsMapper();
            m_encoding = new UnicodeEncoding();
            m_strings = new selmcrmi.ResStrings();
            m_w3celfs = new Dictionary<string, W3CTags>();
            m_w3CMapForFiles = new Dictionary<string, string>();
            m_Anonymized = false;
            m_w3cTags = new W3CTags();
            // Batch size used throughout the class: the size of the row pool, the number of rows
            // per insert, the page size for v1 tables and the number of rows per exported block.
            m_maxrecords = 1000;
            m_RWToFileVersionNo = 1;
            m_eventsTableName = "events";
            m_descriptionsTableName = "descriptions";
            // GetDatabase returns DLibAPI.GetMainDBase(), so every instance works on the same main
            // database unless ExportToFile swaps it.
            m_database = GetDatabase();
            m_tableEvents = m_database.GetTable(m_eventsTableName);
            m_tableDescriptions = m_database.GetTable(m_descriptionsTableName);
            // Cached so that GetColumnNumber and CreateEventRow avoid reading the table info for
            // every column.
            m_evtTableInfo = m_tableEvents.Info;

            // Anon fields
            m_evtFieldsAnonymized = FieldMappings.EvtFieldsAnonymized();
            m_oracleFieldsAnonymized = FieldMappings.OracleFieldsAnonymized();
            m_sqlFieldsAnonymized = FieldMappings.SqlFieldsAnonymized();
            m_sysIndexesAnonymized = FieldMappings.SysIndexesAnonymized();
            m_strings.SetModule("maintenance");
        }

        /// <summary>
        /// Performs the same setup without a SQL connection: m_connection and m_w3CMap stay null
        /// here. ImportFromSql and ProcessW3cExtTags read those fields, while the file imports, the
        /// v1 imports and the export do not.
        /// </summary>
        public Processor(List<FilterLine> filterLines)
        {

            // Global values
            m_filterLines = filterLines;

            // initialize field declarations
            m_nameMap = FieldMappings.NameMapper();
            m_hashMap = FieldMappings.HashToNameMapper();
            m_sqlLegacyNameMap = FieldMappings.ImportOpNameMapper();
            m_sysTagMap = new FieldMappings.SysTags();
            m_typeMap = FieldMappings.TagConflictMapper();
            m_ignoredColumns = FieldMappings.IgnoredColumnsMapper();
            m_sqlExtTagsMap = FieldMappings.SqlExtTagMapper();
            m_encoding = new UnicodeEncoding();
            m_strings = new selmcrmi.ResStrings();
            m_w3celfs = new Dictionary<string, W3CTags>();
            m_w3CMapForFiles = new Dictionary<string, string>();
            m_Anonymized = false;
            m_w3cTags = new W3CTags();
            m_maxrecords = 1000;
            m_RWToFileVersionNo = 1;
            m_eventsTableName = "events";
            m_descriptionsTableName = "descriptions";

            m_database = GetDatabase();
            m_tableEvents = m_database.GetTable(m_eventsTableName);
            m_tableDescriptions = m_database.GetTable(m_descriptionsTableName);
            m_evtTableInfo = m_tableEvents.Info;

            // Anon fields
            m_evtFieldsAnonymized = FieldMappings.EvtFieldsAnonymized();
            m_oracleFieldsAnonymized = FieldMappings.OracleFieldsAnonymized();
            m_sqlFieldsAnonymized = FieldMappings.SqlFieldsAnonymized();
            m_sysIndexesAnonymized = FieldMappings.SysIndexesAnonymized();
            m_strings.SetModule("maintenance");
        }

        /// <summary>
        /// Returns the events-table column number for a name. When the cached layout lacks the
        /// name, it first adds a dynamic String column, so callers can write any mapped name.
        /// Adding a column changes the layout, which is why the cache is refreshed before the
        /// lookup.
        /// </summary>
        public int GetColumnNumber(string colName)
        {
            if (!m_evtTableInfo.HasCol(colName))
            {
                m_tableEvents.AddDynamicColumn(colName, System.TypeCode.String, false);
                m_evtTableInfo = m_tableEvents.Info;
            }
            return m_evtTableInfo.GetColNoByName(colName);
        }

        /// <summary>
        /// colNo must come from GetColumnNumber on the current cached layout; a number from an
        /// older layout may point at a different column.
        /// </summary>
        public DColInfo GetColumnInfo(int colNo)
        {
            return m_evtTableInfo.Columns[colNo];
        }

        /// <summary>
        /// Hands out a pre-built event row from the end of the pool. When the pool is empty, it
        /// refreshes the layout first, so the next m_maxrecords rows include any dynamic columns
        /// that GetColumnNumber added, and then builds them in one call.
        /// </summary>
        public DRow CreateEventRow()
        {
            if (m_rowsPool.Count == 0)
            {
                // Without this refresh, a refill after new dynamic columns were added would build
                // rows with the old column count.
                m_evtTableInfo = m_tableEvents.Info;
                m_rowsPool = RowUtils.CreateNRows(m_maxrecords, m_tableEvents, m_evtTableInfo, m_tableEvents.NumFixedCols);
            }

            // Taking the last element means RemoveAt never has to shift the remaining pooled rows.
            DRow row = m_rowsPool[m_rowsPool.Count - 1];
            m_rowsPool.RemoveAt(m_rowsPool.Count - 1);

            return row;
        }

        /// <summary>
        /// Checks that the connection opens, then closes it again so later callers can open it
        /// themselves. A failure is logged and printed but not thrown, so ImportFromSql carries on,
        /// and each table import then fails in its own catch.
        /// </summary>
        private void TestConnection()
        {
            try
            {
                this.m_connection.Open();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                Console.WriteLine("\nOne or more of the provided parameters are incorrect. Check the parameters again and resubmit. \n\nError details:{0}", ex.Message);
                return;
            }

            // The connection must end closed: GetRowCount and the import methods call Open
            // themselves, and SqlConnection.Open throws on a connection that is already open.
            this.m_connection.Close();
        }

        /// <summary>
        /// Single place where the database handle is obtained; both constructors call it.
        /// </summary>
        private static IDBase GetDatabase()
        {
            return GetDLibDb();
        }

        private static IDBase GetDLibDb()
        {
            return DLibAPI.GetMainDBase();
        }

        /// <summary>
        /// Counts the rows of a SQL table, so an import can skip an empty table and report progress
        /// against the total. The connection must be closed on entry because it is opened here, and
        /// it is closed again before returning. A failed count is logged and returns 0, which makes
        /// the caller skip the table.
        /// </summary>
        private static int GetRowCount(SqlConnection conn, string table)
        {
            conn.Open();
            int rowno = 0;
            try
            {
                // A CommandTimeout of 0 lets the count run without a time limit on large tables.
                SqlCommand command = new SqlCommand("select count(*) from " + table, conn) { CommandTimeout = 0 };
                // count(*) comes back as a boxed int, so the unboxing cast holds.
                rowno = (int)command.ExecuteScalar();
            }
            catch
            {
                // The connection is still closed after this catch, because Close sits outside the
                // try.
                LANDETROLog.LogError("Select count(*) from table - {0} failed. Return 0", table);
            }

            conn.Close();
            return rowno;
        }

        /// <summary>
        /// Returns the table's full column set without reading any data, since TOP 0 yields an
        /// empty result that still carries the schema. SqlDataAdapter.Fill opens and closes a
        /// closed connection by itself, so callers run this before opening the connection for the
        /// reader.
        /// </summary>
        private DataColumnCollection GetAllColumns(SqlConnection conn, string table)
        {
            string cmd = "SELECT TOP 0 * FROM " + table;
            SqlDataAdapter adapter = new SqlDataAdapter(cmd, conn);
            DataSet ds = new DataSet();
            adapter.Fill(ds);

            return ds.Tables[0].Columns;
        }

        /// <summary>
        /// Same as GetAllColumns, but drops the ignored columns, so ProccessStandardColumns never
        /// reads them from the reader. The names are removed in upper-case form.
        /// </summary>
        private DataColumnCollection GetColumns(SqlConnection conn, string table)
        {
            string cmd = "SELECT TOP 0 * FROM " + table;
            SqlDataAdapter adapter = new SqlDataAdapter(cmd, conn);
            DataSet ds = new DataSet();
            adapter.Fill(ds);
            foreach (var column in m_ignoredColumns)
            {
                if (ds.Tables[0].Columns.Contains(column.ToUpperInvariant()))
                {
                    ds.Tables[0].Columns.Remove(column.ToUpperInvariant());
                }
            }
            
            return ds.Tables[0].Columns;
        }

        /// <summary>
        /// Needs an open connection, and the reader keeps that connection busy until the reader is
        /// closed.
        /// </summary>
        private SqlDataReader GetReader(SqlConnection conn, string tableName)
        {
            string cmd = "select * from " + tableName;
            SqlCommand query = new SqlCommand(cmd, conn);
            return query.ExecuteReader();
        }

        /// <summary>
        /// Imports the requested log tables from the SQL database in a fixed order: system,
        /// application, custom, directory, dns, security, file replication, oracle, snmp, sql,
        /// syslog and text. Descriptions follow in every case. Each table import catches and logs
        /// its own failure, so one bad table does not stop the others; only an exception outside
        /// them reaches the catch here.
        /// </summary>
        public void ImportFromSql(bool anon, string anonpass1, string anonpass2, List<string> logsToImport, List<FilterLine> filterLines)
        {
            try
            {
                m_filterLines = filterLines;
                // TestConnection never throws, so the import goes ahead even when the connection
                // test fails.
                this.TestConnection();
                Program.DisplayProgressInfo(14, 1, 15, "Connecting to SQL...", "Get DataBase!");

                // Decryption must be initialized before any table is read, because the anonymized
                // branches call DecryptList on every row.
                if (anon)
                {
                    m_Anonymized = true;
                    EncryptionApi.InitializeAnonDecryption(selmcrmi.EncryptionSettings.ComposePasswords(anonpass1, anonpass2));
                }
                LANDETROLog.LogInfo("Anonymized: {0}", m_Anonymized);

                foreach (var logInfo in logsToImport)
                {
                    LANDETROLog.LogInfo("Log to import: {0}", logInfo);
                }

                // Names in the list must match exactly, for example "system" or "filereplication";
                // any other name is ignored.
                if (logsToImport.Contains("system"))
                {
                    Program.DisplayProgressInfo(14, 12, 70, "Importing System Events", "");
                    this.ImportSystemEvents(m_tableEvents, this.m_connection);
                }

                if (logsToImport.Contains("application"))
                {
                    Program.DisplayProgressInfo(14, 2, 20, "Importing Application Events", "");
                    this.ImportApplicationEvents(m_tableEvents, this.m_connection);
                }

                if (logsToImport.Contains("custom"))
                { 
                    Program.DisplayProgressInfo(14, 3, 25, "Importing Custom Events", "");
                    this.ImportCustomLogs(m_tableEvents, this.m_connection);
                }
                
                if (logsToImport.Contains("directory"))
                {
                    Program.DisplayProgressInfo(14, 4, 30, "Importing Directory Events", "");
                    this.ImportDirectoryEvents(m_tableEvents, this.m_connection);
                }

                if (logsToImport.Contains("dns"))
                {
                    Program.DisplayProgressInfo(14, 5, 35, "Importing DNS Events", "");
                    this.ImportDnsEvents(m_tableEvents, this.m_connection);
                }

                if (logsToImport.Contains("security"))
                {
                    Program.DisplayProgressInfo(14, 6, 40, "Importing Events", "");
                    this.ImportEvents(m_tableEvents, this.m_connection);
                }

                if (logsToImport.Contains("filereplication"))
                {
                    Program.DisplayProgressInfo(14, 7, 45, "Importing File Replication Events", "");
                    this.ImportFileReplicationEvents(m_tableEvents, this.m_connection);
                }

                if (logsToImport.Contains("oracle"))
                {
                    Program.DisplayProgressInfo(14, 8, 50, "Importing Oracle Audit Events", "");
                    this.ImportOracleAudit(m_tableEvents, this.m_connection);
                }

                if (logsToImport.Contains("snmp"))
                {
                    Program.DisplayProgressInfo(14, 9, 55, "Importing SNMP Traps Events", "");
                    this.ImportSnmpTraps(m_tableEvents, this.m_connection);
                }

                if (logsToImport.Contains("sql"))
                {
                    Program.DisplayProgressInfo(14, 10, 60, "Importing SQL Audit Events", "");
                    this.ImportSqlAudit(m_tableEvents, this.m_connection);
                }

                if (logsToImport.Contains("syslog"))
                {
                    Program.DisplayProgressInfo(14, 11, 65, "Importing Syslog Events", "");
                    this.ImportSyslog(m_tableEvents, this.m_connection);
                }

                if (logsToImport.Contains("text"))
                {
                    Program.DisplayProgressInfo(14, 13, 75, "Importing text logs events", "");
                    // The order matters: ImportW3Celfs fills m_w3celfs, which ImportW3C reads to
                    // add the version, software and file name to each entry.
                    this.ImportW3Celfs(m_tableEvents, this.m_connection);
                    this.ImportW3C(m_tableEvents, this.m_connection);
                }

                // Descriptions are imported whether or not they appear in the list.
                Program.DisplayProgressInfo(14, 14, 80, "Importing Descriptions for Events", "");
                m_tableEvents = m_database.GetTable("descriptions");
                this.ImportDescriptions(m_tableEvents, this.m_connection);
                
                Console.WriteLine("Import completed succesfully.");
            }
            catch (Exception ex)
            {
                // The per-table imports catch their own errors, so this catch sees failures such
                // as those from the progress display or from setting up decryption.
                LANDETROLog.LogException(ex);
                Console.WriteLine("Import failed, please see logs for details!");
            }
        }

        /// <summary>
        /// Filters event rows with the shared filter lines (descriptions skip filtering), prepares
        /// the rows that pass, and inserts them in one packed call. It then prints the batch time
        /// and "[done/total]" progress. An insert failure is printed and logged but not thrown, so
        /// the caller's batch loop goes on to the next batch.
        /// </summary>
        private void FillTable(IDTable table, List<DRow> rowsToProcess, long alreadyProcessed, int totalRecords, bool isDescription)
        {
            List<DRow> rowsToInsert = new List<DRow>();
            Stopwatch watch = new Stopwatch();
            watch.Start();
            if (!isDescription)
            {
                // A new evaluator is built for each batch and bound to this table's columns before
                // the filter lines are loaded.
                FilterEvaluator filterEval = new FilterEvaluator(table);
                filterEval.Initialize(m_filterLines);
                foreach (var row in rowsToProcess)
                {
                    // The filters are evaluated on the DataRow form of each DRow.
                    DataRow checkRow = row.ToDataRow();
                    bool packRow = filterEval.IsMatch(checkRow);
                    if (packRow)
                    {
                        rowsToInsert.Add(row);
                    }
                }
            }
            else
            {
                // Description rows skip the filters entirely.
                rowsToInsert = rowsToProcess;
            }
            Console.WriteLine(">>>Inserting {0} records...", rowsToInsert.Count);
            try
            {
                foreach (var row in rowsToInsert)
                {
                    // Every row is prepared before RowUtils.PackRows combines them into the single
                    // packed payload that InsertPacked takes.
                    row.PrepareForInsert();
                }
                table.InsertPacked(RowUtils.PackRows(rowsToInsert));
                watch.Stop();
                TimeSpan ts = watch.Elapsed;
                // Only the minutes, seconds and milliseconds of the elapsed time are printed, so a
                // batch that takes more than an hour shows only its minutes within the hour.
                Console.Write(">>>Succeeded in {0:00}:{1:00}.{2:000}.\t\t", ts.Minutes, ts.Seconds, ts.Milliseconds);
                Console.WriteLine("Total progress: [{0}/{1}] - time {2}", alreadyProcessed, totalRecords, DateTime.Now.ToLongTimeString());
                LANDETROLog.LogInfo(rowsToInsert.Count + " records ported successfully");
            }
            catch (Exception e)
            {
                Console.WriteLine("Insert Failure. \\n Details: {0}", e);
                LANDETROLog.LogException(e);
            }
        }

        /// <summary>
        /// Inserts rows without filtering, which suits ImportFromFile because it filters each row
        /// before collecting it. The progress line shows only the running count, since no total is
        /// passed.
        /// </summary>
        private void FillTable(IDTable table, List<DRow> rowsToInsert, long alreadyProcessed)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();
            Console.WriteLine(">>>Inserting {0} records...", rowsToInsert.Count());
            try
            {
                foreach (var row in rowsToInsert)
                {
                    row.PrepareForInsert();
                }
                table.InsertPacked(RowUtils.PackRows(rowsToInsert));
                watch.Stop();
                TimeSpan ts = watch.Elapsed;
                Console.Write(">>>Succeeded in {0:00}:{1:00}.{2:000}.\t\t", ts.Minutes, ts.Seconds, ts.Milliseconds);
                Console.WriteLine("Total progress: [{0}]", alreadyProcessed);
                LANDETROLog.LogInfo(rowsToInsert.Count + " records ported successfully");
            }
            catch (Exception e)
            {
                Console.WriteLine("Insert Failure. \\n Details: {0}", e);
                LANDETROLog.LogException(e);
            }
        }

        /// <summary>
        /// Static overload used by the v1 imports. It filters with the static m_filterLines unless
        /// the rows are descriptions, and prints a one-line result. The evaluator is built even for
        /// descriptions, but only event rows are checked against it.
        /// </summary>
        private static void FillTable(IDTable table, List<DRow> rowsToProcess, bool isDescription)
        {
            List<DRow> rowsToInsert = new List<DRow>();
            DTableInfo info = table.Info;
            FilterEvaluator filterEval = new FilterEvaluator(table);
            // The filter lines must be assigned before this runs; the v1 entry point sets them at
            // its start.
            filterEval.Initialize(m_filterLines);
            if (isDescription == false)
            {
                foreach (var row in rowsToProcess)
                {
                    DataRow checkRow = row.ToDataRow();
                    bool packRow = filterEval.IsMatch(checkRow);
                    if (packRow)
                    {
                        rowsToInsert.Add(row);
                    }
                }
            }
            else
            {
                rowsToInsert = rowsToProcess;
            }

            Console.Write(">>>Inserting {0} records...", rowsToInsert.Count);
            try
            {
                foreach (var row in rowsToInsert)
                {
                    row.PrepareForInsert();
                }
                table.InsertPacked(RowUtils.PackRows(rowsToInsert));
                Console.WriteLine(" Success.\t\t");
                LANDETROLog.LogInfo(rowsToInsert.Count + " records ported successfully");
            }
            catch (Exception e)
            {
                Console.WriteLine("Insert Failure. \\n Details: {0}", e);
                LANDETROLog.LogException(e);
            }
        }

        // returns true if successful; the row is updated with the item
        private bool TryAddItemToDRow(DRow row, string fieldName, string value)
        {
            // Used by the v1 imports to write into a single row. The name goes through
            // FieldMappings.SanitizeFieldName before the m_nameMap lookup, so the map keys must
            // already be in sanitized form.
            fieldName = FieldMappings.SanitizeFieldName(fieldName);
            // first convert the field name into the new namespace mapping
            if (m_nameMap.ContainsKey(fieldName))
            {
                // the field name has changed
                fieldName = m_nameMap[fieldName];
            }

            // if the value is needed to change, we should change it
            if (m_typeMap.ContainsKey(fieldName))
            {
                try
                {
                    // The type map is keyed by the new name, so the lookup uses the name after any
                    // rename.
                    TypeCode code = m_typeMap[fieldName];
                    switch (code)
                    {
                        case TypeCode.DateTime:
                            // DateTime.Parse throws on bad text. The catch below logs the error
                            // and returns false, so callers that number extra fields do not
                            // advance their counter.
                            row.SetValue(fieldName, ByteConverter.ToByteArray(DateTime.Parse(value)));
                            break;
                        case TypeCode.Int32:
                            int intValue;
                            // An Int32 value that does not parse is dropped, and nothing is
                            // stored, yet the method still returns true.
                            if (int.TryParse(value, out intValue))
                            {
                                row.SetValue(fieldName, ByteConverter.ToByteArray(intValue));
                            }

                            break;
                        case TypeCode.Int64:
                            long longValue;
                            // A value starting with "0x" is read as hex: "0x1F" becomes "1F",
                            // which parses to 31. Replace removes every "0x" in the text, not only
                            // the prefix.
                            if (value.StartsWith("0x"))
                            {
                                value = value.Replace("0x", "");
                                // Hex digits are parsed with invariant number formatting, so the
                                // current culture does not matter.
                                if (long.TryParse(value, NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out longValue))
                                {
                                    row.SetValue(fieldName, ByteConverter.ToByteArray(longValue));
                                }
                            }
                            else if (long.TryParse(value, out longValue))
                            {
                                row.SetValue(fieldName, ByteConverter.ToByteArray(longValue));
                            }

                            break;

                        default:
                            LANDETROLog.LogInfo("Illegal type code detected.");
                            break;
                    }

                    // True means no exception occurred; it does not guarantee that a value was
                    // stored.
                    return true;
                }
                catch (Exception e)
                {
                    LANDETROLog.LogInfo("Failed to parse the given information to the proper column type.");
                    LANDETROLog.LogException(e);
                    return false;
                }
            }
            else
            {
                // else we don't
                row.SetValue(fieldName, ByteConverter.ToByteArray(value));
                // Names without a type rule are stored as text, whatever the text contains.
                return true;
            }
        }

        /// <summary>
        /// Overload used by the SQL and list-based parsers, which address a row by its index in the
        /// batch. It follows the same rules as the single-row overload and adds a String rule.
        /// value is passed by reference, so the hex branch also strips "0x" from the caller's
        /// variable, and later calls made with that variable see the stripped text.
        /// </summary>
        private bool TryAddItemToDRow(ref List<DRow> rows, int current, string fieldName, ref string value)
        {
            fieldName = FieldMappings.SanitizeFieldName(fieldName);
            // first convert the field name into the new namespace mapping
            if (m_nameMap.ContainsKey(fieldName))
            {
                // the field name has changed
                fieldName = m_nameMap[fieldName];
            }

            // if the value is needed to change, we should change it
            if (m_typeMap.ContainsKey(fieldName))
            {
                try
                {
                    int intValue;
                    long longValue;
                    bool isParsed;
                    // The lookup uses the renamed name, as in the single-row overload.
                    switch (m_typeMap[fieldName])
                    {
                        case TypeCode.DateTime:
                            rows[current].SetValue(fieldName, ByteConverter.ToByteArray(DateTime.Parse(value)));
                            break;
                        case TypeCode.Int32:
                            if (int.TryParse(value, out intValue))
                            {
                                rows[current].SetValue(fieldName, ByteConverter.ToByteArray(intValue));
                            }

                            break;
                        case TypeCode.Int64:
                            // For "0x1F", the value becomes "1F" and is stored as the long 31.
                            if (value.StartsWith("0x"))
                            {
                                value = value.Replace("0x", "");
                                isParsed = long.TryParse(value, NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out longValue);
                                if (isParsed)
                                {
                                    rows[current].SetValue(fieldName, ByteConverter.ToByteArray(longValue));
                                }
                            }
                            else
                            {
                                isParsed = long.TryParse(value, out longValue);
                                if (isParsed)
                                {
                                    rows[current].SetValue(fieldName, ByteConverter.ToByteArray(longValue));
                                }
                            }

                            break;
                        case TypeCode.String:
                            // For names typed String in the type map, if the events layout already
                            // has the name with a non-string type, the text goes into a separate
                            // "<name> str" column instead. For example, a name whose existing
                            // column holds Int32 values gets its text stored under "<name> str".
                            if (rows[current].TableInfo.HasCol(fieldName))
                            {
                                short colNo = rows[current].TableInfo.GetColNoByName(fieldName);
                                if (rows[current].TableInfo.Columns[colNo].Type != TypeCode.String)
                                {
                                    fieldName = fieldName + " str";
                                }
                            }

                            // The possibly suffixed name is used here, so the text never lands in
                            // a column of another type.
                            rows[current].SetValue(fieldName, ByteConverter.ToByteArray(value));
                            break;
                        default:
                            LANDETROLog.LogInfo("Illegal type code detected.");
                            break;
                    }

                    return true;
                }
                catch (Exception e)
                {
                    LANDETROLog.LogInfo("Failed to parse the given information to the proper column type.");
                    LANDETROLog.LogException(e);
                    return false;
                }
            }
            else
            {
                // else we don't
                rows[current].SetValue(fieldName, ByteConverter.ToByteArray(value));
                return true;
            }
        }

        /// <summary>
        /// Copies the mapped standard columns of the current reader row into rows[pos], converting
        /// each value to the type of its target column rather than its SQL type. Only columns known
        /// to m_nameMap are copied, and the second-stage map is applied after the first.
        /// GetColumnNumber adds a missing target as a String column. A failure is logged per column
        /// and the loop moves on to the next column.
        /// </summary>
        private void ProccessStandardColumns(ref List<DRow> rows, ref SqlDataReader reader, int pos, DataColumnCollection columns, IDTable table)
        {
            string colName = string.Empty;
            // the record is complete, we should process the std tags
            foreach (DataColumn column in columns)
            {
                try
                {
                    if (m_nameMap.ContainsKey(column.ColumnName))
                    {
                        // apply any mandated value changes
                        colName = m_nameMap[column.ColumnName];
                        // The second-stage name, when present, wins, so the target column is
                        // decided only after both maps are applied.
                        if (m_sqlLegacyNameMap.ContainsKey(colName))
                        {
                            colName = m_sqlLegacyNameMap[colName];
                        }
                        // Looking up the number may add the column, and the type of the resulting
                        // column then selects the conversion branch below.
                        int colnumber = this.GetColumnNumber(colName);
                        DColInfo info = this.GetColumnInfo(colnumber);
                        object tmp = reader[column.ColumnName];
                        // Trap data text is reformatted by ConvertTrapDataFormat. A DBNull value
                        // fails the string cast, and the catch logs it.
                        if (colName == "trap data")
                        {
                            // Trap data is stored in its converted form, which the typed branches
                            // below do not overwrite.
                            rows[pos].SetValue("trap data", ConvertTrapDataFormat((string)tmp));
                        }
                        else if (info.Type == TypeCode.Int32)
                        {
                            // Values that are not a boxed int, including DBNull, store the plain
                            // integer 0 instead.
                            if (tmp is int)
                            {
                                rows[pos].SetValue(colName, ByteConverter.ToByteArray((int)tmp));
                            }
                            else
                            { 
                                rows[pos].SetValue(colName, 0);
                            }
                        }
                        else if (info.Type == TypeCode.Byte)
                        {
                            if (tmp is string)
                            {
                                // "isadmin" is normalized first: "0" or empty text becomes 0, and
                                // any other text becomes 1, so "yes" and "2" both end up as 1.
                                if (colName == "isadmin")
                                {
                                    if (tmp.ToString() == "0" || tmp.ToString() == "")
                                    {
                                        tmp = 0;
                                    }
                                    else
                                    {
                                        tmp = 1;
                                    }
                                }

                                // Other byte columns treat empty text as 0. Text outside 0–255
                                // fails TryParse, and nothing is stored.
                                if (tmp.ToString() == "")
                                {
                                    tmp = "0";
                                }

                                byte byteValue;
                                if (byte.TryParse(tmp.ToString(), out byteValue))
                                {
                                    rows[pos].SetValue(colName, ByteConverter.ToByteArray(byteValue));
                                }
                            }
                            else
                            {
                                // A boxed byte is unboxed directly. A boxed value of any other
                                // type throws, and the catch logs it.
                                rows[pos].SetValue(colName, ByteConverter.ToByteArray((byte)tmp));
                            }
                        }
                        else if (info.Type == TypeCode.Int64)
                        {
                            long longValue;
                            // Both branches parse the text form, so strings, numeric types and
                            // DBNull (whose text is empty and fails to parse) are all handled
                            // without a cast.
                            if (tmp is string)
                            {
                                if (long.TryParse(tmp.ToString(), out longValue))
                                {
                                    rows[pos].SetValue(colName, ByteConverter.ToByteArray(longValue));
                                }
                            }
                            else
                            {
                                if (long.TryParse(tmp.ToString(), out longValue))
                                {
                                    rows[pos].SetValue(colName, ByteConverter.ToByteArray(longValue));
                                }
                            }
                        }
                        else if (info.Type == TypeCode.DateTime)
                        {
                            // DBNull converts to empty text, so null dates are skipped. Any other
                            // value must be a boxed DateTime, or the cast throws and is logged.
                            if (!string.IsNullOrEmpty(tmp.ToString()))
                            {
                                rows[pos].SetValue(colName, ByteConverter.ToByteArray((DateTime)tmp));
                            }
                        }
                        else if (info.Type == TypeCode.String)
                        {
                            // String targets store the ToString() text, so DBNull becomes an empty
                            // string.
                            rows[pos].SetValue(colName, ByteConverter.ToByteArray(tmp.ToString()));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // colName holds the last name taken from the maps, so the log names the target
                    // column being written when the failure happened.
                    LANDETROLog.LogError("Cannot process column: {0} {1}", colName, ex.Message);
                }
            }
        }

        /// <summary>
        /// W3C variant used by ImportW3C. It copies columns mapped by m_nameMap under the mapped
        /// name, without the second-stage map. When the w3celf_id value is a key of m_w3celfs, it
        /// also queues "version", "software" and "file name" entries, which
        /// ProcessStandardColumnsFromList stores like listed columns. One failing column stops the
        /// remaining columns of this row, because the try wraps the whole loop.
        /// </summary>
        private void ProccessW3CStandardColumns(ref List<DRow> rows, ref SqlDataReader reader, int pos, DataColumnCollection columns, IDTable table)
        {
            List<string> version_software_filename = new List<string>();
            string value = string.Empty;
            string colName = string.Empty;
            bool addTags = false;

            try
            {
                // the record is complete, we should process the std tags
                foreach (DataColumn column in columns)
                {
                    colName = column.ColumnName;
                    if (m_nameMap.ContainsKey(column.ColumnName))
                    {
                        int colnumber = this.GetColumnNumber(m_nameMap[column.ColumnName]);
                        DColInfo info = this.GetColumnInfo(colnumber);
                        object tmp = reader[column.ColumnName];
                        // The comparison ignores case, and the lookup uses the raw id text, so the
                        // ids stored in m_w3celfs must match that text exactly.
                        if (column.ColumnName.ToLowerInvariant().Equals("w3celf_id") && m_w3celfs.ContainsKey(tmp.ToString()))
                        {
                            // The queued entries use the same "name~;~value" form as the
                            // list-based import path, so one routine can store them.
                            version_software_filename.Add("version" + "~;~" + m_w3celfs[tmp.ToString()].Version);
                            version_software_filename.Add("software" + "~;~" + m_w3celfs[tmp.ToString()].Software);
                            version_software_filename.Add("file name" + "~;~" + m_w3celfs[tmp.ToString()].FileName);
                            addTags = true;
                        }

                        if (info.Type == TypeCode.Int32)
                        {
                            // Int32 targets are unboxed directly, so DBNull or another type throws
                            // and ends the row's remaining columns.
                            rows[pos].SetValue(m_nameMap[column.ColumnName], ByteConverter.ToByteArray((int)tmp));
                        }
                        else if (info.Type == TypeCode.Int64)
                        {
                            // Int64 targets accept text that parses or a boxed long; text that
                            // does not parse stores nothing.
                            if (tmp is string)
                            {
                                long longValue;
                                if (long.TryParse(tmp.ToString(), out longValue))
                                {
                                    rows[pos].SetValue(m_nameMap[column.ColumnName], ByteConverter.ToByteArray(longValue));
                                }
                            }
                            else
                            {
                                rows[pos].SetValue(m_nameMap[column.ColumnName], ByteConverter.ToByteArray((long)tmp));
                            }
                        }
                        else if (info.Type == TypeCode.DateTime)
                        {
                            // Null dates convert to empty text and are skipped.
                            if (!string.IsNullOrEmpty(tmp.ToString()))
                            {
                                DateTime formatDateTime = (DateTime)tmp;
                                // The date is passed as a DateTime object, not as a byte array as
                                // in the other branches.
                                rows[pos].SetValue(m_nameMap[column.ColumnName], formatDateTime);
                            }
                        }
                        else if (info.Type == TypeCode.String)
                        {
                            rows[pos].SetValue(m_nameMap[column.ColumnName], ByteConverter.ToByteArray(tmp.ToString()));
                        }
                    }
                }

                // The queued tags are stored only after every reader column has been processed, so
                // they overwrite any same-named values set above.
                if (addTags)
                {
                    // The queued names still go through m_nameMap in
                    // ProcessStandardColumnsFromList, so "version", "software" and "file name" are
                    // stored only if that map has entries for them.
                    this.ProcessStandardColumnsFromList(ref rows, ref version_software_filename, table, pos, true);
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Cannot process column: {0} {1}", colName, ex.Message);
            }
        }

        private void ProcessSysTags(ref SqlDataReader reader, int record, ref List<DRow> rowsToInsert)
        {
            // A DBNull SYS_TAGS value fails the string cast, and the exception reaches the calling
            // import's catch, ending that table's import.
            string sysTags = (string)reader["SYS_TAGS"];
            string value = string.Empty;
            int sysTagNumber = 0;

            // the first pos is where the record is located, leave this as zero for the test
            int pos = (record - 1) % m_maxrecords;
            int start = 0;
            int sys = 0;
            while (start < sysTags.Length)
            {
                // Skips the five characters in front of each value.
                start += 5;
                // A value ends at the first '~' after its start, so a value that itself contains
                // '~' is cut short and the offsets that follow shift.
                value = sysTags.Substring(start, sysTags.IndexOf('~', start) - start);
                // m_sysTagMap needs at least as many names as there are values in the string; a
                // higher position throws.
                this.TryAddItemToDRow(ref rowsToInsert, pos, (string)m_sysTagMap[sys], ref value);
                sysTagNumber++;
                sys++;
                // Moves past the value and the five characters after it, landing on the next
                // value's prefix.
                start = start + value.Length + 5;
            }
        }

        private void ProcessExtTags(ref SqlDataReader reader, int record, ref List<DRow> rowsToInsert, string tableName)
        {
            string value = string.Empty;
            string field = (string)reader["EXT_TAGS"];
            int extraFields = 0;

            // the first pos is where the record is located, leave this as zero for the test
            int pos = (record - 1) % m_maxrecords;
            // The loop ends only when the text is fully consumed. Text that breaks the pattern
            // makes Substring or Remove throw into the calling import's catch.
            while (field.Length > 0)
            {
                // Drops the two characters in front of each key.
                field = field.Remove(0, 2);
                string key = field.Substring(0, field.IndexOf('@'));
                field = field.Remove(0, field.IndexOf('@') + 1);
                // The value is everything before the first "~key~%" terminator.
                value = field.Substring(0, field.IndexOf("~" + key + "~%"));
                // Removes the value, then "~", the key, "~" and one more character.
                field = field.Remove(0, field.IndexOf("~" + key + "~%") + 1 + key.Length + 1 + 1);

                if (m_hashMap.ContainsKey(key))
                {
                    this.TryAddItemToDRow(ref rowsToInsert, pos, m_hashMap[key], ref value);
                }

                // The SQL-specific map applies only when the caller passes the source table name
                // "sql_server_audit".
                if (tableName == "sql_server_audit")
                {
                    if (m_sqlExtTagsMap.ContainsKey(key) == true)
                    {
                        this.TryAddItemToDRow(ref rowsToInsert, pos, m_sqlExtTagsMap[key], ref value);
                    }
                }

                // Numbers below 10 get a leading zero: a counter of 3 gives "field 03", and 12
                // gives "field 12".
                string fieldNumber = extraFields < 10 ? "field 0" : "field ";
                // Only successful stores advance the counter, so the numbering has no gaps.
                if (this.TryAddItemToDRow(ref rowsToInsert, pos, fieldNumber + extraFields, ref value))
                {
                    // only count extra tags that are true
                    extraFields++;
                }
            }
        }

        private void ProcessW3cExtTags(ref SqlDataReader reader, int record, ref List<DRow> rowsToInsert)
        {
            string value = string.Empty;
            // A DBNull EXTRA_FIELDS value fails the cast and ends the W3C import through its
            // catch.
            string field = (string)reader["EXTRA_FIELDS"];

            // the first pos is where the record is located, leave this as zero for the test
            int pos = (record - 1) % m_maxrecords;
            while (field.Length > 0)
            {
                // Each entry begins with a single character before its key, unlike the two in ext
                // tags.
                field = field.Remove(0, 1);
                string key = field.Substring(0, field.IndexOf('@'));
                field = field.Remove(0, field.IndexOf('@') + 1);
                value = field.Substring(0, field.IndexOf("~" + key + "~"));
                // Removes the value, then "~", the key and "~", with no extra trailing character.
                field = field.Remove(0, field.IndexOf("~" + key + "~") + 1 + key.Length + 1);

                // Keys missing from m_w3CMap are dropped.
                if (m_w3CMap.ContainsKey(key))
                {
                    switch (m_w3CMap[key])
                    {
                        case "session id":
                            // long.Parse throws on bad text. Nothing here catches it, so the
                            // exception ends ImportW3C through its catch.
                            rowsToInsert[(record - 1) % m_maxrecords].SetValue(m_w3CMap[key], ByteConverter.ToByteArray(long.Parse(value)));
                            continue;
                        case "event id":
                            rowsToInsert[(record - 1) % m_maxrecords].SetValue(m_w3CMap[key], ByteConverter.ToByteArray(int.Parse(value)));
                            continue;
                        // Parsed with DateTime.Parse in the current culture; the result is stored
                        // as it was parsed.
                        case "gmt time":
                            DateTime formatDateTime = DateTime.Parse(value);
                            // The time-of-day is placed on the fixed day given to the constructor,
                            // so the "time" column keeps only hour, minute and second;
                            // milliseconds are dropped.
                            var formatTime = new DateTime(1980, 1, 1, formatDateTime.Hour, formatDateTime.Minute, formatDateTime.Second);
                            rowsToInsert[(record - 1) % m_maxrecords].SetValue("date", ByteConverter.ToByteArray(formatDateTime.Date));
                            rowsToInsert[(record - 1) % m_maxrecords].SetValue("time", ByteConverter.ToByteArray(formatTime));
                            continue;
                        default:
                            break;
                    }

                    // All other mapped keys go through the type rules of TryAddItemToDRow.
                    this.TryAddItemToDRow(ref rowsToInsert, pos, m_w3CMap[key], ref value);
                }
            }
        }

        /*
         * Applications Validated ok
         */
        private void ImportApplicationEvents(IDTable table, SqlConnection conn)
        {
            // Imports "application_events" as event rows with log format "windows" and log name
            // "application". With anonymized data, each reader row is flattened into
            // "name~;~value" entries over all columns, decrypted by DecryptList and parsed by the
            // list-based processors; otherwise the reader is parsed directly. Rows are flushed
            // through FillTable every m_maxrecords records and once more for the remainder.
            Console.WriteLine("Started importing application events.");
            LANDETROLog.LogInfo("Started importing application events.");
            try
            {
                // GetRowCount opens and closes the connection itself, and a count of 0 skips the
                // table, including when the count query failed.
                int count = GetRowCount(conn, "application_events");
                List<string> lst;
                if (count != 0)
                {
                    List<DRow> rowsToInsert = new List<DRow>();
                    // Both schemas are read while the connection is still closed, since
                    // SqlDataAdapter.Fill opens and closes it on its own and conn.Open comes next.
                    DataColumnCollection columns = this.GetColumns(m_connection, "application_events");
                    // The full schema, ignored columns included, is what the anonymized branch
                    // flattens. ProcessStandardColumnsFromList drops ignored names itself.
                    DataColumnCollection columnsAll = this.GetAllColumns(conn, "application_events");
                    int record = 0;
                    conn.Open();
                    string query = "select * from application_events";
                    SqlCommand command = new SqlCommand(query, conn) { CommandTimeout = 0 };
                    // The reader stays open over the whole table, so nothing else may use this
                    // connection until it is closed.
                    SqlDataReader reader = command.ExecuteReader();
                    List<List<string>> data = new List<List<string>>();
                    if (m_Anonymized)
                    {
                        while (reader.Read())
                        {
                            lst = new List<string>();
                            foreach (DataColumn dc in columnsAll)
                            {
                                // The column names are lower-cased to match the keys that
                                // DecryptList and the list processors test, such as "ext_tags" and
                                // "anon_fields". DBNull values become empty text.
                                lst.Add(dc.ColumnName.ToLowerInvariant() + "~;~" + reader[dc.ColumnName].ToString());
                            }
                            // "events" selects the event field list in DecryptList.
                            lst = this.DecryptList(lst, "events");
                            record++;
                            // pos equals the row's index in rowsToInsert because the list is
                            // cleared after every flush. Record 1000 gets pos 999 and triggers a
                            // flush; record 1001 gets pos 0 in the emptied list.
                            var pos = (record - 1) % this.m_maxrecords;
                            // Pooled rows are added before any values are set, so
                            // rowsToInsert[pos] exists when the processors index it.
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                      // log format - windows
                            rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("application"));                    // log name - application
                            // The standard columns come first, then ext tags, then sys tags, so
                            // later stores overwrite earlier ones that share a field name.
                            this.ProcessStandardColumnsFromList(ref rowsToInsert, ref lst, table, pos, false);
                            this.ProcessExtTagsFromList(ref lst, record, ref rowsToInsert, "");
                            this.ProcessSysTagsFromList(ref lst, record, ref rowsToInsert);
                            // Flushes exactly at multiples of m_maxrecords. The counters passed in
                            // are used only for the progress display.
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        // With 2500 records, batches are flushed at 1000 and 2000, and the last
                        // 500 are flushed here.
                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                    else
                    {
                        while (reader.Read())
                        {
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                      // log format - windows
                            rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("application"));                    // log name - application
                            // The plain branch reads the reader directly, using the schema without
                            // ignored columns.
                            this.ProccessStandardColumns(ref rowsToInsert, ref reader, pos, columns, table);
                            // The source table name is passed so that ProcessExtTags applies the
                            // SQL-specific map only to "sql_server_audit".
                            this.ProcessExtTags(ref reader, record, ref rowsToInsert, "application_events");
                            this.ProcessSysTags(ref reader, record, ref rowsToInsert);
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                }

                LANDETROLog.LogInfo("Finished importing application events.");
                Console.WriteLine("Finished importing application events. \n");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to import application events");
                LANDETROLog.LogError("Failed to import application events: {0}", e.Message);
                // The connection is closed on failure so the next table's GetRowCount can open it
                // again.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /* 
         * Custom Logs Validated Ok
         */
        private void ImportCustomLogs(IDTable table, SqlConnection conn)
        {
            // Same flow as ImportApplicationEvents for "custom_logs". Only the "windows" log
            // format is written here; no log name is set explicitly.
            Console.WriteLine("Started importing custom logs.");
            LANDETROLog.LogInfo("Started importing custom logs.");
            try
            {
                int count = GetRowCount(conn, "custom_logs");
                List<string> lst;
                if (count != 0)
                {
                    // This import reads its schema through the conn parameter, and
                    // ImportApplicationEvents reads its schema through m_connection; ImportFromSql
                    // passes m_connection as conn, so both are the same connection.
                    DataColumnCollection columns = this.GetColumns(conn, "custom_logs");
                    DataColumnCollection columnsAll = this.GetAllColumns(conn, "custom_logs");
                    List<DRow> rowsToInsert = new List<DRow>();
                    int record = 0;
                    conn.Open();
                    string query = "select * from custom_logs";
                    SqlCommand command = new SqlCommand(query, conn) { CommandTimeout = 0 };
                    SqlDataReader reader = command.ExecuteReader();
                    List<List<string>> data = new List<List<string>>();
                    if (m_Anonymized)
                    {
                        while (reader.Read())
                        {
                            lst = new List<string>();
                            foreach (DataColumn dc in columnsAll)
                            {
                                lst.Add(dc.ColumnName.ToLowerInvariant() + "~;~" + reader[dc.ColumnName].ToString());
                            }
                            lst = this.DecryptList(lst, "events");
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                      // log format - windows
                            this.ProcessStandardColumnsFromList(ref rowsToInsert, ref lst, table, pos, false);
                            this.ProcessExtTagsFromList(ref lst, record, ref rowsToInsert, "");
                            this.ProcessSysTagsFromList(ref lst, record, ref rowsToInsert);
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                    else
                    {
                        while (reader.Read())
                        {
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                      // log format - windows
                            this.ProccessStandardColumns(ref rowsToInsert, ref reader, pos, columns, table);
                            // The source table name "custom_logs" means only the hash map and the
                            // numbered fields receive ext tag values.
                            this.ProcessExtTags(ref reader, record, ref rowsToInsert, "custom_logs");
                            this.ProcessSysTags(ref reader, record, ref rowsToInsert);
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                }

                LANDETROLog.LogInfo("Finished importinf custom logs.");
                Console.WriteLine("Finished importing custom logs. \n");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to import custom events");
                LANDETROLog.LogError("Failed to import custom logs: {0}", e.Message);
                // The connection is closed here only if it is still open, because a failure may
                // come before Open or after Close.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /*
         * Directory Events Validated Ok
         */
        private void ImportDirectoryEvents(IDTable table, SqlConnection conn)
        {
            // Same flow as ImportApplicationEvents for "directory_events", with log name
            // "directory".
            Console.WriteLine("Started importing directory events.");
            LANDETROLog.LogInfo("Started importing directory events.");
            try
            {

                int count = GetRowCount(conn, "directory_events");
                List<string> lst;
                if (count != 0)
                {
                    DataColumnCollection columns = this.GetColumns(conn, "directory_events");
                    DataColumnCollection columnsAll = this.GetAllColumns(conn, "directory_events");
                    List<DRow> rowsToInsert = new List<DRow>();
                    int record = 0;
                    conn.Open();
                    string query = "SELECT * FROM directory_events";
                    SqlCommand command = new SqlCommand(query, conn) { CommandTimeout = 0 };
                    SqlDataReader reader = command.ExecuteReader();
                    List<List<string>> data = new List<List<string>>();
                    if (m_Anonymized)
                    {
                        while (reader.Read())
                        {
                            lst = new List<string>();
                            foreach (DataColumn dc in columnsAll)
                            {
                                lst.Add(dc.ColumnName.ToLowerInvariant() + "~;~" + reader[dc.ColumnName].ToString());
                            }
                            // Directory rows use the event field list for decryption, like the
                            // other Windows logs.
                            lst = this.DecryptList(lst, "events");
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                      // log format - windows
                            rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("directory"));                      // log name - directory
                            this.ProcessStandardColumnsFromList(ref rowsToInsert, ref lst, table, pos, false);
                            this.ProcessExtTagsFromList(ref lst, record, ref rowsToInsert, "");
                            this.ProcessSysTagsFromList(ref lst, record, ref rowsToInsert);
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                    else
                    {
                        while (reader.Read())
                        {
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                      // log format - windows
                            rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("directory"));                      // log name - directory
                            this.ProccessStandardColumns(ref rowsToInsert, ref reader, pos, columns, table);
                            // The numbered "field NN" names restart at "field 00" for every row,
                            // since ProcessExtTags starts its counter at zero.
                            this.ProcessExtTags(ref reader, record, ref rowsToInsert, "directory_events");
                            this.ProcessSysTags(ref reader, record, ref rowsToInsert);
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                }

                LANDETROLog.LogInfo("Finished importing directory events.");
                Console.WriteLine("Finished importing directory events. \n");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to import directory events");
                LANDETROLog.LogError("Failed to import directory events: {0}", e.Message);
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /*
         * DNS Events Validated ok
         */
        private void ImportDnsEvents(IDTable table, SqlConnection conn)
        {
            // Same flow for "dns_events", with log name "dns". The plain branch reads standard
            // columns and ext tags only.
            Console.WriteLine("Started importing DNS events.");
            LANDETROLog.LogInfo("Started importing DNS events.");
            try
            {

                int count = GetRowCount(conn, "dns_events");
                List<string> lst;
                if (count != 0)
                {
                    DataColumnCollection columns = this.GetColumns(conn, "dns_events");
                    DataColumnCollection columnsAll = this.GetAllColumns(conn, "dns_events");
                    List<DRow> rowsToInsert = new List<DRow>();
                    int record = 0;
                    conn.Open();
                    string query = "SELECT * FROM dns_events";
                    SqlCommand command = new SqlCommand(query, conn) { CommandTimeout = 0 };
                    SqlDataReader reader = command.ExecuteReader();
                    List<List<string>> data = new List<List<string>>();
                    if (m_Anonymized)
                    {
                        while (reader.Read())
                        {
                            lst = new List<string>();
                            foreach (DataColumn dc in columnsAll)
                            {
                                lst.Add(dc.ColumnName.ToLowerInvariant() + "~;~" + reader[dc.ColumnName].ToString());
                            }
                            lst = this.DecryptList(lst, "events");
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                      // log format - windows
                            rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("dns"));                            // log name - dns
                            this.ProcessStandardColumnsFromList(ref rowsToInsert, ref lst, table, pos, false);
                            this.ProcessExtTagsFromList(ref lst, record, ref rowsToInsert, "");
                            // In the anonymized branch, sys tags are parsed from the decrypted
                            // list as well.
                            this.ProcessSysTagsFromList(ref lst, record, ref rowsToInsert);
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                    else
                    {
                        while (reader.Read())
                        {
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                      // log format - windows
                            rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("dns"));                            // log name - dns
                            this.ProccessStandardColumns(ref rowsToInsert, ref reader, pos, columns, table);
                            this.ProcessExtTags(ref reader, record, ref rowsToInsert, "dns_events");
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                }

                LANDETROLog.LogInfo("Finished importing DNS events.");
                Console.WriteLine("Finished importing DNS events. \n");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to import DNS events");
                LANDETROLog.LogError("Failed to import DNS events: {0}", e.Message);
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Imports the SQL "events" table as security events, with log format "windows" and log
        /// name "security". The source table has the same name as the target "events" table, so
        /// progress and error texts refer to it as security events.
        /// </summary>
        private void ImportEvents(IDTable table, SqlConnection conn)
        {
            Console.WriteLine("Started importing security events.");
            LANDETROLog.LogInfo("Started importing security events.");
            try
            {
                int count = GetRowCount(conn, "events");
                List<string> lst;
                if (count != 0)
                {
                    DataColumnCollection columns = this.GetColumns(conn, "events");
                    DataColumnCollection columnsAll = this.GetAllColumns(conn, "events");
                    List<DRow> rowsToInsert = new List<DRow>();
                    int record = 0;
                    conn.Open();
                    string query = "SELECT * FROM events";
                    SqlCommand command = new SqlCommand(query, conn) { CommandTimeout = 0 };
                    SqlDataReader reader = command.ExecuteReader();
                    List<List<string>> data = new List<List<string>>();
                    if (m_Anonymized)
                    {
                        while (reader.Read())
                        {
                            lst = new List<string>();
                            foreach (DataColumn dc in columnsAll)
                            {
                                lst.Add(dc.ColumnName.ToLowerInvariant() + "~;~" + reader[dc.ColumnName].ToString());
                            }
                            // Security rows use the event field list for decryption, like the
                            // other Windows logs.
                            lst = this.DecryptList(lst, "events");
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                      // log format - windows
                            rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("security"));                       // log name - security
                            this.ProcessStandardColumnsFromList(ref rowsToInsert, ref lst, table, pos, false); 
                            this.ProcessExtTagsFromList(ref lst, record, ref rowsToInsert, "");
                            this.ProcessSysTagsFromList(ref lst, record, ref rowsToInsert);
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                    else
                    {
                        while (reader.Read())
                        {
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                      // log format - windows
                            rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("security"));                       // log name - security
                            this.ProccessStandardColumns(ref rowsToInsert, ref reader, pos, columns, table);
                            // Unlike the v1 import, which skips numbered fields for "security"
                            // rows, this path numbers every ext tag.
                            this.ProcessExtTags(ref reader, record, ref rowsToInsert, "events");
                            this.ProcessSysTags(ref reader, record, ref rowsToInsert);
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                }

                LANDETROLog.LogInfo("Finished importing security events.");
                Console.WriteLine("Finished importing security events. \n");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to import security events");
                LANDETROLog.LogError("Failed to import security events: {0}", e.Message);
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /* 
         * File Replication Events Validated Ok
         */
        private void ImportFileReplicationEvents(IDTable table, SqlConnection conn)
        {
            // Same flow for "file_replication_events", with log name "file replication".
            Console.WriteLine("Started importing file replication events.");
            LANDETROLog.LogInfo("Started importing file replication events events.");
            try
            {

                int count = GetRowCount(conn, "file_replication_events");
                List<string> lst;
                if (count != 0)
                {
                    DataColumnCollection columns = this.GetColumns(conn, "file_replication_events");
                    DataColumnCollection columnsAll = this.GetAllColumns(conn, "file_replication_events");
                    List<DRow> rowsToInsert = new List<DRow>();
                    int record = 0;
                    conn.Open();
                    string query = "SELECT * FROM file_replication_events";
                    SqlCommand command = new SqlCommand(query, conn) { CommandTimeout = 0 };
                    SqlDataReader reader = command.ExecuteReader();
                    List<List<string>> data = new List<List<string>>();
                    if (m_Anonymized)
                    {
                        while (reader.Read())
                        {
                            lst = new List<string>();
                            foreach (DataColumn dc in columnsAll)
                            {
                                lst.Add(dc.ColumnName.ToLowerInvariant() + "~;~" + reader[dc.ColumnName].ToString());
                            }
                            // Decryption uses the event field list, so the column names here must
                            // appear in that list to be decrypted.
                            lst = this.DecryptList(lst, "events");
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                      // log format - windows
                            rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("file replication"));               // log name - file replication
                            this.ProcessStandardColumnsFromList(ref rowsToInsert, ref lst, table, pos, false);
                            this.ProcessExtTagsFromList(ref lst, record, ref rowsToInsert, "");
                            this.ProcessSysTagsFromList(ref lst, record, ref rowsToInsert);
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                    else
                    {
                        while (reader.Read())
                        {
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                      // log format - windows
                            rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("file replication"));               // log name - file replication
                            this.ProccessStandardColumns(ref rowsToInsert, ref reader, pos, columns, table);
                            this.ProcessExtTags(ref reader, record, ref rowsToInsert, "file_replication_events");
                            this.ProcessSysTags(ref reader, record, ref rowsToInsert);
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                }

                LANDETROLog.LogInfo("Finished importing file replication events.");
                Console.WriteLine("Finished importing file replication events. \n");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to import file replication events");
                LANDETROLog.LogError("Failed to import file replication events: {0}", e.Message);
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /*
         * Oracle Audits Validated Ok
         */
        private void ImportOracleAudit(IDTable table, SqlConnection conn)
        {
            // Imports "oracle_audit" rows with log format "oracle" and no log name. "date" and
            // "time" come from TIMESTAMP, "action" is stored as text, and no ext or sys tags are
            // parsed.
            Console.WriteLine("Started importing oracle audits.");
            LANDETROLog.LogInfo("Started importing oracle audits.");
            try
            {

                int count = GetRowCount(conn, "oracle_audit");
                List<string> lst;
                if (count != 0)
                {
                    DataColumnCollection columns = this.GetColumns(conn, "oracle_audit");
                    // DATE and TIME are dropped from the plain branch's columns because TIMESTAMP
                    // provides those values instead.
                    columns.Remove("DATE");
                    columns.Remove("TIME");
                    DataColumnCollection columnsAll = this.GetAllColumns(conn, "oracle_audit");
                    List<DRow> rowsToInsert = new List<DRow>();
                    int record = 0;
                    // Reused for every entry split in the anonymized branch.
                    string[] splitHeader = new string[2];
                    string splitSplitter = "~;~";
                    conn.Open();
                    string query = "SELECT * FROM oracle_audit";
                    SqlCommand command = new SqlCommand(query, conn);
                    command.CommandTimeout = 0;
                    SqlDataReader reader = command.ExecuteReader();
                    List<List<string>> data = new List<List<string>>();
                    if (m_Anonymized)
                    {
                        while (reader.Read())
                        {
                            lst = new List<string>();
                            foreach (DataColumn dc in columnsAll)
                            {
                                lst.Add(dc.ColumnName.ToLowerInvariant() + "~;~" + reader[dc.ColumnName].ToString());
                            }
                            // "oracle" selects the oracle field list in DecryptList.
                            lst = this.DecryptList(lst, "oracle");
                            record++;
                            int pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("oracle"));                             // log format - oracle
                            // processing start date and time
                            splitHeader = new string[2];
                            string value = string.Empty;
                            // Finds the lower-case "timestamp" entry; SanitizeString strips one
                            // pair of surrounding quotes from its value.
                            foreach (var element in lst)
                            {
                                splitHeader = Regex.Split(element, splitSplitter);
                                if (splitHeader[0].ToLowerInvariant().Equals("timestamp"))
                                {
                                    value = SanitizeString(splitHeader[1]);
                                    break;
                                }
                            }

                            DateTime dateTime;
                            // A timestamp that does not parse leaves "date" and "time" unset for
                            // this row.
                            if (DateTime.TryParse(value, out dateTime))
                            {
                                rowsToInsert[pos].SetValue("date", ByteConverter.ToByteArray(dateTime));
                                // A timestamp at 14:05:09 gives a "time" of 14:05:09 on the fixed
                                // day passed to the constructor; the seconds fraction is dropped.
                                var time = new DateTime(1980, 1, 1, dateTime.Hour, dateTime.Minute, dateTime.Second);
                                rowsToInsert[pos].SetValue("time", ByteConverter.ToByteArray(time));
                            }

                            foreach (var element in lst)
                            {
                                splitHeader = Regex.Split(element, splitSplitter);
                                if (splitHeader[0].ToLowerInvariant().Equals("action"))
                                {
                                    value = SanitizeString(splitHeader[1]);
                                    break;
                                }
                            }

                            // The action is stored as text in both branches, whatever its SQL
                            // type.
                            rowsToInsert[pos].SetValue("action", ByteConverter.ToByteArray(value.ToString()));                 // action           
                            // Standard columns are processed after date, time and action, so any
                            // mapped column that targets the same names overwrites them.
                            this.ProcessStandardColumnsFromList(ref rowsToInsert, ref lst, table, pos, false);
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                    else
                    {
                        while (reader.Read())
                        {
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("oracle"));                            // log format - oracle
                            // timestamp is the only parameter within Oracle events which is unique
                            var date = ((DateTime)reader["TIMESTAMP"]).Date;
                            // Only the date part is kept, with its time set to midnight.
                            rowsToInsert[pos].SetValue("date", ByteConverter.ToByteArray(date));                                      // date
                            var timestamp = (DateTime)reader["TIMESTAMP"];                                                            // time - set relative to the UTC
                            // Same conversion as in the anonymized branch: hour, minute and second
                            // placed on the fixed day.
                            DateTime time = new DateTime(1980, 1, 1, timestamp.Hour, timestamp.Minute, timestamp.Second);
                            rowsToInsert[pos].SetValue("time", ByteConverter.ToByteArray(time));                                      // time
                            // reader["ACTION"].ToString() turns DBNull into empty text instead of
                            // throwing.
                            rowsToInsert[pos].SetValue("action", ByteConverter.ToByteArray(reader["ACTION"].ToString()));             // action           
                            // The columns passed here no longer contain DATE or TIME.
                            this.ProccessStandardColumns(ref rowsToInsert, ref reader, pos, columns, table);
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                }

                LANDETROLog.LogInfo("Finished importing oracle audits.");
                Console.WriteLine("Finished importing oracle audits. \n");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to import oracle events");
                LANDETROLog.LogError("Failed to import oracle events: {0}", e.Message);
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Imports "snmp_traps" rows with log format "snmp". There is no anonymized branch, so
        /// every row is read straight from the reader.
        /// </summary>
        private void ImportSnmpTraps(IDTable table, SqlConnection conn)
        {
            Console.WriteLine("Started importing SNMP traps.");
            LANDETROLog.LogInfo("Started importing SNMP traps.");
            try
            {
                int count = GetRowCount(conn, "snmp_traps");
                if (count != 0)
                {
                    DataColumnCollection columns = this.GetColumns(conn, "snmp_traps");
                    List<DRow> rowsToInsert = new List<DRow>();
                    int record = 0;
                    conn.Open();
                    string query = "SELECT * FROM snmp_traps";
                    SqlCommand command = new SqlCommand(query, conn) { CommandTimeout = 0 };
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        record++;
                        var pos = (record - 1) % this.m_maxrecords;
                        rowsToInsert.Add(this.CreateEventRow());
                        rowsToInsert[(record - 1) % this.m_maxrecords].SetValue("log format", ByteConverter.ToByteArray("snmp"));              // log format - snmp
                        // ProccessStandardColumns converts the "trap data" column with
                        // ConvertTrapDataFormat on its way in.
                        this.ProccessStandardColumns(ref rowsToInsert, ref reader, pos, columns, table);
                        if (record % this.m_maxrecords == 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                            rowsToInsert.Clear();
                        }
                    }

                    if (rowsToInsert.Count > 0)
                    {
                        this.FillTable(table, rowsToInsert, record, count, false);
                    }

                    conn.Close();
                }

                LANDETROLog.LogInfo("Finished importing SNMP traps.");
                Console.WriteLine("Finished importing SNMP traps. \n");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to import SNMP events");
                LANDETROLog.LogError("Failed to import SNMP events: {0}", e.Message);
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /*
         * SQL Audits Validated Ok
         */
        private void ImportSqlAudit(IDTable table, SqlConnection conn)
        {
            // Imports "sql_server_audit" rows with log format "sql". Ext tags are parsed with the
            // table name "sql_server_audit", so m_sqlExtTagsMap applies, and no sys tags are read.
            Console.WriteLine("Started importing sql audits.");
            LANDETROLog.LogInfo("Started importing sql audits.");
            try
            {

                int count = GetRowCount(conn, "sql_server_audit");
                List<string> lst;
                if (count != 0)
                {
                    DataColumnCollection columns = this.GetColumns(conn, "sql_server_audit");
                    DataColumnCollection columnsAll = this.GetAllColumns(conn, "sql_server_audit");
                    List<DRow> rowsToInsert = new List<DRow>();
                    int record = 0;
                    conn.Open();
                    string query = "SELECT * FROM sql_server_audit";
                    SqlCommand command = new SqlCommand(query, conn) { CommandTimeout = 0 };
                    SqlDataReader reader = command.ExecuteReader();
                    List<List<string>> data = new List<List<string>>();
                    if (m_Anonymized)
                    {
                        while (reader.Read())
                        {
                            lst = new List<string>();
                            foreach (DataColumn dc in columnsAll)
                            {
                                lst.Add(dc.ColumnName.ToLowerInvariant() + "~;~" + reader[dc.ColumnName].ToString());
                            }
                            // "sql" selects the SQL field list in DecryptList.
                            lst = this.DecryptList(lst, "sql");
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("sql"));                          // log format - sql
                            this.ProcessStandardColumnsFromList(ref rowsToInsert, ref lst, table, pos, false);
                            // The same table name is passed in the list-based branch so the
                            // SQL-specific ext tag map still applies.
                            this.ProcessExtTagsFromList(ref lst, record, ref rowsToInsert, "sql_server_audit");
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                    else
                    {
                        while (reader.Read())
                        {
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("sql"));                              // log format - sql
                            this.ProccessStandardColumns(ref rowsToInsert, ref reader, pos, columns, table);
                            this.ProcessExtTags(ref reader, record, ref rowsToInsert, "sql_server_audit");
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                }

                LANDETROLog.LogInfo("Finished importing sql audits.");
                Console.WriteLine("Finished importing sql audits. \n");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to import SQL events");
                LANDETROLog.LogError("Failed to import SQL events: {0}", e.Message);
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /*
         * Syslogs Validated Ok
         */
        private void ImportSyslog(IDTable table, SqlConnection conn)
        {
            // Imports "syslog_messages" rows with log format "syslog". As with SNMP traps, there
            // is no anonymized branch and no tag parsing.
            Console.WriteLine("Started importing syslogs.");
            LANDETROLog.LogInfo("Started importing syslogs.");
            try
            {
                int count = GetRowCount(conn, "syslog_messages");
                if (count != 0)
                {
                    DataColumnCollection columns = this.GetColumns(conn, "syslog_messages");
                    List<DRow> rowsToInsert = new List<DRow>();
                    int record = 0;
                    conn.Open();
                    string query = "SELECT * FROM syslog_messages";
                    SqlCommand command = new SqlCommand(query, conn) { CommandTimeout = 0 };
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        record++;
                        var pos = (record - 1) % this.m_maxrecords;
                        rowsToInsert.Add(this.CreateEventRow());
                        rowsToInsert[(record - 1) % this.m_maxrecords].SetValue("log format", ByteConverter.ToByteArray("syslog"));            // log format - syslog
                        this.ProccessStandardColumns(ref rowsToInsert, ref reader, pos, columns, table);
                        if (record % this.m_maxrecords == 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                            rowsToInsert.Clear();
                        }
                    }

                    if (rowsToInsert.Count > 0)
                    {
                        this.FillTable(table, rowsToInsert, record, count, false);
                    }

                    conn.Close();
                }

                LANDETROLog.LogInfo("Finished importing syslogs.");
                Console.WriteLine("Finished importing syslogs. \n");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to import syslog events");
                LANDETROLog.LogError("Failed to import syslog events: {0}", e.Message);
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /*
         * System Events Validated Ok
         */
        private void ImportSystemEvents(IDTable table, SqlConnection conn)
        {
            // Same flow for "system_events", with log name "system".
            Console.WriteLine("Started importing system events.");
            LANDETROLog.LogInfo("Started importing system events.");
            try
            {
                int count = GetRowCount(conn, "system_events");
                List<string> lst;
                if (count != 0)
                {
                    DataColumnCollection columns = this.GetColumns(conn, "system_events");
                    DataColumnCollection columnsAll = this.GetAllColumns(conn, "system_events");
                    List<DRow> rowsToInsert = new List<DRow>();
                    int record = 0;
                    conn.Open();
                    string query = "SELECT * FROM system_events";
                    SqlCommand command = new SqlCommand(query, conn) { CommandTimeout = 0 };
                    SqlDataReader reader = command.ExecuteReader();
                    List<List<string>> data = new List<List<string>>();
                    if (m_Anonymized)
                    {
                        while (reader.Read())
                        {
                            lst = new List<string>();
                            foreach (DataColumn dc in columnsAll)
                            {
                                lst.Add(dc.ColumnName.ToLowerInvariant() + "~;~" + reader[dc.ColumnName].ToString());
                            }
                            // System rows use the event field list for decryption, like the other
                            // Windows logs.
                            lst = this.DecryptList(lst, "events");
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                      // log format - windows
                            rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("system"));                         // log name - system
                            this.ProcessStandardColumnsFromList(ref rowsToInsert, ref lst, table, pos, false);
                            this.ProcessExtTagsFromList(ref lst, record, ref rowsToInsert, "");
                            this.ProcessSysTagsFromList(ref lst, record, ref rowsToInsert);
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                    else
                    {
                        while (reader.Read())
                        {
                            record++;
                            var pos = (record - 1) % this.m_maxrecords;
                            rowsToInsert.Add(this.CreateEventRow());
                            rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                      // log format - windows
                            rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("system"));                         // log name - system
                            this.ProccessStandardColumns(ref rowsToInsert, ref reader, pos, columns, table);
                            this.ProcessExtTags(ref reader, record, ref rowsToInsert, "system_events");
                            this.ProcessSysTags(ref reader, record, ref rowsToInsert);
                            if (record % this.m_maxrecords == 0)
                            {
                                this.FillTable(table, rowsToInsert, record, count, false);
                                rowsToInsert.Clear();
                            }
                        }

                        if (rowsToInsert.Count > 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                        }

                        conn.Close();
                    }
                }

                Console.WriteLine("Started importing system events.");
                LANDETROLog.LogInfo("Started importing system events.");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to import system events");
                LANDETROLog.LogError("Failed to import system events: {0}", e.Message);
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Reads every w3celfs row into memory as "name~;~value" lists, closes the connection, and
        /// then builds m_w3celfs keyed by the sanitized w3celf_id. No rows are written to any
        /// table; the map only feeds ImportW3C.
        /// </summary>
        private void ImportW3Celfs(IDTable table, SqlConnection conn)
        {
            Console.WriteLine("Started importing text logs.");
            LANDETROLog.LogInfo("Started importing text logs.");
            try
            {
                List<List<string>> w3cTags = new List<List<string>>();
                List<string> lst;
                string record = string.Empty;
                string[] splitheader = new string[2];
                string value = string.Empty;
                string id = string.Empty;
                string splitSplitter = "~;~";
                int count = GetRowCount(conn, "w3celfs");
                if (count != 0)
                {
                    DataColumnCollection columns = this.GetColumns(conn, "w3celfs");
                    DataColumnCollection columns_all = this.GetAllColumns(conn, "w3celfs");
                    List<DRow> rowsToInsert = new List<DRow>();
                    conn.Open();
                    string query = "SELECT * FROM w3celfs";
                    SqlCommand command = new SqlCommand(query, conn) { CommandTimeout = 0 };
                    SqlDataReader reader = command.ExecuteReader();
                    // The whole table is buffered first, so the connection is released before
                    // parsing starts.
                    while (reader.Read())
                    {
                        lst = new List<string>();
                        foreach (DataColumn dc in columns_all)
                        {
                            lst.Add(dc.ColumnName.ToLowerInvariant() + "~;~" + reader[dc.ColumnName].ToString());
                        }

                        w3cTags.Add(lst);
                    }

                    conn.Close();

                    foreach (var dataBlock in w3cTags)
                    {
                        // A new object is created for each record, so map entries do not share one
                        // instance.
                        m_w3cTags = new W3CTags();
                        foreach (var element in dataBlock)
                        {
                            // Regex.Split treats "~;~" as a pattern, but none of its characters is
                            // special, so it splits on that literal text.
                            splitheader = Regex.Split(element, splitSplitter);
                            if (splitheader[0].ToLowerInvariant().Equals("w3celf_id"))
                            {
                                id = SanitizeString(splitheader[1]);
                            }

                            if (splitheader[0].ToLowerInvariant().Equals("version"))
                            {
                                m_w3cTags.Version = SanitizeString(splitheader[1]);
                            }

                            if (splitheader[0].ToLowerInvariant().Equals("software"))
                            {
                                m_w3cTags.Software = SanitizeString(splitheader[1]);
                            }

                            if (splitheader[0].ToLowerInvariant().Equals("file_name"))
                            {
                                m_w3cTags.FileName = SanitizeString(splitheader[1]);
                            }
                        }

                        // The first record for an id wins, and later duplicates are ignored.
                        if (!m_w3celfs.ContainsKey(id))
                        {
                            m_w3celfs.Add(id, m_w3cTags);
                        }
                    }
                }

                Console.WriteLine("Import of text logs completed succesfully.");
            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
                Console.WriteLine("Import of text logs failed, please check logs for details.");
            }
        }

        /// <summary>
        /// Builds m_w3CMapForFiles from field_id to the target field name, renaming "computer" to
        /// "source device" and "event-id" to "event id". Other names map to themselves. A later
        /// record with the same field_id overwrites an earlier one.
        /// </summary>
        private void ImportW3CelfsExtraFields(List<List<string>> dataBlock)
        {
            string[] splitHeader = new string[2];
            string fieldName = string.Empty;
            string fieldId = string.Empty;
            string splitSplitter = "~;~";
            try
            {
                foreach (var record in dataBlock)
                {
                    foreach (var element in record)
                    {
                        splitHeader = Regex.Split(element, splitSplitter);
                        if (splitHeader[0].ToLowerInvariant().Equals("field_name"))
                        {
                            fieldName = SanitizeString(splitHeader[1]);
                        }

                        if (splitHeader[0].ToLowerInvariant().Equals("field_id"))
                        {
                            fieldId = SanitizeString(splitHeader[1]);
                        }
                    }

                    // The match is exact and case-sensitive; "Computer" falls to the default
                    // branch and maps to itself.
                    switch (fieldName)
                    {
                        case "computer":
                            // continue and break both lead to the next record, since nothing
                            // follows the switch in the loop body.
                            m_w3CMapForFiles[fieldId] = "source device";
                            continue;
                        case "event-id":
                            m_w3CMapForFiles[fieldId] = "event id";
                            continue;
                        case "action":
                            m_w3CMapForFiles[fieldId] = "action";
                            continue;
                        default:
                            m_w3CMapForFiles[fieldId] = fieldName;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
            }
        }

        /// <summary>
        /// Imports "w3celf_entries" rows with log format "text" and log name "w3c". It depends on
        /// m_w3celfs (filled by ImportW3Celfs) and on m_w3CMap, which only the constructor that
        /// takes a connection builds.
        /// </summary>
        private void ImportW3C(IDTable table, SqlConnection conn)
        {
            Console.WriteLine("Started importing text logs.");
            LANDETROLog.LogInfo("Started importing text logs.");
            try
            {

                int count = GetRowCount(conn, "w3celf_entries");
                if (count != 0)
                {
                    DataColumnCollection columns = this.GetColumns(conn, "w3celf_entries");
                    List<DRow> rowsToInsert = new List<DRow>();
                    int record = 0;
                    conn.Open();
                    string query = "SELECT * FROM w3celf_entries";
                    SqlCommand command = new SqlCommand(query, conn) { CommandTimeout = 0 };
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        record++;
                        var pos = (record - 1) % this.m_maxrecords;
                        rowsToInsert.Add(this.CreateEventRow());
                        rowsToInsert[(record - 1) % this.m_maxrecords].SetValue("log format", ByteConverter.ToByteArray("text"));                  // log format - text
                        rowsToInsert[(record - 1) % this.m_maxrecords].SetValue("log name", ByteConverter.ToByteArray("w3c"));                    // log name - w3c
                        // Standard columns, plus the version, software and file name tags, are
                        // written first.
                        this.ProccessW3CStandardColumns(ref rowsToInsert, ref reader, pos, columns, table);
                        // Extra fields are written last, so their mapped values overwrite any
                        // same-named standard values.
                        this.ProcessW3cExtTags(ref reader, record, ref rowsToInsert);
                        if (record % this.m_maxrecords == 0)
                        {
                            this.FillTable(table, rowsToInsert, record, count, false);
                            rowsToInsert.Clear();
                        }
                    }

                    if (rowsToInsert.Count > 0)
                    {
                        this.FillTable(table, rowsToInsert, record, count, false);
                    }

                    conn.Close();
                }

                LANDETROLog.LogInfo("Finished importing text logs.");
                Console.WriteLine("Finished importing text logs. \n");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to import text logs events");
                LANDETROLog.LogError("Failed to import text logs events: {0}", e.Message);
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Collects the first column of every row as an Int32 through an unfiltered query, reading
        /// 10000 rows at a time with inclusive bounds. For 25000 rows the pages are [0,9999],
        /// [10000,19999] and [20000,24999]. The description imports use the set to skip ids already
        /// present.
        /// </summary>
        private static SortedSet<int> GetUniqueIDs(IDTable table)
        {
            SortedSet<int> oldIds = new SortedSet<int>();
            int queryErrorCode;
            string queryErrorMessage;
            // Null filter lines produce a query over all rows. The error outputs are returned but
            // not inspected here.
            string queryIndex = table.QueryAdd(null, null, out queryErrorCode, out queryErrorMessage, EvaluationPolicy.EvalOverNoscopedIndexEntries, QueryCompileMode.Simple);
            // The query must run before its result count and pages can be read.
            table.RunQuery(queryIndex, true);
            long rowCount = table.QueryGetResultsCount(queryIndex);
            long batchSize = 10000;
            long i = 0;

            while (i < rowCount)
            {
                // The upper bound is inclusive and capped at the last row index.
                long upperLimit = Math.Min(i + batchSize - 1, rowCount - 1);

                List<DRow> rows = table.QueryGetResults(queryIndex, i, upperLimit);
                // An empty or null page is skipped, and i still advances past it, so the loop
                // always ends.
                if (rows != null && rows.Count > 0)
                {
                    foreach (var row in rows)
                    {
                        // The first value of each row is read as the id, so the id must be the
                        // first column of the table.
                        oldIds.Add(ByteConverter.ToInt32(row.Values[0]));
                    }
                }

                i = upperLimit + 1;
            }

            return oldIds;
        }

        /// <summary>
        /// Reads the SQL "descriptions" table and inserts the rows whose DESCRIPTION_ID is not in
        /// the target table yet. Each accepted id joins the set, so a source id that repeats is
        /// inserted once. All new rows go into a single FillTable call with isDescription true, so
        /// no filters apply.
        /// </summary>
        private void ImportDescriptions(IDTable table, SqlConnection conn)
        {
            Console.WriteLine("Started importing descriptions.");
            LANDETROLog.LogInfo("Started importing descriptions.");
            try
            {
                // The existing ids are read before the connection is opened, since GetUniqueIDs
                // works only on the DLib table.
                SortedSet<int> oldIds = GetUniqueIDs(table);
                conn.Open();
                string query = "SELECT * FROM descriptions";
                SqlCommand command = new SqlCommand(query, conn) { CommandTimeout = 0 };
                SqlDataReader reader = command.ExecuteReader();
                List<DRow> rowsToInsert = new List<DRow>();
                while (reader.Read())
                {
                    // DESCRIPTION_ID must hold an int; a DBNull or another type throws and ends
                    // the import through the catch.
                    if (!oldIds.Contains((int)reader["DESCRIPTION_ID"]))
                    {
                        oldIds.Add((int)reader["DESCRIPTION_ID"]);
                        // Description rows come from the table itself, not from the event row
                        // pool.
                        DRow row = table.NewRow();
                        row.SetValue("description id", ByteConverter.ToByteArray((int)reader["DESCRIPTION_ID"]));      // description id
                        row.SetValue("event id", ByteConverter.ToByteArray((int)reader["EVENT_ID"]));                  // event id
                        // The string casts throw on DBNull, so a missing description, hash or
                        // template fails the whole import.
                        row.SetValue("description", ByteConverter.ToByteArray((string)reader["DESCRIPTION"]));         // name (description)
                        row.SetValue("source hash", ByteConverter.ToByteArray((string)reader["SOURCE_HASH"]));         // source hash
                        row.SetValue("template", ByteConverter.ToByteArray((string)reader["TEMPLATE"]));               // template
                        row.SetValue("flags", ByteConverter.ToByteArray((int)reader["FLAGS"]));                        // flags
                        rowsToInsert.Add(row);
                    }
                }

                if (rowsToInsert.Count > 0)
                {
                    // The count of new rows is passed as both the processed count and the total,
                    // so the progress line reads "[n/n]".
                    this.FillTable(table, rowsToInsert, rowsToInsert.Count, rowsToInsert.Count, true);
                }

                conn.Close();
                LANDETROLog.LogInfo("Finished importing descriptions.");
                Console.WriteLine("Finished importing descriptions. \n");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to import descriptions");
                LANDETROLog.LogError("Failed to import descriptions: {0}", e.Message);
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Imports from the default v1 database with no anonymization and no filter lines.
        /// </summary>
        public void ImportFromDlib()
        {
            ImportFromDlib(false, "", "", "(main)", "", new List<FilterLine>());
        }

        /// <summary>
        /// Imports a v1 database into the main one in a fixed order: syslog, w3c, snmp traps,
        /// oracle, evt, sql, then descriptions, and finally shuts the v1 database down. The path
        /// "(main)" selects the default v1 database; any other path is opened with dName. Only the
        /// oracle and sql steps catch their own errors; exceptions from the other steps reach the
        /// caller.
        /// </summary>
        public void ImportFromDlib(bool anon, string anonpass1, string anonpass2, string path, string dName, List<FilterLine> filterLines)
        {
            m_filterLines = filterLines;
            // Decryption is set up before any v1 table is read, because the evt, oracle and sql
            // imports decrypt when m_Anonymized is set.
            if (anon)
            {
                m_Anonymized = true;
                EncryptionApi.InitializeAnonDecryption(selmcrmi.EncryptionSettings.ComposePasswords(anonpass1, anonpass2));
            }
            Program.DisplayProgressInfo(9, 1, 5, "Open connection...", "");
            DBase dBase;
            // "(main)" is matched exactly; every other value is treated as a folder path.
            switch (path)
            {
                case "(main)":
                    dBase = DBaseMgr.GetMainDBase();
                    break;
                default:
                    dBase = DBaseMgr.GetMainDBase(path, dName);
                    break;
            }
            // Rows go to m_database, the main v2 database, never back into dBase.
            IDBase db = m_database;
            IDTable dTable = db.GetTable("events");


            Program.DisplayProgressInfo(9, 2, 15, "Import Syslog Events", "");
            Console.WriteLine("Imports from DLib(v1) syslog have been initiated.");
            LANDETROLog.LogInfo("Imports from DLib(v1) syslog have been initiated.");
            // Each v1 table is fetched by name, and oldTable is reused for each of them in turn.
            DTable oldTable = dBase.GetTable("syslog");
            this.ImportFromDlibSyslog(oldTable, dTable);
            LANDETROLog.LogInfo("Dlib(v1) syslog has finished being imported.");
            Console.WriteLine("Dlib(v1) syslog has finished being imported.");


            Program.DisplayProgressInfo(9, 3, 25, "Import text logs Events", "");
            Console.WriteLine("Imports from DLib(v1) text logs have been initiated.");
            LANDETROLog.LogInfo("Imports from DLib(v1) text logs have been initiated.");

            DTable w3CExtraTable = dBase.GetTable("w3c fields");
            // The "w3c fields" table supplies the key-to-name map used for the w3c extra fields.
            var w3CMapper = DLibW3CExtraFieldsMapper(w3CExtraTable);
            oldTable = dBase.GetTable("w3c");
            this.ImportFromDlibW3C(oldTable, dTable, w3CMapper);

            LANDETROLog.LogInfo("Dlib(v1) text logs has finished being imported.");
            Console.WriteLine("Dlib(v1) text logs has finished being imported.");


            Program.DisplayProgressInfo(9, 4, 35, "Import SNMP Events", "");
            Console.WriteLine("Imports from DLib(v1) snmp traps have been initiated.");
            LANDETROLog.LogInfo("Imports from DLib(v1) snmp traps have been initiated.");
            oldTable = dBase.GetTable("snmp traps");
            this.ImportFromDlibSnmp(oldTable, dTable);
            LANDETROLog.LogInfo("Dlib(v1) snmp traps has finished being imported.");
            Console.WriteLine("Dlib(v1) snmp traps has finished being imported.");

            Program.DisplayProgressInfo(9, 5, 45, "Import Oracle Events", "");
            Console.WriteLine("Imports from DLib(v1) oracle have been initiated.");
            LANDETROLog.LogInfo("Imports from DLib(v1) oracle have been initiated.");
            oldTable = dBase.GetTable("oracle");
            this.ImportFromDlibOracle(oldTable, dTable);
            LANDETROLog.LogInfo("Dlib(v1) oracle has finished being imported.");
            Console.WriteLine("Dlib(v1) oracle has finished being imported.");

            Program.DisplayProgressInfo(9, 6, 55, "Import Windows Events", "");
            Console.WriteLine("Imports from DLib(v1) windows events have been initiated.");
            LANDETROLog.LogInfo("Imports from DLib(v1) windows events been initiated.");
            oldTable = dBase.GetTable("evt");
            this.ImportFromDlibEvt(oldTable, dTable);
            LANDETROLog.LogInfo("Dlib(v1) windows events have finished being imported.");
            Console.WriteLine("Dlib(v1) windows events have finished being imported.");

            Program.DisplayProgressInfo(9, 7, 65, "Import SQL Events", "");
            Console.WriteLine("Imports from DLib(v1) sql have been initiated.");
            LANDETROLog.LogInfo("Imports from DLib(v1) sql have been initiated.");
            oldTable = dBase.GetTable("sql");
            this.ImportFromDlibSql(oldTable, dTable);
            LANDETROLog.LogInfo("Dlib(v1) sql has finished being imported.");
            Console.WriteLine("Dlib(v1) sql has finished being imported.");

            Program.DisplayProgressInfo(9, 8, 75, "Import Descriptions fot Events", "");
            Console.WriteLine("Imports from DLib(v1) descriptions have been initiated.");
            LANDETROLog.LogInfo("Imports from DLib(v1) descriptions have been initiated.");
            oldTable = dBase.GetTable("descriptions");
            // Descriptions are written to the descriptions table, so dTable is switched before the
            // last import.
            dTable = db.GetTable("descriptions");
            ImportFromDlibDescriptions(oldTable, dTable);
            LANDETROLog.LogInfo("Dlib(v1) descriptions have finished being imported.");
            Console.WriteLine("Dlib(v1) descriptions have finished being imported.");

            Program.DisplayProgressInfo(9, 9, 90, "Close connection...", "");
            // Only the v1 database is shut down; the main database stays open.
            dBase.ShutDown();
        }

        /// <summary>
        /// Reads every row of the v1 "w3c fields" table and maps the text of column 1 to the text
        /// of column 0. A repeated key keeps the value from its last row.
        /// </summary>
        private static Dictionary<string, string> DLibW3CExtraFieldsMapper(DTable w3CTable)
        {
            Dictionary<string, string> w3cMapper = new Dictionary<string, string>();
            // Row ids 0 to RowCount are turned into pseudo-rows, and then all rows are fetched in
            // one call.
            var pseudoRows = w3CTable.GetPseudoRowsByIds(w3CTable.GetRowIds(0, w3CTable.RowCount));
            var rows = w3CTable.GetRows(pseudoRows);
            foreach (var element in rows)
            {
                w3cMapper[ByteConverter.ToString(element.Values[1])] = ByteConverter.ToString(element.Values[0]);
            }

            return w3cMapper;
        }

        /// <summary>
        /// Reads v1 "evt" rows m_maxrecords at a time and creates the same number of v2 rows.
        /// Ordinary columns are renamed through both maps with a few type conversions; "ext tags"
        /// are parsed into hash-mapped and numbered fields; "sys tags" are split into the sys tag
        /// names; "rel exttags" is not copied. Each page is inserted through the static FillTable.
        /// </summary>
        private void ImportFromDlibEvt(DTable tableOut, IDTable tableIn)
        {
            List<DRow> newRows = new List<DRow>();
            bool isAnon = false;
            bool canFillExt = true;
            string newColName = string.Empty;
            string colName = string.Empty;
            string logName = string.Empty;
            short anonColNo = 0;
            short extColNo = 0;
            short relExtColNo = 0;
            short sysTagColNo = 0;
            short logNameColNo = 0;
            List<int> colsAnon = new List<int>();
            if (m_Anonymized)
            {
                // Later code decrypts per row only when this column number is not 0.
                anonColNo = tableOut.Info.GetColNoByName("anon fields");
            }

            // Tag columns are located by name, so their positions may differ between v1 databases.
            extColNo = tableOut.Info.GetColNoByName("ext tags");
            relExtColNo = tableOut.Info.GetColNoByName("rel exttags");
            sysTagColNo = tableOut.Info.GetColNoByName("sys tags");
            logNameColNo = tableOut.Info.GetColNoByName("log name");
            long numberOfRecords = tableOut.RowCount;
            long i = 0;
            // Pages are fetched by row number, so rows deleted in v1 and the RowCount value decide
            // how many pages are read.
            while (i < numberOfRecords)
            {
                // The range is inclusive: rows i to i+m_maxrecords-1, and the last page may be
                // shorter.
                List<DLibV1Connector.DRow> v1Rows = tableOut.GetRows(i, i + m_maxrecords - 1);

                // i advances by the full page size even when fewer rows came back.
                i += m_maxrecords;
                // make the DRows V2 rows
                newRows = RowUtils.CreateNRows(v1Rows.Count, tableIn, tableIn.Info, tableIn.NumFixedCols);
                int j = 0;
                foreach (var row in v1Rows)
                {
                    var newRow = newRows[j++];
                    logName = ByteConverter.ToString(row.Values[(int)logNameColNo]);
                    canFillExt = true;
                    // "security" rows (in any case) store only their hash-mapped ext values, not
                    // the numbered "field NN" copies.
                    if (logName.ToLowerInvariant() == "security")
                    {
                        canFillExt = false;
                    }

                    if (m_Anonymized)
                    {
                        // The bitmask column lists which ext tag positions hold encrypted values
                        // for this row.
                        if (anonColNo != 0)
                        {
                            isAnon = true;
                            var anoncols = ByteConverter.ToInt64(row.Values[(int)anonColNo]);
                            // Bits 9 and up of the mask become ext tag positions; see
                            // BitFieldToIndexesList.
                            colsAnon = this.BitFieldToIndexesList(anoncols);
                        }
                    }

                    for (int k = 0; k < row.Values.Count; k++)
                    {
                        colName = tableOut.Info.GetColumnName((ushort)k);
                        var value = row.Values[k];
                        // The three tag columns are parsed below instead of being copied.
                        if (k != (int)extColNo && k != (int)relExtColNo && k != (int)sysTagColNo)
                        {
                            // The ignored list is checked with the lower-cased v1 column name.
                            if (!m_ignoredColumns.Contains(colName.ToLowerInvariant()))
                            {
                                if (m_nameMap.ContainsKey(colName))
                                {
                                    newColName = m_nameMap[colName];
                                    if (m_sqlLegacyNameMap.ContainsKey(newColName))
                                    {
                                        newColName = m_sqlLegacyNameMap[newColName];
                                    }

                                    switch (newColName)
                                    {
                                        case "importance":
                                        case "in work hours":
                                            // "importance" and "in work hours" are stored in v1 as
                                            // bytes and widened to Int32 here.
                                            newRow.SetValue(newColName, ByteConverter.ToByteArray((int)ByteConverter.ToByte(value)));
                                            break;
                                        // "isadmin" becomes 0 for "" or "0", and 1 for any other
                                        // text, stored as a byte.
                                        case "isadmin":
                                            //store that value
                                            string newvalue = string.Empty;
                                            newvalue = ByteConverter.ToString(value);
                                            if (newvalue == "" || newvalue == "0")
                                            {
                                                newvalue = "0";
                                            }
                                            else
                                            {
                                                newvalue = "1";
                                            }

                                            byte bValue;
                                            if (byte.TryParse(newvalue, out bValue))
                                            {
                                                newRow.SetValue(newColName, ByteConverter.ToByteArray(bValue));
                                            }

                                            break;
                                        default:
                                            // With anonymized data, only fields on the event list
                                            // are decrypted; the rest are copied as raw bytes.
                                            if (isAnon)
                                            {
                                                if (m_evtFieldsAnonymized.Contains(newColName))
                                                {
                                                    string newValueString = string.Empty;
                                                    newValueString = ByteConverter.ToString(value);
                                                    // The decrypted text is passed as a string, unlike
                                                    // the byte arrays copied in the other branches.
                                                    newValueString = EncryptionApi.DecryptStringForAnon(newValueString);
                                                    newRow.SetValue(newColName, newValueString);
                                                }
                                                else
                                                {
                                                    newRow.SetValue(newColName, value);
                                                }
                                            }
                                            else
                                            {
                                                newRow.SetValue(newColName, value);
                                            }

                                            break;
                                    }
                                }
                            }
                        }

                        if (k == (int)extColNo)
                        {
                            var extraFields = ByteConverter.ToString(row.Values[(int)extColNo]);
                            int extraTag = 0;
                            // The encrypted positions come from this row's anon bitmask.
                            if (isAnon)
                            {
                                extraFields = this.DecryptExtraField(extraFields, colsAnon);
                            }

                            // Same entry format as ProcessExtTags: two leading characters, "key@",
                            // the value, then "~key~" and one more character.
                            while (extraFields.Length > 0)
                            {
                                extraFields = extraFields.Remove(0, 2);
                                string key = extraFields.Substring(0, extraFields.IndexOf('@'));
                                extraFields = extraFields.Remove(0, extraFields.IndexOf('@') + 1);
                                string extraValue = extraFields.Substring(0, extraFields.IndexOf("~" + key + "~%"));
                                extraFields = extraFields.Remove(0, extraFields.IndexOf("~" + key + "~%") + 1 + key.Length + 1 + 1);
                                if (m_hashMap.ContainsKey(key))
                                {
                                    this.TryAddItemToDRow(newRow, m_hashMap[key], extraValue);
                                }

                                if (canFillExt)
                                {
                                    // Numbering restarts at "field 00" for each row and advances
                                    // only on successful stores.
                                    string fieldNumber = extraTag < 10 ? "field 0" : "field ";
                                    if (this.TryAddItemToDRow(newRow, fieldNumber + (extraTag).ToString(), extraValue))
                                    {
                                        // only count extra tags that are true
                                        extraTag++;
                                    }
                                }
                            }
                        }

                        // Same five-character prefix and suffix arithmetic as ProcessSysTags.
                        if (k == (int)sysTagColNo)
                        {
                            var sysTags = ByteConverter.ToString(row.Values[(int)sysTagColNo]);
                            string sysTagValue = string.Empty;
                            int sysTagNumber = 0, start = 0, sys = 0;
                            bool serializeSys = false;
                            if (isAnon)
                            {
                                // Sys tag decryption uses the fixed m_sysIndexesAnonymized
                                // positions, not the row's bitmask.
                                sysTags = this.DecryptSysTagField(sysTags, colsAnon);
                            }

                            while (start < sysTags.Length)
                            {
                                start = start + 5;
                                sysTagValue = sysTags.Substring(start, sysTags.IndexOf('~', start) - start);
                                // With anonymized data, a "computer" sys tag equal to the row's
                                // log name (ignoring case) is replaced by the row's "monitored
                                // machine" value. serializeSys then suppresses the original value.
                                // It stays set, skipping the tags that follow, until an anonymized
                                // position whose name is neither "computer" nor "user sid" clears
                                // it.
                                if (m_Anonymized && m_sysIndexesAnonymized.Contains(sys))
                                {
                                    if ((string)m_sysTagMap[sys] == "computer")
                                    {
                                        if (sysTagValue.ToLowerInvariant() == logName.ToLowerInvariant())
                                        {
                                            serializeSys = true;
                                            // Reads whatever "monitored machine" holds at this
                                            // point of the column loop, meaning values copied from
                                            // columns that come before the sys tag column.
                                            var colNumber = this.GetColumnNumber("monitored machine");
                                            string fieldValue = ByteConverter.ToString(newRow.Values[colNumber]);
                                            this.TryAddItemToDRow(newRow, (string)m_sysTagMap[sys], fieldValue);
                                        }
                                    }
                                    else if (serializeSys == true && (string)m_sysTagMap[sys] != "user sid")
                                    {
                                        serializeSys = false;
                                    }
                                }

                                // A tag is stored only while no substitution is in force.
                                if (!serializeSys)
                                {
                                    this.TryAddItemToDRow(newRow, (string)m_sysTagMap[sys], sysTagValue);
                                }

                                sysTagNumber++;
                                sys++;
                                // Moves past the value and the five characters after it, to the
                                // next tag's prefix.
                                start = start + sysTagValue.Length + 5;
                            }
                        }
                    }

                    // Set after all columns, so it overrides any mapped "log format" value.
                    newRow.SetValue("log format", ByteConverter.ToByteArray("windows"));
                    for (int k = 0; k < row.DynValues.Count; k++)
                    {
                        // v1 dynamic values are appended after the new row's existing ones with
                        // consecutive keys, keeping their order but not their original keys.
                        newRow.DynValues.Add((short)newRow.DynValues.Count, row.DynValues[(short)k]);
                    }
                }

                // Each page is inserted as soon as it is built, so earlier pages stay inserted if
                // a later page throws.
                FillTable(tableIn, newRows, false);
                newRows.Clear();
            }
        }

        /// <summary>
        /// Copies v1 "syslog" rows page by page through both name maps, widening "severity",
        /// "facility", "importance" and "in work hours" from byte to Int32 and normalizing
        /// "isadmin". It then sets log format "syslog" and copies the dynamic values.
        /// </summary>
        private void ImportFromDlibSyslog(DTable tableOut, IDTable tableIn)
        {
            List<DRow> newRows = new List<DRow>();

            string colname = string.Empty;

            string newColName = string.Empty;
            // colnames are = where computer = hostname, time_generated = logtimestamp, time_written = tags
            long numberOfRecords = tableOut.RowCount;
            long i = 0;
            while (i < numberOfRecords)
            {
                // The range is inclusive, as in the other v1 imports.
                List<DLibV1Connector.DRow> v1Rows = tableOut.GetRows(i, i + m_maxrecords - 1);
                // make the DRows V2 rows
                newRows = RowUtils.CreateNRows(v1Rows.Count, tableIn, tableIn.Info, tableIn.NumFixedCols);
                int j = 0;
                i += m_maxrecords;
                foreach (var row in v1Rows)
                {
                    var newRow = newRows[j++];
                    for (int k = 0; k < row.Values.Count; k++)
                    {
                        colname = tableOut.Info.GetColumnName((ushort)k);
                        var value = row.Values[k];
                        if (!m_ignoredColumns.Contains(colname.ToLowerInvariant()))
                        {
                            if (m_nameMap.ContainsKey(colname))
                            {
                                newColName = m_nameMap[colname];
                                if (m_sqlLegacyNameMap.ContainsKey(newColName))
                                {
                                    newColName = m_sqlLegacyNameMap[newColName];
                                }

                                switch (newColName)
                                {
                                    case "severity":
                                    case "facility":
                                    case "importance":
                                    case "in work hours":
                                        // Widened from a v1 byte to Int32.
                                        newRow.SetValue(newColName, ByteConverter.ToByteArray((int)ByteConverter.ToByte(value)));
                                        break;
                                    case "isadmin":
                                        //store that value
                                        string newvalue = string.Empty;
                                        newvalue = ByteConverter.ToString(value);
                                        if (newvalue == "" || newvalue == "0")
                                        {
                                            newvalue = "0";
                                        }
                                        else
                                        {
                                            newvalue = "1";
                                        }

                                        byte bValue;
                                        if (byte.TryParse(newvalue, out bValue))
                                        {
                                            newRow.SetValue(newColName, ByteConverter.ToByteArray(bValue));
                                        }

                                        break;
                                    default:
                                        newRow.SetValue(newColName, value);
                                        break;
                                }
                            }
                        }
                    }

                    // add log format
                    newRow.SetValue("log format", ByteConverter.ToByteArray("syslog"));                                           // log format - syslog
                    // Dynamic values are appended in order, as in the evt import.
                    for (int k = 0; k < row.DynValues.Count; k++)
                    {
                        newRow.DynValues.Add((short)newRow.DynValues.Count, row.DynValues[(short)k]);
                    }
                }

                // No exception is caught here; a failure reaches ImportFromDlib's caller.
                FillTable(tableIn, newRows, false);
                newRows.Clear();
            }
        }

        private void ImportFromDlibW3C(DTable tableOut, IDTable tableIn, Dictionary<string, string> w3CMapper)
        {
            List<DRow> newRows = new List<DRow>();

            string colname = string.Empty;

            string newColName = string.Empty;
            // colnames are = where computer = hostname, time_generated = logtimestamp, time_written = tags
            long numberOfRecords = tableOut.RowCount;
            long i = 0;
            while (i < numberOfRecords)
            {
                List<DLibV1Connector.DRow> v1Rows = tableOut.GetRows(i, i + m_maxrecords - 1);
                // make the DRows V2 rows
                newRows = RowUtils.CreateNRows(v1Rows.Count, tableIn, tableIn.Info, tableIn.NumFixedCols);
                int j = 0;
                i += m_maxrecords;
                foreach (var row in v1Rows)
                {
                    var newRow = newRows[j++];
                    for (int k = 0; k < row.Values.Count; k++)
                    {
                        // Only that index is treated as extra fields; every other index is copied
                        // by name.
                        if (k == 11)
                        {
                            var extraFields = ByteConverter.ToString(row.Values[11]);

                            // if the row has extra fields, we should process them
                            while (extraFields.Length > 0)
                            {
                                // Each entry starts with one character before its key, as in
                                // ProcessW3cExtTags.
                                extraFields = extraFields.Remove(0, 1);
                                string key = extraFields.Substring(0, extraFields.IndexOf('@'));
                                extraFields = extraFields.Remove(0, extraFields.IndexOf('@') + 1);
                                string value = extraFields.Substring(0, extraFields.IndexOf("~" + key + "~"));
                                // Removes the value, then "~", the key and "~".
                                extraFields = extraFields.Remove(0, extraFields.IndexOf("~" + key + "~") + 1 + key.Length + 1);
                                // Keys missing from the "w3c fields" map are dropped.
                                if (w3CMapper.ContainsKey(key))
                                {
                                    this.TryAddItemToDRow(newRow, w3CMapper[key], value);
                                }
                            }
                        }
                        else
                        {
                            colname = tableOut.Info.GetColumnName((ushort)k);
                            var value = row.Values[k];
                            // This import does not consult the ignored-column list.
                            if (m_nameMap.ContainsKey(tableOut.Info.GetColumnName((ushort)k)))
                            {
                                newColName = m_nameMap[colname];
                                if (m_sqlLegacyNameMap.ContainsKey(newColName))
                                {
                                    newColName = m_sqlLegacyNameMap[newColName];
                                }

                                switch (newColName)
                                {
                                    case "importance":
                                    case "in work hours":
                                        newRow.SetValue(newColName, ByteConverter.ToByteArray((int)ByteConverter.ToByte(value)));
                                        break;
                                    case "isadmin":
                                        //store that value
                                        string newvalue = string.Empty;
                                        newvalue = ByteConverter.ToString(value);
                                        if (newvalue == "" || newvalue == "0")
                                        {
                                            newvalue = "0";
                                        }
                                        else
                                        {
                                            newvalue = "1";
                                        }

                                        byte bValue;
                                        if (byte.TryParse(newvalue, out bValue))
                                        {
                                            newRow.SetValue(newColName, ByteConverter.ToByteArray(bValue));
                                        }

                                        break;
                                    default:
                                        newRow.SetValue(newColName, value);
                                        break;
                                }
                            }
                        }
                    }

                    // add log format and log name
                    newRow.SetValue("log format", "text");
                    // Set after all columns, so these fixed values override any mapped ones.
                    newRow.SetValue("log name", "w3c");
                    for (int k = 0; k < row.DynValues.Count; k++)
                    {
                        newRow.DynValues.Add((short)newRow.DynValues.Count, row.DynValues[(short)k]);
                    }
                }

                FillTable(tableIn, newRows, false);
                newRows.Clear();
            }
        }

        /// <summary>
        /// Copies v1 "snmp traps" rows page by page through both name maps. "snmp version",
        /// "importance" and "in work hours" are widened to Int32, and "trap data" is reformatted
        /// before storing. Log format "snmp" is set last.
        /// </summary>
        private void ImportFromDlibSnmp(DTable tableOut, IDTable tableIn)
        {
            List<DRow> newRows = new List<DRow>();

            string colname = string.Empty;

            string newColName = string.Empty;
            // colnames are = where computer = hostname, time_generated = logtimestamp, time_written = tags
            long numberOfRecords = tableOut.RowCount;
            long i = 0;
            while (i < numberOfRecords)
            {
                List<DLibV1Connector.DRow> v1Rows = tableOut.GetRows(i, i + m_maxrecords - 1);
                // make the DRows V2 rows
                newRows = RowUtils.CreateNRows(v1Rows.Count, tableIn, tableIn.Info, tableIn.NumFixedCols);
                int j = 0;
                i += m_maxrecords;
                foreach (var row in v1Rows)
                {
                    var newRow = newRows[j++];
                    for (int k = 0; k < row.Values.Count; k++)
                    {
                        colname = tableOut.Info.GetColumnName((ushort)k);
                        var value = row.Values[k];
                        if (!m_ignoredColumns.Contains(colname.ToLowerInvariant()))
                        {
                            if (m_nameMap.ContainsKey(colname))
                            {
                                newColName = m_nameMap[colname];
                                if (m_sqlLegacyNameMap.ContainsKey(newColName))
                                {
                                    newColName = m_sqlLegacyNameMap[newColName];
                                }

                                switch (newColName)
                                {
                                    // Widened from a v1 byte to Int32.
                                    case "snmp version":
                                    case "importance":
                                    case "in work hours":
                                        newRow.SetValue(newColName, ByteConverter.ToByteArray((int)ByteConverter.ToByte(value)));
                                        break;
                                    case "isadmin":
                                        //store that value
                                        string newvalue = string.Empty;
                                        newvalue = ByteConverter.ToString(value);
                                        if (newvalue == "" || newvalue == "0")
                                        {
                                            newvalue = "0";
                                        }
                                        else
                                        {
                                            newvalue = "1";
                                        }

                                        byte bValue;
                                        if (byte.TryParse(newvalue, out bValue))
                                        {
                                            newRow.SetValue(newColName, ByteConverter.ToByteArray(bValue));
                                        }

                                        break;
                                    // Trap data is rewritten from "@key@value~key~" groups into
                                    // "$key:value$" groups by ConvertTrapDataFormat.
                                    case "trap data":
                                        newRow.SetValue(newColName, ConvertTrapDataFormat(ByteConverter.ToString(value)));
                                        break;
                                    default:
                                        newRow.SetValue(newColName, value);
                                        break;
                                }
                            }
                        }
                    }

                    // add log format
                    newRow.SetValue("log format", ByteConverter.ToByteArray("snmp"));           // log format - snmp
                    for (int k = 0; k < row.DynValues.Count; k++)
                    {
                        newRow.DynValues.Add((short)newRow.DynValues.Count, row.DynValues[(short)k]);
                    }
                }

                FillTable(tableIn, newRows, false);
                newRows.Clear();
            }
        }

        /// <summary>
        /// Copies v1 "oracle" rows page by page through both name maps with per-field conversions,
        /// and decrypts the fields on the oracle list when anonymized data is imported. The try
        /// wraps all pages, so an exception logs the last column name and stops the remaining
        /// pages; pages already inserted stay.
        /// </summary>
        private void ImportFromDlibOracle(DTable tableOut, IDTable tableIn)
        {
            bool anon = false;
            short anonColNum = 0;
            string colName = string.Empty;
            string newColName = string.Empty;
            try
            {
                List<DRow> rowsToInsert = new List<DRow>();
                if (m_Anonymized)
                {
                    anonColNum = tableOut.Info.GetColNoByName("anon fields");
                    // A column number of 0 is read as no bitmask column, and decryption stays off.
                    if (anonColNum != 0)
                    {
                        anon = true;
                    }
                }

                long rowCount = tableOut.RowCount;
                long i = 0;
                while (i < rowCount)
                {
                    List<DLibV1Connector.DRow> rowsToRead = tableOut.GetRows(i, i + m_maxrecords - 1);
                    rowsToInsert = RowUtils.CreateNRows(rowsToRead.Count, tableIn, tableIn.Info, tableIn.NumFixedCols);
                    int j = 0;
                    i += m_maxrecords;
                    foreach (var row in rowsToRead)
                    {
                        var replicatedRow = rowsToInsert[j++];
                        for (int k = 0; k < row.Values.Count; k++)
                        {
                            // Names are trimmed before the lookups, unlike the other v1 imports.
                            colName = tableOut.Info.GetColumnName((ushort)k).Trim();
                            var value = row.Values[k];
                            if (!m_ignoredColumns.Contains(colName.ToLowerInvariant()))
                            {
                                if (m_nameMap.ContainsKey(colName))
                                {
                                    // this is a legacy column, the name has changed
                                    newColName = m_nameMap[colName];
                                    if (m_sqlLegacyNameMap.ContainsKey(newColName))
                                    {
                                        newColName = m_sqlLegacyNameMap[newColName];
                                    }

                                    switch (newColName)
                                    {
                                        case "in work hours":
                                            // Widened from a v1 byte to Int32.
                                            replicatedRow.SetValue("in work hours", ByteConverter.ToByteArray((int)ByteConverter.ToByte(value)));
                                            break;
                                        case "action":
                                            // The v1 action number is stored as its decimal text:
                                            // 42 becomes "42".
                                            replicatedRow.SetValue("action", ByteConverter.ToByteArray(ByteConverter.ToInt32(value) + ""));
                                            break;
                                        case "isadmin":
                                            string newvalue = string.Empty;
                                            newvalue = ByteConverter.ToString(value);
                                            if (newvalue == "" || newvalue == "0")
                                            {
                                                newvalue = "0";
                                            }
                                            else
                                            {
                                                newvalue = "1";
                                            }

                                            byte bValue;
                                            if (byte.TryParse(newvalue, out bValue))
                                            {
                                                replicatedRow.SetValue(newColName, ByteConverter.ToByteArray(bValue));
                                            }

                                            break;
                                        case "logoff lread":
                                        case "logoff pread":
                                        case "logoff lwrite":
                                        case "session id":
                                        case "entry id":
                                        case "statement id":
                                        case "return code":
                                        case "session cpu":
                                        case "proxy session id":
                                        case "instance number":
                                        case "scn":
                                        case "dbid":
                                            // These v1 Int32 values are widened to long.
                                            replicatedRow.SetValue(newColName, ByteConverter.ToByteArray((long)ByteConverter.ToInt32(value)));
                                            break;
                                        // Parsing an int's own text as a long always succeeds, so
                                        // this stores the widened value; "database id" and
                                        // "transaction id" follow the same steps.
                                        case "duration":
                                            int intvalue = ByteConverter.ToInt32(value);
                                            long convertedValue;
                                            if (long.TryParse(intvalue.ToString(), out convertedValue))
                                            {
                                                replicatedRow.SetValue(newColName, ByteConverter.ToByteArray(convertedValue));
                                            }

                                            break;
                                        case "database id":
                                            int databaseId = ByteConverter.ToInt32(value);
                                            if (long.TryParse(databaseId.ToString(), out convertedValue))
                                            {
                                                replicatedRow.SetValue(newColName, ByteConverter.ToByteArray(convertedValue));
                                            }

                                            break;
                                        case "transaction id":
                                            int transactionId = ByteConverter.ToInt32(value);
                                            if (long.TryParse(transactionId.ToString(), out convertedValue))
                                            {
                                                replicatedRow.SetValue(newColName, ByteConverter.ToByteArray(convertedValue));
                                            }

                                            break;
                                        default:
                                            if (anon)
                                            {
                                                // Only names on the oracle list are decrypted; other
                                                // fields are copied as raw bytes.
                                                if (m_oracleFieldsAnonymized.Contains(newColName))
                                                {
                                                    string newvalueString = string.Empty;
                                                    newvalueString = ByteConverter.ToString(value);
                                                    newvalueString = EncryptionApi.DecryptStringForAnon(newvalueString);
                                                    replicatedRow.SetValue(newColName, newvalueString);
                                                }
                                                else
                                                {
                                                    replicatedRow.SetValue(newColName, value);
                                                }
                                            }
                                            else
                                            {
                                                replicatedRow.SetValue(newColName, value);
                                            }

                                            break;
                                    }
                                }
                            }
                        }

                        // Set after the columns, so it overrides any mapped value.
                        replicatedRow.SetValue("log format", "oracle");
                        for (int k = 0; k < row.DynValues.Count; k++)
                        {
                            replicatedRow.DynValues.Add((short)replicatedRow.DynValues.Count, row.DynValues[(short)k]);
                        }
                    }

                    // Each page is inserted through the static FillTable, with filters applied.
                    FillTable(tableIn, rowsToInsert, false);
                    rowsToInsert.Clear();
                }
            }
            catch (Exception e)
            {
                // colName identifies the last column read, which helps locate the failing value.
                LANDETROLog.LogInfo("Inserting column: {0}", colName);
                LANDETROLog.LogError("Import oracle events from DLib v1. to DLib v2 failed. Exception: {0}", e.Message);
            }
        }

        /// <summary>
        /// Copies v1 "sql" rows page by page. Ordinary columns go through both name maps with
        /// conversions and optional decryption; the "ext tags" column is parsed with
        /// m_sqlExtTagsMap only. Rows are inserted at every m_maxrecords-th row overall and after
        /// each page.
        /// </summary>
        private void ImportFromDlibSql(DTable tableOut, IDTable tableIn)
        {
            string colname = string.Empty;
            string newColName = string.Empty;
            try
            {
                List<DRow> rowsToInsert = new List<DRow>();
                bool anon = false;
                short anonColNo = 0;
                short extTagColNo = 0;
                List<int> anonCols = new List<int>();
                // The bitmask column is looked up only when anonymized data is imported.
                if (m_Anonymized)
                {
                    anonColNo = tableOut.Info.GetColNoByName("anon fields");
                }

                extTagColNo = tableOut.Info.GetColNoByName("ext tags");
                long numberOfRecords = tableOut.RowCount;
                // index counts rows across all pages, and the flush test uses it.
                long i = 0, index = 0;
                while (i < numberOfRecords)
                {
                    List<DLibV1Connector.DRow> v1Rows = tableOut.GetRows(i, i + m_maxrecords - 1);
                    // make the DRows V2 rows
                    rowsToInsert = RowUtils.CreateNRows(v1Rows.Count, tableIn, tableIn.Info, tableIn.NumFixedCols);
                    int j = 0;
                    i += m_maxrecords;
                    foreach (var row in v1Rows)
                    {
                        index++;
                        // A row's bitmask is read only when the table has the anon column,
                        // numbered other than 0.
                        if (m_Anonymized)
                        {
                            if (anonColNo != 0)
                            {
                                anon = true;
                                var anoncols = ByteConverter.ToInt64(row.Values[(int)anonColNo]);
                                anonCols = this.BitFieldToIndexesList(anoncols);
                            }
                        }

                        var newRow = rowsToInsert[j++];
                        // Set before the columns, so a mapped "log format" column would overwrite
                        // it.
                        newRow.SetValue("log format", ByteConverter.ToByteArray("sql"));                              // log format - sql
                        for (int k = 0; k < row.Values.Count; k++)
                        {
                            colname = tableOut.Info.GetColumnName((ushort)k);
                            var value = row.Values[k];
                            // The ext tag column is parsed in the else branch below, not copied.
                            if (k != (int)extTagColNo)
                            {
                                if (!m_ignoredColumns.Contains(colname.ToLowerInvariant()))
                                {
                                    if (m_nameMap.ContainsKey(colname))
                                    {
                                        newColName = m_nameMap[colname];
                                        if (m_sqlLegacyNameMap.ContainsKey(newColName))
                                        {
                                            newColName = m_sqlLegacyNameMap[newColName];
                                        }

                                        switch (newColName)
                                        {
                                            case "importance":
                                                newRow.SetValue("importance", ByteConverter.ToByteArray((int)ByteConverter.ToByte(value)));
                                                break;
                                            case "in work hours":
                                                newRow.SetValue("in work hours", ByteConverter.ToByteArray((int)ByteConverter.ToByte(value)));
                                                break;
                                            // The second-stage map is looked up here with the
                                            // original v1 column name, not the first-stage name.
                                            case "computer":
                                                //store that value
                                                newRow.SetValue(m_sqlLegacyNameMap[colname], value);
                                                break;
                                            case "isadmin":
                                                //store that value
                                                string newvalue = ByteConverter.ToString(value);
                                                if (newvalue == "" || newvalue == "0")
                                                {
                                                    newvalue = "0";
                                                }
                                                else
                                                {
                                                    newvalue = "1";
                                                }

                                                byte bValue;
                                                if (byte.TryParse(newvalue, out bValue))
                                                {
                                                    newRow.SetValue(newColName, ByteConverter.ToByteArray(bValue));
                                                }

                                                break;
                                            case "duration":
                                                int intvalue = ByteConverter.ToInt32(value);
                                                long convertedValue;
                                                if (long.TryParse(intvalue.ToString(), out convertedValue))
                                                {
                                                    newRow.SetValue(newColName, ByteConverter.ToByteArray(convertedValue));
                                                }

                                                break;
                                            case "database id":
                                                int databaseId = ByteConverter.ToInt32(value);
                                                if (long.TryParse(databaseId.ToString(), out convertedValue))
                                                {
                                                    newRow.SetValue(newColName, ByteConverter.ToByteArray(convertedValue));
                                                }

                                                break;
                                            case "transaction id":
                                                int transactionId = ByteConverter.ToInt32(value);
                                                if (long.TryParse(transactionId.ToString(), out convertedValue))
                                                {
                                                    newRow.SetValue(newColName, ByteConverter.ToByteArray(convertedValue));
                                                }

                                                break;
                                            default:
                                                if (anon)
                                                {
                                                    // Membership in the SQL list is checked with the
                                                    // first-stage name.
                                                    if (m_sqlFieldsAnonymized.Contains(m_nameMap[colname]))
                                                    {
                                                        string newvalueString = string.Empty;
                                                        newvalueString = ByteConverter.ToString(value);
                                                        newvalueString = EncryptionApi.DecryptStringForAnon(newvalueString);
                                                        newRow.SetValue(newColName, newvalueString);
                                                    }
                                                    else
                                                    {
                                                        newRow.SetValue(newColName, value);
                                                    }
                                                }
                                                else
                                                {
                                                    newRow.SetValue(newColName, value);
                                                }

                                                break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                var extraFields = ByteConverter.ToString(row.Values[(int)extTagColNo]);
                                if (anon)
                                {
                                    // Positions to decrypt come from this row's bitmask.
                                    extraFields = this.DecryptExtraField(extraFields, anonCols);
                                }

                                while (extraFields.Length > 0)
                                {
                                    extraFields = extraFields.Remove(0, 2);
                                    string key = extraFields.Substring(0, extraFields.IndexOf('@'));
                                    extraFields = extraFields.Remove(0, extraFields.IndexOf('@') + 1);
                                    string extraValue = extraFields.Substring(0, extraFields.IndexOf("~" + key + "~%"));
                                    extraFields = extraFields.Remove(0, extraFields.IndexOf("~" + key + "~%") + 1 + key.Length + 1 + 1);
                                    // Only keys in m_sqlExtTagsMap are stored; no numbered fields
                                    // are created for SQL rows.
                                    if (m_sqlExtTagsMap.ContainsKey(key))
                                    {
                                        this.TryAddItemToDRow(newRow, m_sqlExtTagsMap[key], extraValue);
                                    }
                                }
                            }
                        }

                        // Dynamic values are appended in order after the row's own.
                        for (int k = 0; k < row.DynValues.Count; k++)
                        {
                            newRow.DynValues.Add((short)newRow.DynValues.Count, row.DynValues[(short)k]);
                        }

                        // While every earlier page was full, index reaches a multiple of
                        // m_maxrecords only on the last row of a page, so the list is not cleared
                        // while rows are still being filled.
                        if (index % m_maxrecords == 0)
                        {
                            FillTable(tableIn, rowsToInsert, false);
                            rowsToInsert.Clear();
                        }
                    }

                    // Inserts a short last page, or any rows left when the pages fell out of step
                    // with index.
                    if (rowsToInsert.Count > 0)
                    {
                        FillTable(tableIn, rowsToInsert, false);
                        rowsToInsert.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the column being processed when the failure happened; pages already
                // inserted stay.
                LANDETROLog.LogError("Insert column: {0} ", colname);
                LANDETROLog.LogError("Failed to import sql events from DLib v.1. Exception: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Copies v1 description rows whose first-column id is not yet in the target table, setting
        /// every column under the same name as in v1. Ids are added to the set as they are
        /// accepted, so repeated ids are copied once. All new rows are inserted in one unfiltered
        /// call.
        /// </summary>
        private static void ImportFromDlibDescriptions(DTable tableOut, IDTable tableIn)
        {
            SortedSet<int> oldIds = GetUniqueIDs(tableIn);
            // All v1 rows are loaded at once, not page by page.
            var pseudoRows = tableOut.GetPseudoRowsByIds(tableOut.GetRowIds(0, tableOut.RowCount));
            var rows = tableOut.GetRows(pseudoRows);
            List<DRow> rowsToInsert = new List<DRow>();
            foreach (var oldRow in rows)
            {
                // The id is read from the first v1 column as an Int32.
                if (!oldIds.Contains(ByteConverter.ToInt32(oldRow.Values[0])))
                {
                    oldIds.Add(ByteConverter.ToInt32(oldRow.Values[0]));
                    DRow row = tableIn.NewRow();
                    // Column names must match between v1 and the target table, since values are
                    // set by the v1 name.
                    for (int i = 0; i < oldRow.Values.Count; i++)
                    {
                        row.SetValue(tableOut.Info.GetColumnName((ushort)i), oldRow.Values[i]);
                    }

                    rowsToInsert.Add(row);
                }
            }

            // Descriptions are inserted with isDescription true, so the filter lines are not
            // applied.
            FillTable(tableIn, rowsToInsert, true);
        }

        /// <summary>
        /// Imports every "*.exp" file in the job's source folder when the job is an import job.
        /// Each file is opened with the job password, and each data block is decoded, split into
        /// records and dispatched by block name to the matching importer, if the log was requested.
        /// Files that complete are renamed to "&lt;name&gt;.exp.imported".
        /// </summary>
        public void ImportFromLegacyFiles(selmcrmi.ImportExportSettings.ImpExpJob job, List<string> logsToImport, List<FilterLine> filterLines)
        {
            try
            {
                m_filterLines = filterLines;
                // set up default strings values
                LANDETROLog.LogInfo("Running job: {0}", job.JobType.ToString());
                foreach (var logInfo in logsToImport)
                {
                    LANDETROLog.LogInfo("Log to import: {0}", logInfo);
                }

                // Sets m_sourceFolder, which the file scan below reads.
                OpenFolders(job);

                // get table info
                if (job.JobType == selmcrmi.ImportExportSettings.JobType.Import)
                {
                    DTableInfo tableInfo = m_tableEvents.Info;
                    // Decryption is set up before any block is read, because the block importers
                    // check m_Anonymized.
                    if (job.DecryptAnonymizedData)
                    {
                        m_Anonymized = true;
                        EncryptionApi.InitializeAnonDecryption(selmcrmi.EncryptionSettings.ComposePasswords(job.Password1, job.Password2));
                    }
                    LANDETROLog.LogInfo("Getting file list");
                    Console.WriteLine("Getting files to process list! \n");
                    List<string> filesToProcess = new List<string>();
                    // Only the top level of the source folder is scanned.
                    filesToProcess.AddRange(Directory.GetFiles(m_sourceFolder, "*.exp"));
                    LANDETROLog.LogInfo("Processing {0} files", filesToProcess.Count);
                    Console.WriteLine("{0} files to proccess. \n", filesToProcess.Count);
                    if (filesToProcess.Count != 0)
                    {
                        foreach (var fileName in filesToProcess)
                        {
                            try
                            {
                                string fName = Path.GetFileName(fileName);
                                // Opened read-only with the job password; m_cf stays assigned to
                                // the last file opened.
                                m_cf = CFUtils.OpenFile(fileName, CFUtils.CFAccessMode.ReadOnly, job.Password);
                                int blockIndex = 0;
                                // The block count from the footer sets the progress step: with 4
                                // blocks, each block adds 25 percent.
                                int blocks = m_cf.Footer.BlocksInfos.Count;
                                int finishedTasks = 0;

                                // step
                                double step = 100.0 / blocks;
                                // Progress starts at 0 and grows by one step per block before the
                                // block is read.
                                double progressPercent = 0;
                                LANDETROLog.LogInfo("Processing file {0}", fileName);
                                Program.DisplayProgressInfo(blocks, 0, (int)progressPercent, "Import data", "Processing file: " + fName);
                                foreach (var block in m_cf.Footer.BlocksInfos)
                                {
                                    LANDETROLog.LogInfo("Processing block {0}", block.Name);
                                    progressPercent += step;
                                    finishedTasks++;
                                    try
                                    {
                                        // Blocks are read in footer order, so w3celfs and
                                        // extra-field blocks must come before w3celf_entries for
                                        // entry lookups to succeed.
                                        CFDataBlock tableData = m_cf.ReadDataBlock(blockIndex);
                                        // Block bytes are decoded as UTF-16 text before parsing.
                                        string data = m_encoding.GetString(tableData.Data);
                                        // Each record becomes a list of "column~;~value" strings.
                                        var records = ProcessDataBlock(data);
                                        Program.DisplayProgressInfo(blocks, finishedTasks, (int)progressPercent, "Processing block " + block.Name, "Processing " + records.Count + " " + block.Name);
                                        // Block names are compared in lower case. Unknown blocks,
                                        // and blocks whose log was not requested, are skipped.
                                        // Description blocks are imported whatever the list holds.
                                        switch (block.Name.ToLowerInvariant())
                                        {
                                            case "descriptions":
                                                if (records.Count > 0)
                                                {
                                                    this.ImportDescriptionsFromFile(m_tableDescriptions, records);
                                                }

                                                break;
                                            case "file_replication_events":
                                                if (records.Count > 0 && logsToImport.Contains("filereplication"))
                                                {
                                                    this.ImportFileReplicationEventsFromFile(m_tableEvents, records);
                                                }

                                                break;
                                            case "directory_events":
                                                if (records.Count > 0 && logsToImport.Contains("directory"))
                                                {
                                                    this.ImportDirectoryEventsFromFile(m_tableEvents, records);
                                                }

                                                break;
                                            case "custom_logs":
                                                if (records.Count > 0 && logsToImport.Contains("custom"))
                                                {
                                                    this.ImportCustomLogsFromFile(m_tableEvents, records);
                                                }

                                                break;
                                            case "application_events":
                                                if (records.Count > 0 && logsToImport.Contains("application"))
                                                {
                                                    this.ImportApplicationEventsFromFile(m_tableEvents, records);
                                                }

                                                break;
                                            case "events":
                                                if (records.Count > 0 && logsToImport.Contains("security"))
                                                {
                                                    this.ImportEventsFromFile(m_tableEvents, records);
                                                }

                                                break;
                                            case "sql_server_audit":
                                                if (records.Count > 0 && logsToImport.Contains("sql"))
                                                {
                                                    this.ImportSqlAuditFromFile(m_tableEvents, records);
                                                }

                                                break;
                                            case "oracle_audit":
                                                if (records.Count > 0 && logsToImport.Contains("oracle"))
                                                {
                                                    this.ImportOracleAuditFromFile(m_tableEvents, records);
                                                }

                                                break;
                                            case "system_events":
                                                if (records.Count > 0 && logsToImport.Contains("system"))
                                                {
                                                    this.ImportSystemEventsFromFile(m_tableEvents, records);
                                                }

                                                break;
                                            case "snmp_traps":
                                                if (records.Count > 0 && logsToImport.Contains("snmp"))
                                                {
                                                    this.ImportSnmpTrapsFromFile(m_tableEvents, records);
                                                }

                                                break;
                                            case "syslog_messages":
                                                if (records.Count > 0 && logsToImport.Contains("syslog"))
                                                {
                                                    this.ImportSyslogFromFile(m_tableEvents, records);
                                                }

                                                break;
                                            case "w3celfs":
                                                if (records.Count > 0 && logsToImport.Contains("text"))
                                                {
                                                    // This block only fills m_w3celfs; it writes no
                                                    // rows.
                                                    this.ImportW3CelfsFromFile(records);
                                                }

                                                break;
                                            case "w3celf_extra_fields":
                                                if (records.Count > 0 && logsToImport.Contains("text"))
                                                {
                                                    // This block only fills m_w3CMapForFiles; entries
                                                    // imported later read it.
                                                    this.ImportW3CelfsExtraFieldsFromFile(records);
                                                }

                                                break;
                                            case "w3celf_entries":
                                                if (records.Count > 0 && logsToImport.Contains("text"))
                                                {
                                                    // Entries read the W3C maps filled by earlier blocks
                                                    // in this file or by files processed earlier in the
                                                    // same run.
                                                    this.ImportW3CelfEntriesFromFile(m_tableEvents, records);
                                                }

                                                break;
                                            case "dns_events":
                                                if (records.Count > 0 && logsToImport.Contains("dns"))
                                                {
                                                    this.ImportDnsEventsFromFile(m_tableEvents, records);
                                                }

                                                break;

                                            default:
                                                break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LANDETROLog.LogError("Processing block {0} Error: {1}", block.Name, ex.Message);
                                        Program.DisplayProgressInfo(1, 1, 100, "Import failed!", "");
                                        Console.Write("Error when importing from legacy file {0}. \n", fileName);
                                        Console.Write(ex.Message);
                                        // Closes the file and returns without the rename, so the
                                        // file keeps its ".exp" name.
                                        m_cf.CloseFile();
                                        // The return leaves the whole method, so files after this
                                        // one are not processed in this call.
                                        return;
                                    }

                                    blockIndex++; // Read next block
                                }

                                // Reached only when every block of the file succeeded.
                                Program.DisplayProgressInfo(blocks, blocks, 100, "Import finished!", fName + " imported!");
                            }
                            catch (Exception e)
                            {
                                // A failure outside the block loop, such as opening the file,
                                // skips the close and rename below and moves on to the next file.
                                LANDETROLog.LogError(e.Message);
                                continue;
                            }

                            m_cf.CloseFile();
                            // The new name no longer matches "*.exp", so a later run skips the
                            // file.
                            File.Move(fileName, fileName + ".imported");
                        }
                    }
                    else
                    {
                        // Shown when the folder holds no "*.exp" files at all.
                        Console.WriteLine("There are no legacy files \".exp\" to process in {0} path! \n", m_sourceFolder);
                        Program.DisplayProgressInfo(1, 1, 100, "Import failed!", "");
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is printed; nothing is logged here.
                Console.Write(ex.Message);
            }
        }

        /// <summary>
        /// Stores "name~;~value" entries into rows[pos]. Ignored names are skipped, a name must be
        /// a key of m_nameMap, the second-stage map applies after it, surrounding quotes are
        /// stripped, and the text is converted to the target column's type. The try wraps the loop,
        /// so a failing entry stops the remaining entries of this row and logs the entry, the
        /// column and its type.
        /// </summary>
        private void ProcessStandardColumnsFromList(ref List<DRow> rows, ref List<string> list, IDTable table, int pos, bool fixUTCTime)
        {
            string splitSplitter = "~;~";
            string[] splitHeader = new string[2];
            DColInfo info = new DColInfo();
            string value = string.Empty;
            string columnNumber = string.Empty;
            string fieldName = string.Empty;
            string colName = string.Empty;
            try
            {
                // the record is complete, we should process the std tags
                foreach (var element in list)
                {
                    fieldName = element;
                    // An entry without "~;~" yields a single part, so reading part 1 throws and
                    // the catch handles it.
                    splitHeader = Regex.Split(element, splitSplitter);
                    // The ignored list is checked with the lower-cased name, and m_nameMap with
                    // the name as given.
                    if (!m_ignoredColumns.Contains(splitHeader[0].ToLowerInvariant()))
                    {
                        if (m_nameMap.ContainsKey(splitHeader[0]))
                        {
                            // apply any mandated value changes
                            colName = m_nameMap[splitHeader[0]];
                            if (m_sqlLegacyNameMap.ContainsKey(colName))
                            {
                                colName = m_sqlLegacyNameMap[colName];
                            }

                            // Only one pair of surrounding quotes is removed, and inner quotes
                            // stay.
                            value = this.SanitizeString(splitHeader[1]);
                            // A missing target column is added as a dynamic String column.
                            int colnumber = this.GetColumnNumber(colName);
                            columnNumber = colnumber.ToString();
                            info = this.GetColumnInfo(colnumber);
                            // The branch is chosen by the column's own name after mapping.
                            if (info.Name == "trap data")
                            {
                                // As in ProccessStandardColumns, the typed branches below do not
                                // overwrite the converted value.
                                rows[pos].SetValue("trap data", ConvertTrapDataFormat(value));
                            }
                            else if (info.Type == TypeCode.Int32)
                            {
                                int intValue;
                                // Text that does not parse as Int32 stores nothing.
                                if (int.TryParse(value, out intValue))
                                {
                                    rows[pos].SetValue(colName, ByteConverter.ToByteArray(intValue));
                                }
                            }
                            else if (info.Type == TypeCode.Byte)
                            {
                                if (value != null)
                                {
                                    // "isadmin" is normalized: "0" or empty becomes 0, anything
                                    // else becomes 1.
                                    if (colName == "isadmin")
                                    {
                                        if (value.ToString() == "0" || value.ToString() == "")
                                        {
                                            value = "0";
                                        }
                                        else
                                        {
                                            value = "1";
                                        }
                                    }

                                    // Empty text in any other byte column is stored as 0, and
                                    // values outside 0–255 store nothing.
                                    if (value.ToString() == "")
                                    {
                                        value = "0";
                                    }

                                    byte byteValue;
                                    if (byte.TryParse(value.ToString(), out byteValue))
                                    {
                                        rows[pos].SetValue(colName, ByteConverter.ToByteArray(byteValue));
                                    }
                                }
                            }
                            else if (info.Type == TypeCode.Int64)
                            {
                                long longValue;
                                if (long.TryParse(value, out longValue))
                                {
                                    rows[pos].SetValue(colName, ByteConverter.ToByteArray(longValue));
                                }
                            }
                            else if (info.Type == TypeCode.DateTime)
                            {
                                // Empty text leaves the date unset.
                                if (!string.IsNullOrEmpty(value))
                                {
                                    DateTime fixedValue;
                                    // When the text is not a date in the current culture, it is
                                    // read as comma-separated integers instead.
                                    if (!DateTime.TryParse(value, out fixedValue))
                                    {
                                        var arrayOfValues = value.Split(',');
                                        var intArray = new int[arrayOfValues.Length];
                                        // Every part except the last is parsed, and parts that
                                        // fail stay 0. With eight parts, the first seven give
                                        // year, month, day, hour, minute, second and millisecond.
                                        for (int i = 0; i < arrayOfValues.Length - 1; i++)
                                        {
                                            int iValue;
                                            if (int.TryParse(arrayOfValues[i], out iValue))
                                            {
                                                intArray[i] = iValue;
                                            }
                                        }

                                        // Fewer than seven parts, or zeros left in the month or
                                        // day slots, make this throw, which ends the row's
                                        // remaining entries through the catch.
                                        fixedValue = new DateTime(intArray[0], intArray[1], intArray[2], intArray[3], intArray[4], intArray[5], intArray[6]);
                                    }

                                    // The value is stored as a DateTime under the column's own
                                    // name.
                                    rows[pos].SetValue(info.Name, fixedValue);
                                }
                            }
                            else if (info.Type == TypeCode.String)
                            {
                                // Text columns store the sanitized value.
                                rows[pos].SetValue(colName, ByteConverter.ToByteArray(value.ToString()));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The logs show the raw entry, its split parts, the column number and the column
                // type, which is enough to find the failing value.
                LANDETROLog.LogError("LINE: {0}", fieldName);
                LANDETROLog.LogError("Line to insert is colname: {0} value: {1}", splitHeader[0], splitHeader[1]);
                LANDETROLog.LogError("Column number is: {0}", columnNumber);
                LANDETROLog.LogError("Column info name is: {0} and type is: {1}", info.Name, info.Type.ToString());
                LANDETROLog.LogError(ex.Message);
                Console.Write(ex.Message);
            }
        }
        /// <summary>
        /// Finds the "ext_tags" entry of a record and parses it like ProcessExtTags: each value may
        /// go to its hash-mapped name, to its SQL name when logName is "sql_server_audit", and to a
        /// numbered "field NN". Errors are printed, and values already stored stay.
        /// </summary>
        private void ProcessExtTagsFromList(ref List<string> list, int record, ref List<DRow> rowsToInsert, string logName)
        {

            int extraFields = 0;
            try
            {
                string[] splitHeader = new string[2];
                string ext_tags = string.Empty;
                string splitSplitter = "~;~";
                // Only the first "ext_tags" entry is used; a record without one leaves the text
                // empty and stores nothing.
                foreach (var element in list)
                {
                    splitHeader = Regex.Split(element, splitSplitter);
                    if (splitHeader[0].ToLowerInvariant().Equals("ext_tags"))
                    {
                        ext_tags = SanitizeString(splitHeader[1]);
                        break;
                    }
                }

                // the first pos is where the record is located, leave this as zero for the test
                int pos = (record - 1) % this.m_maxrecords;
                // Two or fewer characters left are treated as the end of the data.
                while (ext_tags.Length > 2)
                {
                    // Removing everything up to the first '@' tolerates any characters before the
                    // key.
                    ext_tags = ext_tags.Remove(0, ext_tags.IndexOf('@'));
                    ext_tags = ext_tags.Remove(0, 1);
                    string key = ext_tags.Substring(0, ext_tags.IndexOf('@'));
                    ext_tags = ext_tags.Remove(0, ext_tags.IndexOf('@') + 1);
                    string value = ext_tags.Substring(0, ext_tags.IndexOf("~" + key + "~%"));
                    // Removes the value, then "~", the key, "~" and one more character, as in
                    // ProcessExtTags.
                    ext_tags = ext_tags.Remove(0, ext_tags.IndexOf("~" + key + "~%") + 1 + key.Length + 1 + 1);

                    if (m_hashMap.ContainsKey(key))
                    {
                        this.TryAddItemToDRow(ref rowsToInsert, pos, m_hashMap[key], ref value);
                    }

                    // Callers pass an empty logName for the Windows logs, so the SQL map applies
                    // only to audit records.
                    if (logName == "sql_server_audit")
                    {
                        if (m_sqlExtTagsMap.ContainsKey(key))
                        {
                            this.TryAddItemToDRow(ref rowsToInsert, pos, m_sqlExtTagsMap[key], ref value);
                        }
                    }

                    // Numbers below 10 get a leading zero: a counter of 7 gives "field 07".
                    string fieldNumber = extraFields < 10 ? "field 0" : "field ";
                    if (this.TryAddItemToDRow(ref rowsToInsert, pos, fieldNumber + extraFields, ref value))
                    {
                        // only count extra tags that are true
                        extraFields++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is printed; the row is still inserted with whatever was stored.
                Console.Write(ex.Message);
            }
        }

        /// <summary>
        /// Finds the "sys_tags" entry and stores its values by position under the names in
        /// m_sysTagMap, using the five-character prefix and suffix arithmetic of ProcessSysTags.
        /// With anonymized data, a "computer" tag equal to the row's log name is replaced by the
        /// row's "monitored machine" value, with the same suppression rule as the v1 evt import.
        /// </summary>
        private void ProcessSysTagsFromList(ref List<string> list, int record, ref List<DRow> rowsToInsert)
        {
            string value = string.Empty;
            string[] splitHeader = new string[2];
            string sysTags = string.Empty;
            string splitSplitter = "~;~";
            int sysTagNumber = 0, start = 0, sys = 0;
            int pos = (record - 1) % this.m_maxrecords;
            int colnumber = 0;
            bool serializeSys = false;
            try
            {
                //need to determine machine name first
                foreach (var element in list)
                {
                    splitHeader = Regex.Split(element, splitSplitter);
                    if (splitHeader[0].ToLowerInvariant().Equals("sys_tags"))
                    {
                        sysTags = SanitizeString(splitHeader[1]);
                        break;
                    }
                }

                // A record without "sys_tags" leaves the text empty, and the loop does not run.
                while (start < sysTags.Length)
                {
                    start = start + 5;
                    value = sysTags.Substring(start, sysTags.IndexOf('~', start) - start);
                    // The substitution check runs only for anonymized imports and for positions on
                    // the anonymized list.
                    if (m_Anonymized && m_sysIndexesAnonymized.Contains(sys))
                    {
                        if ((string)m_sysTagMap[sys] == "computer")
                        {
                            // The log name is read from the row being built, which callers set
                            // before calling this method.
                            colnumber = this.GetColumnNumber("log name");
                            // The null check covers rows whose log name was never set, such as
                            // custom logs.
                            if (rowsToInsert[pos].Values[colnumber] != null && value.ToLowerInvariant() == ByteConverter.ToString((rowsToInsert[pos].Values[colnumber])).ToLowerInvariant())
                            {
                                serializeSys = true;
                                colnumber = this.GetColumnNumber("monitored machine");
                                // Takes whatever "monitored machine" holds after the standard
                                // columns were processed.
                                string fieldValue = ByteConverter.ToString(rowsToInsert[pos].Values[colnumber]);
                                this.TryAddItemToDRow(ref rowsToInsert, pos, (string)m_sysTagMap[sys], ref fieldValue);
                            }
                        }
                        else if (serializeSys == true && (string)m_sysTagMap[sys] != "user sid")
                        {
                            serializeSys = false;
                        }
                    }

                    // A tag is stored only while no substitution is in force.
                    if (!serializeSys)
                    {
                        this.TryAddItemToDRow(ref rowsToInsert, pos, (string)m_sysTagMap[sys], ref value);
                    }

                    sysTagNumber++;
                    sys++;
                    // Moves past the value and the five characters after it, to the next tag's
                    // prefix.
                    start = start + value.Length + 5;
                }
            }
            catch (Exception ex)
            {
                // Only the message is printed; tags stored before the error stay.
                Console.Write(ex.Message);
            }
        }

        private void ProcessW3cExtTagsFromList(ref List<string> list, int record, ref List<DRow> rowsToInsert)
        {
            string value = string.Empty;
            string field = string.Empty;
            try
            {
                string[] splitHeader = new string[2];
                string splitSplitter = "~;~";
                foreach (var element in list)
                {
                    splitHeader = Regex.Split(element, splitSplitter);
                    if (splitHeader[0].ToLowerInvariant().Equals("extra_fields"))
                    {
                        field = SanitizeString(splitHeader[1]);
                        break;
                    }
                }

                // the first pos is where the record is located, leave this as zero for the test
                int pos = (record - 1) % this.m_maxrecords;
                // Two or fewer characters left end the loop.
                while (field.Length > 2)
                {
                    field = field.Remove(0, 1);
                    string key = field.Substring(0, field.IndexOf('@'));
                    field = field.Remove(0, field.IndexOf('@') + 1);
                    value = field.Substring(0, field.IndexOf("~" + key + "~"));
                    // Removes the value, then "~", the key and "~".
                    field = field.Remove(0, field.IndexOf("~" + key + "~") + 1 + key.Length + 1);

                    // Ids that no extra-field block mapped are dropped.
                    if (m_w3CMapForFiles.ContainsKey(key))
                    {
                        switch (m_w3CMapForFiles[key])
                        {
                            case "session id":
                                // long.Parse throws on bad text, and the catch below ends parsing
                                // of this row's extra fields.
                                rowsToInsert[(record - 1) % m_maxrecords].SetValue(m_w3CMapForFiles[key], ByteConverter.ToByteArray(long.Parse(value)));
                                continue;
                            case "event id":
                                rowsToInsert[(record - 1) % m_maxrecords].SetValue(m_w3CMapForFiles[key], ByteConverter.ToByteArray(int.Parse(value)));
                                continue;
                            case "gmt time":
                                DateTime formatDateTime = DateTime.Parse(value);
                                // Shifted by the machine's UTC offset at import time (DateTime.Now
                                // minus DateTime.UtcNow). An offset of +2 hours turns 10:00 into
                                // 12:00, whatever offset applied when the entry was written.
                                var elapsedTime = DateTime.Now - DateTime.UtcNow;
                                formatDateTime = formatDateTime + elapsedTime;
                                // Hour, minute and second are kept on the fixed day, and
                                // milliseconds are dropped.
                                var formatTime = new DateTime(1980, 1, 1, formatDateTime.Hour, formatDateTime.Minute, formatDateTime.Second);
                                rowsToInsert[(record - 1) % m_maxrecords].SetValue("date", ByteConverter.ToByteArray(formatDateTime.Date));
                                rowsToInsert[(record - 1) % m_maxrecords].SetValue("time", ByteConverter.ToByteArray(formatTime));
                                continue;
                            default:
                                break;
                        }

                        // Other mapped keys go through the type rules of TryAddItemToDRow.
                        this.TryAddItemToDRow(ref rowsToInsert, pos, m_w3CMapForFiles[key], ref value);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            } 
        }

        /// <summary>
        /// Every record becomes a row, except a record whose description_id is in the table already
        /// or came earlier in the block, which is skipped, as is a record without one.
        /// </summary>
        private void ImportDescriptionsFromFile(IDTable table, List<List<string>> dataBlock)
        {
            // Each record in the block is a list of "column~;~value" entries produced by
            // ProcessDataBlock.
            Console.WriteLine("Started importing descriptions from file.");
            LANDETROLog.LogInfo("Started importing descriptions from file.");
            // Ids already in the table are loaded once per block.
            SortedSet<int> oldIds = GetUniqueIDs(table);
            List<DRow> rowsToInsert = new List<DRow>();
            string splitSplitter = "~;~";
            foreach (var record in dataBlock)
            {
                // Rows come from the descriptions table itself, not from the event pool.
                DRow row = table.NewRow();
                foreach (var element in record)
                {
                    string[] header = Regex.Split(element, splitSplitter);
                    switch (header[0].ToLowerInvariant())
                    {
                        case "description_id":
                            // continue here moves on to the record's next entry, so a known id
                            // simply leaves "description id" unset. Convert.ToInt32 throws on text
                            // that is not a number, and the exception reaches the block catch in
                            // ImportFromLegacyFiles.
                            if (oldIds.Contains(Convert.ToInt32(header[1])))
                            {
                                continue;
                            }
                            else
                            {
                                oldIds.Add(Convert.ToInt32(header[1]));
                            }

                            row.SetValue("description id", ByteConverter.ToByteArray(Convert.ToInt32(header[1])));
                            continue;
                        case "event_id":
                            row.SetValue("event id", ByteConverter.ToByteArray(Convert.ToInt32(header[1])));
                            continue;
                        case "description":
                            row.SetValue("description", ByteConverter.ToByteArray((header[1])));
                            continue;
                        case "source_hash":
                            row.SetValue("source hash", ByteConverter.ToByteArray(header[1]));
                            continue;
                        case "template":
                            row.SetValue("template", ByteConverter.ToByteArray(header[1]));
                            continue;
                        case "flags":
                            row.SetValue("flags", ByteConverter.ToByteArray(Convert.ToInt32(header[1])));
                            continue;
                        default:
                            continue;
                    }
                }

                // The remaining fields were still set, but a row without an id is dropped at this
                // point.
                if (row.GetValue("description id") != null)
                {
                    rowsToInsert.Add(row);
                }
            }

            if (rowsToInsert.Count > 0)
            {
                // All accepted rows go into one unfiltered insert.
                this.FillTable(table, rowsToInsert, rowsToInsert.Count, rowsToInsert.Count, true);
            }

            LANDETROLog.LogInfo("Finished importing descriptions from block contained in file.");
            Console.WriteLine("Finished importing descriptions from block contained in file. \n");
        }

        /// <summary>
        /// Imports one block of file replication records with the same per-record steps as the
        /// anonymized SQL branch: decryption when m_Anonymized is set, fixed log format and log
        /// name, standard columns, ext tags, then sys tags. Progress counts against the block's
        /// record count.
        /// </summary>
        private void ImportFileReplicationEventsFromFile(IDTable table, List<List<string>> dataBlock)
        {
            List<DRow> rowsToInsert = new List<DRow>();
            int record = 0;
            int numberOfRecords = dataBlock.Count;
            Console.WriteLine("Started importing file replication events.");
            LANDETROLog.LogInfo("Started importing file replication events events.");
            foreach (var row in dataBlock)
            {
                List<string> list = row;
                // Decryption uses the event field list.
                if (m_Anonymized)
                {
                    list = this.DecryptList(row, "events");
                }

                record++;
                // pos matches the list index because the list is cleared at each flush.
                var pos = (record - 1) % this.m_maxrecords;
                rowsToInsert.Add(this.CreateEventRow());
                rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                              // log format - windows
                rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("file replication"));                       // log name - file replication
                this.ProcessStandardColumnsFromList(ref rowsToInsert, ref list, table, pos, false);
                this.ProcessExtTagsFromList(ref list, record, ref rowsToInsert, "");
                this.ProcessSysTagsFromList(ref list, record, ref rowsToInsert);
                // Flushes at multiples of m_maxrecords within this block.
                if (record % this.m_maxrecords == 0)
                {
                    this.FillTable(table, rowsToInsert, record, numberOfRecords, false);
                    rowsToInsert.Clear();
                }
            }

            if (rowsToInsert.Count > 0)
            {
                this.FillTable(table, rowsToInsert, record, numberOfRecords, false);
            }

            LANDETROLog.LogInfo("Finished importing security events from block contained in file.");
            Console.WriteLine("Finished importing security events from block contained in file. \n");
        }

        /// <summary>
        /// Imports one block of directory records with log name "directory", using the same steps
        /// as the other Windows log blocks.
        /// </summary>
        private void ImportDirectoryEventsFromFile(IDTable table, List<List<string>> dataBlock)
        {
            List<DRow> rowsToInsert = new List<DRow>();
            int record = 0;
            int numberOfRecords = dataBlock.Count;
            Console.WriteLine("Started importing directory events from file.");
            LANDETROLog.LogInfo("Started importing directory events from file.");

            foreach (var row in dataBlock)
            {
                List<string> list = row;
                if (m_Anonymized)
                {
                    list = DecryptList(row, "events");
                }

                record++;
                var pos = (record - 1) % m_maxrecords;
                rowsToInsert.Add(CreateEventRow());
                rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                              // log format - windows
                rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("directory"));                              // log name - directory
                ProcessStandardColumnsFromList(ref rowsToInsert, ref list, table, pos, false);
                ProcessExtTagsFromList(ref list, record, ref rowsToInsert, "");
                ProcessSysTagsFromList(ref list, record, ref rowsToInsert);
                if (record % m_maxrecords == 0)
                {
                    FillTable(table, rowsToInsert, record, numberOfRecords, false);
                    rowsToInsert.Clear();
                }
            }

            if (rowsToInsert.Count > 0)
            {
                FillTable(table, rowsToInsert, record, numberOfRecords, false);
            }

            LANDETROLog.LogInfo("Finished importing directory events from block contained in file.");
            Console.WriteLine("Finished importing directory events from block contained in file. \n");
        }

        /// <summary>
        /// Imports one block of custom log records; only the "windows" log format is set, with no
        /// explicit log name.
        /// </summary>
        private void ImportCustomLogsFromFile(IDTable table, List<List<string>> dataBlock)
        {
            List<DRow> rowsToInsert = new List<DRow>();
            int record = 0;
            int numberOfRecords = dataBlock.Count;
            Console.WriteLine("Started importing custom logs.");
            LANDETROLog.LogInfo("Started importing custom logs.");
            foreach (var row in dataBlock)
            {
                List<string> list = row;
                if (m_Anonymized)
                {
                    list = DecryptList(row, "events");
                }

                record++;
                var pos = (record - 1) % m_maxrecords;
                rowsToInsert.Add(CreateEventRow());
                rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                              // log format - windows
                ProcessStandardColumnsFromList(ref rowsToInsert, ref list, table, pos, false);
                ProcessExtTagsFromList(ref list, record, ref rowsToInsert, "");
                ProcessSysTagsFromList(ref list, record, ref rowsToInsert);
                if (record % m_maxrecords == 0)
                {
                    FillTable(table, rowsToInsert, record, numberOfRecords, false);
                    rowsToInsert.Clear();
                }
            }

            if (rowsToInsert.Count > 0)
            {
                FillTable(table, rowsToInsert, record, numberOfRecords, false);
            }

            LANDETROLog.LogInfo("Finished importing custom logs from block contained in file.");
            Console.WriteLine("Finished importing custom logs from block contained in file. \n");
        }

        /// <summary>
        /// Imports one block of application records with log name "application".
        /// </summary>
        private void ImportApplicationEventsFromFile(IDTable table, List<List<string>> dataBlock)
        {
            List<DRow> rowsToInsert = new List<DRow>();
            int record = 0;
            int numberOfRecords = dataBlock.Count;
            Console.WriteLine("Started importing application events from file.");
            LANDETROLog.LogInfo("Started importing application events from file.");
            foreach (var row in dataBlock)
            {
                List<string> list = row;
                if (m_Anonymized)
                {
                    list = DecryptList(row, "events");
                }

                record++;
                var pos = (record - 1) % m_maxrecords;
                rowsToInsert.Add(CreateEventRow());
                rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                              // log format - windows
                rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("application"));                            // log name - application
                ProcessStandardColumnsFromList(ref rowsToInsert, ref list, table, pos, false);
                ProcessExtTagsFromList(ref list, record, ref rowsToInsert, "");
                ProcessSysTagsFromList(ref list, record, ref rowsToInsert);
                if (record % m_maxrecords == 0)
                {
                    FillTable(table, rowsToInsert, record, numberOfRecords, false);
                    rowsToInsert.Clear();
                }
            }

            if (rowsToInsert.Count > 0)
            {
                FillTable(table, rowsToInsert, record, numberOfRecords, false);
            }

            LANDETROLog.LogInfo("Finished importing application events from block contained in file.");
            Console.WriteLine("Finished importing application events from block contained in file. \n");
        }

        /// <summary>
        /// Imports one block of security records with log name "security". Unlike its sibling
        /// importers, it catches its own errors, so a failure prints the message and the unflushed
        /// rows of the current batch are not inserted.
        /// </summary>
        private void ImportEventsFromFile(IDTable table, List<List<string>> dataBlock)
        {
            List<DRow> rowsToInsert;
            int record = 0;
            int numberOfRecords = dataBlock.Count;
            Console.WriteLine("Started importing security events from file.");
            LANDETROLog.LogInfo("Started importing security events from file.");
            try
            {
                rowsToInsert = new List<DRow>();
                foreach (var row in dataBlock)
                {
                    List<string> list = row;
                    if (m_Anonymized)
                    {
                        list = DecryptList(row, "events");
                    }

                    record++;
                    var pos = (record - 1) % m_maxrecords;
                    rowsToInsert.Add(CreateEventRow());
                    rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                              // log format - windows
                    rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("security"));                               // log name - security
                    ProcessStandardColumnsFromList(ref rowsToInsert, ref list, table, pos, false);
                    ProcessExtTagsFromList(ref list, record, ref rowsToInsert, "");
                    ProcessSysTagsFromList(ref list, record, ref rowsToInsert);
                    if (record % m_maxrecords == 0)
                    {
                        FillTable(table, rowsToInsert, record, numberOfRecords, false);
                        rowsToInsert.Clear();
                    }
                }

                if (rowsToInsert.Count > 0)
                {
                    FillTable(table, rowsToInsert, record, numberOfRecords, false);
                }
            }
            catch (Exception e)
            {
                // Records before the last flush are already inserted, and the rest of the block is
                // abandoned.
                Console.Write(e.Message);
            }

            LANDETROLog.LogInfo("Finished importing security events from block contained in file.");
            Console.WriteLine("Finished importing security events from block contained in file. \n");
        }

        /// <summary>
        /// Imports one block of SQL audit records with log format "sql". Ext tags are parsed with
        /// "sql_server_audit", so the SQL map applies, and no sys tags are read.
        /// </summary>
        private void ImportSqlAuditFromFile(IDTable table, List<List<string>> dataBlock)
        {
            List<DRow> rowsToInsert = new List<DRow>();
            int record = 0;
            int numberOfRecords = dataBlock.Count;
            Console.WriteLine("Started importing sql audits from file.");
            LANDETROLog.LogInfo("Started importing sql audits from file.");
            foreach (var row in dataBlock)
            {
                List<string> list = row;
                if (m_Anonymized)
                {
                    list = DecryptList(row, "sql");
                }

                record++;
                var pos = (record - 1) % m_maxrecords;
                rowsToInsert.Add(CreateEventRow());
                rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("sql"));                                   // log format - sql
                ProcessStandardColumnsFromList(ref rowsToInsert, ref list, table, pos, false);
                // The table name selects m_sqlExtTagsMap inside ProcessExtTagsFromList.
                ProcessExtTagsFromList(ref list, record, ref rowsToInsert, "sql_server_audit");
                if (record % m_maxrecords == 0)
                { 
                    FillTable(table, rowsToInsert, record, numberOfRecords, false);
                    rowsToInsert.Clear();
                }
            }

            if (rowsToInsert.Count > 0)
            {
                FillTable(table, rowsToInsert, record, numberOfRecords, false);
            }

            LANDETROLog.LogInfo("Finished importing sql audits from block contained in file.");
            Console.WriteLine("Finished importing sql audits from block contained in file. \n");
        }

        /// <summary>
        /// Imports one block of oracle records. "time" is derived from the "timestamp" entry, read
        /// as comma-separated integers, and "action" is stored as text before the standard columns.
        /// Nothing here catches errors, so a bad timestamp ends the whole file through the block
        /// catch in ImportFromLegacyFiles.
        /// </summary>
        private void ImportOracleAuditFromFile(IDTable table, List<List<string>> dataBlock)
        {
            List<DRow> rowsToInsert = new List<DRow>();
            int record = 0;
            int numberOfRecords = dataBlock.Count;
            Console.WriteLine("Started importing oracle audits from file.");
            LANDETROLog.LogInfo("Started importing oracle audits from file.");
            string splitSplitter = "~;~";
            foreach (var row in dataBlock)
            {
                List<string> list = row;
                if (m_Anonymized)
                {
                    list = DecryptList(row, "oracle");
                }

                record++;
                var pos = (record - 1) % m_maxrecords;
                rowsToInsert.Add(CreateEventRow());
                rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("oracle"));                               // log format - oracle
                // processing start date and time
                var splitHeader = new string[2];
                string value = string.Empty;
                // The timestamp and action are looked up in the block's own entries.
                foreach (var element in row)
                {
                    splitHeader = Regex.Split(element, splitSplitter);
                    if (splitHeader[0].ToLowerInvariant().Equals("timestamp"))
                    {
                        value = SanitizeString(splitHeader[1]);
                        break;
                    }
                }

                // Same comma format as the date fallback in ProcessStandardColumnsFromList.
                var array = value.Split(',');
                var iValues = new int[array.Length];
                // The last part is never parsed, and parts that fail stay 0.
                for (int i = 0; i < array.Length - 1; i++)
                {
                    int iValue;
                    if (int.TryParse(array[i], out iValue))
                    {
                        iValues[i] = iValue;
                    }
                }

                // Needs at least seven parts and a valid month and day; otherwise the constructor
                // throws.
                var dateTimeValue = new DateTime(iValues[0], iValues[1], iValues[2], iValues[3], iValues[4], iValues[5], iValues[6]);
                // Only the time-of-day is kept, on the fixed day; this method sets no "date".
                var dateTime = new DateTime(1980, 1, 1, dateTimeValue.Hour, dateTimeValue.Minute, dateTimeValue.Second);
                rowsToInsert[pos].SetValue("time", ByteConverter.ToByteArray(dateTime));

                foreach (var element in row)
                {
                    splitHeader = Regex.Split(element, splitSplitter);
                    if (splitHeader[0].ToLowerInvariant().Equals("action"))
                    {
                        value = SanitizeString(splitHeader[1]);
                        break;
                    }
                }

                // If no "action" entry exists, value still holds the timestamp text at this point.
                rowsToInsert[pos].SetValue("action", ByteConverter.ToByteArray(value.ToString()));                                  // action           
                this.ProcessStandardColumnsFromList(ref rowsToInsert, ref list, table, pos, false);
                if (record % m_maxrecords == 0)
                {
                    FillTable(table, rowsToInsert, record, numberOfRecords, false);
                    rowsToInsert.Clear();
                }
            }

            if (rowsToInsert.Count > 0)
            {
                FillTable(table, rowsToInsert, record, numberOfRecords, false);
            }

            LANDETROLog.LogInfo("Finished importing oracle audits from block contained in file.");
            Console.WriteLine("Finished importing oracle audits from block contained in file. \n");
        }

        /// <summary>
        /// Imports one block of system records with log name "system".
        /// </summary>
        private void ImportSystemEventsFromFile(IDTable table, List<List<string>> dataBlock)
        {
            List<DRow> rowsToInsert = new List<DRow>();
            int record = 0;
            int numberOfRecords = dataBlock.Count;
            Console.WriteLine("Started importing system events from file.");
            LANDETROLog.LogInfo("Started importing system events from file.");
            foreach (var row in dataBlock)
            {
                List<string> list = row;
                if (m_Anonymized)
                {
                    list = DecryptList(row, "events");
                }

                record++;
                var pos = (record - 1) % m_maxrecords;
                rowsToInsert.Add(CreateEventRow());
                rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                     // log format - windows
                rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("system"));                         // log name - system
                ProcessStandardColumnsFromList(ref rowsToInsert, ref list, table, pos, false);
                ProcessExtTagsFromList(ref list, record, ref rowsToInsert, "");
                ProcessSysTagsFromList(ref list, record, ref rowsToInsert);
                if (record % m_maxrecords == 0)
                {
                    FillTable(table, rowsToInsert, record, numberOfRecords, false);
                    rowsToInsert.Clear();
                }
            }

            if (rowsToInsert.Count > 0)
            {
                FillTable(table, rowsToInsert, record, numberOfRecords, false);
            }

            Console.WriteLine("Started importing system events from block contained in file.");
            LANDETROLog.LogInfo("Started importing system events from block contained in file.");
        }

        /// <summary>
        /// Imports one block of SNMP trap records with log format "snmp". There is no decryption
        /// step; trap data is reformatted inside ProcessStandardColumnsFromList.
        /// </summary>
        private void ImportSnmpTrapsFromFile(IDTable table, List<List<string>> dataBlock)
        {
            List<DRow> rowsToInsert = new List<DRow>();
            int record = 0;
            int numberOfRecords = dataBlock.Count;
            Console.WriteLine("Started importing SNMP traps from file.");
            LANDETROLog.LogInfo("Started importing SNMP traps from file.");
            foreach (var row in dataBlock)
            {
                List<string> list = row;
                DRow rowToInsert = CreateEventRow();
                record++;
                var pos = (record - 1) % m_maxrecords;
                // This pooled row is the one added to the batch and filled.
                rowsToInsert.Add(CreateEventRow());
                rowsToInsert[(record - 1) % this.m_maxrecords].SetValue("log format", ByteConverter.ToByteArray("snmp"));              // log format - snmp
                ProcessStandardColumnsFromList(ref rowsToInsert, ref list, table, pos, false);
                if (record % this.m_maxrecords == 0)
                {
                    FillTable(table, rowsToInsert, record, numberOfRecords, false);
                    rowsToInsert.Clear();
                }
            }

            if (rowsToInsert.Count > 0)
            {
                FillTable(table, rowsToInsert, record, numberOfRecords, false);
            }

            LANDETROLog.LogInfo("Finished importing SNMP traps from block contained in file.");
            Console.WriteLine("Finished importing SNMP traps from block contained in file. \n");
        }

        /// <summary>
        /// Imports one block of syslog records with log format "syslog", with no decryption and no
        /// tag parsing.
        /// </summary>
        private void ImportSyslogFromFile(IDTable table, List<List<string>> dataBlock)
        {
            List<DRow> rowsToInsert = new List<DRow>();
            int record = 0;
            int numberOfRecords = dataBlock.Count;
            Console.WriteLine("Started importing syslogs from file.");
            LANDETROLog.LogInfo("Started importing syslogs from file.");
            foreach (var row in dataBlock)
            {
                List<string> list = row;
                DRow rowToInsert = CreateEventRow();
                record++;
                var pos = (record - 1) % m_maxrecords;
                rowsToInsert.Add(CreateEventRow());
                rowsToInsert[(record - 1) % this.m_maxrecords].SetValue("log format", ByteConverter.ToByteArray("syslog"));            // log format - syslog
                ProcessStandardColumnsFromList(ref rowsToInsert, ref list, table, pos, false);
                if (record % this.m_maxrecords == 0)
                {
                    FillTable(table, rowsToInsert, record, numberOfRecords, false);
                    rowsToInsert.Clear();
                }
            }

            if (rowsToInsert.Count > 0)
            {
                FillTable(table, rowsToInsert, record, numberOfRecords, false);
            }

            LANDETROLog.LogInfo("Finished importing syslogs from block contained in file.");
            Console.WriteLine("Finished importing syslogs from block contained in file. \n");
        }

        /// <summary>
        /// Fills m_w3celfs from a "w3celfs" block, one entry per w3celf_id. The first record for an
        /// id wins. Errors are logged and stop the rest of the block.
        /// </summary>
        private void ImportW3CelfsFromFile(List<List<string>> dataBlock)
        {
            string[] splitHeader = new string[2];
            string colName = string.Empty;
            string value = string.Empty;
            string splitSplitter = "~;~";
            try
            {
                foreach (var record in dataBlock)
                {
                    // A new object for each record keeps map entries separate.
                    m_w3cTags = new W3CTags();
                    foreach (var element in record)
                    {
                        splitHeader = Regex.Split(element, splitSplitter);
                        if (splitHeader[0].ToLowerInvariant().Equals("w3celf_id"))
                        {
                            value = SanitizeString(splitHeader[1]);
                        }

                        if (splitHeader[0].ToLowerInvariant().Equals("version"))
                        {
                            m_w3cTags.Version = SanitizeString(splitHeader[1]);
                        }

                        if (splitHeader[0].ToLowerInvariant().Equals("software"))
                        {
                            m_w3cTags.Software = SanitizeString(splitHeader[1]);
                        }

                        if (splitHeader[0].ToLowerInvariant().Equals("file_name"))
                        {
                            m_w3cTags.FileName = SanitizeString(splitHeader[1]);
                            // Doubled backslashes in file names are collapsed, so a path written
                            // with two backslashes between folders ends up with one.
                            if (m_w3cTags.FileName.Contains("\\\\"))
                            {
                                m_w3cTags.FileName = m_w3cTags.FileName.Replace("\\\\", "\\");
                            }
                        }
                    }

                    // An existing id keeps its first entry.
                    if (!m_w3celfs.ContainsKey(value))
                    {
                        m_w3celfs.Add(value, m_w3cTags);
                    }
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
                Console.WriteLine("Import of text logs failed, please see debug logs for details.");
            }
        }

        /// <summary>
        /// Fills m_w3CMapForFiles from a "w3celf_extra_fields" block, renaming "computer" to
        /// "source device" and "event-id" to "event id". Other names map to themselves, and a later
        /// record with the same id overwrites an earlier one.
        /// </summary>
        private void ImportW3CelfsExtraFieldsFromFile(List<List<string>> dataBlock)
        {
            string[] splitHeader = new string[2];
            string fieldName = string.Empty;
            string fieldId = string.Empty;
            string userFriendlyName = string.Empty;
            string splitSplitter = "~;~";
            try
            {
                foreach (var record in dataBlock)
                {
                    foreach (var element in record)
                    {
                        splitHeader = Regex.Split(element, splitSplitter);
                        if (splitHeader[0].ToLowerInvariant().Equals("field_name"))
                        {
                            fieldName = SanitizeString(splitHeader[1]);
                        }

                        if (splitHeader[0].ToLowerInvariant().Equals("field_id"))
                        {
                            fieldId = SanitizeString(splitHeader[1]);
                        }
                    }

                    // The match is exact and case-sensitive, so other spellings keep their own
                    // names.
                    switch (fieldName)
                    {
                        case "computer":
                            m_w3CMapForFiles[fieldId] = "source device";
                            continue;
                        case "event-id":
                            m_w3CMapForFiles[fieldId] = "event id";
                            continue;
                        case "action":
                            m_w3CMapForFiles[fieldId] = "action";
                            continue;
                        default:
                            m_w3CMapForFiles[fieldId] = fieldName;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
            }
        }

        /// <summary>
        /// Imports one block of W3C entries with log format "text" and log name "w3c". Each record
        /// whose w3celf_id is in m_w3celfs gets "version", "software" and "file name" entries
        /// appended before parsing. Extra fields are mapped through m_w3CMapForFiles. The try
        /// covers the whole block, so a failure prints the message and leaves the unflushed rows
        /// out.
        /// </summary>
        private void ImportW3CelfEntriesFromFile(IDTable table, List<List<string>> dataBlock)
        {
            List<DRow> rowsToInsert = new List<DRow>();
            int numberOfRecords = dataBlock.Count;
            int record = 0;
            Console.WriteLine("Started importing text logs logs from file.");
            LANDETROLog.LogInfo("Started importing text logs logs from file.");
            string splitSplitter = "~;~";
            string[] headerSplit = new string[2];
            string w3cid = string.Empty;
            try
            {
                foreach (var row in dataBlock)
                {
                    // Scans each record for its w3celf_id; the first matching id adds the tags and
                    // ends the scan.
                    foreach (var element in row)
                    {
                        headerSplit = Regex.Split(element, splitSplitter);
                        if (headerSplit[0].ToLowerInvariant().Equals("w3celf_id"))
                        {
                            headerSplit[1] = this.SanitizeString(headerSplit[1]);
                            if (m_w3celfs.ContainsKey(headerSplit[1]))
                            {
                                // The entries are appended to the block's own record list, in the
                                // same "name~;~value" form.
                                row.Add("version" + "~;~" + m_w3celfs[headerSplit[1]].Version);
                                row.Add("software" + "~;~" + m_w3celfs[headerSplit[1]].Software);
                                row.Add("file name" + "~;~" + m_w3celfs[headerSplit[1]].FileName);
                                break;
                            }
                        }
                    }

                    List<string> list = row;
                    record++;
                    var pos = (record - 1) % this.m_maxrecords;
                    rowsToInsert.Add(CreateEventRow());
                    rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("text"));                  // log format - text
                    rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("w3c"));                    // log name - w3c
                    // The appended tags are stored through m_nameMap like any other entry.
                    ProcessStandardColumnsFromList(ref rowsToInsert, ref list, table, pos, true);
                    // Extra fields are parsed after the standard columns, so they overwrite
                    // same-named values.
                    ProcessW3cExtTagsFromList(ref list, record, ref rowsToInsert);
                    if (record % m_maxrecords == 0)
                    {
                        FillTable(table, rowsToInsert, record, numberOfRecords, false);
                        rowsToInsert.Clear();
                    }
                }

                if (rowsToInsert.Count > 0)
                {
                    FillTable(table, rowsToInsert, record, numberOfRecords, false);
                }

                LANDETROLog.LogInfo("Finished importing text logs logs from block contained in file.");
                Console.WriteLine("Finished importing text logs logs from block contained in file. \n");
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
            }
        }

        /// <summary>
        /// Imports one block of DNS records with log name "dns", including sys tags.
        /// </summary>
        private void ImportDnsEventsFromFile(IDTable table, List<List<string>> dataBlock)
        {
            List<DRow> rowsToInsert = new List<DRow>();
            int record = 0;
            int numberOfRecords = dataBlock.Count;
            Console.WriteLine("Started importing DNS events from file.");
            LANDETROLog.LogInfo("Started importing DNS events from file.");
            foreach (var row in dataBlock)
            {
                List<string> list = row;
                if (m_Anonymized)
                {
                    list = DecryptList(row, "events");
                }

                record++;
                var pos = (record - 1) % this.m_maxrecords;
                rowsToInsert.Add(CreateEventRow());
                rowsToInsert[pos].SetValue("log format", ByteConverter.ToByteArray("windows"));                              // log format - windows
                rowsToInsert[pos].SetValue("log name", ByteConverter.ToByteArray("dns"));                                    // log name - dns
                ProcessStandardColumnsFromList(ref rowsToInsert, ref list, table, pos, false);
                ProcessExtTagsFromList(ref list, record, ref rowsToInsert, "");
                ProcessSysTagsFromList(ref list, record, ref rowsToInsert);
                if (record % m_maxrecords == 0)
                {
                    FillTable(table, rowsToInsert, record, numberOfRecords, false);
                    rowsToInsert.Clear();
                }
            }

            if (rowsToInsert.Count > 0)
            {
                FillTable(table, rowsToInsert, record, numberOfRecords, false);
            }

            LANDETROLog.LogInfo("Finished importing DNS events block contained in file.");
            Console.WriteLine("Finished importing DNS events block contained in file. \n");
        }

        /// <summary>
        /// Decrypts one record's "name~;~value" entries. The record is returned unchanged when it
        /// has no "anon_fields" entry, when that entry is empty, or when bit 0 of its number is
        /// clear. Otherwise every entry is rebuilt with quotes stripped: named fields on the list
        /// chosen by tableName are decrypted, ext and rel ext tags are decrypted at the positions
        /// from the bitmask, and sys tags at the fixed sys positions. Any exception returns the
        /// input record.
        /// </summary>
        private List<string> DecryptList(List<string> list, string tableName)
        {
            List<int> anonCols = new List<int>();
            List<string> returnedList = new List<string>();
            var splitHeader = new string[2];
            string colName = string.Empty;
            string value = string.Empty;
            string splitSplitter = "~;~";
            bool hasAnon = false;
            try
            {
                // The first pass only reads the bitmask.
                foreach (var element in list)
                {
                    splitHeader = Regex.Split(element, splitSplitter);
                    if (splitHeader[0].ToLowerInvariant().Equals("anon_fields"))
                    {
                        hasAnon = true;
                        // Empty text means no field in this record is encrypted.
                        if (SanitizeString(splitHeader[1]) == "")
                        {
                            return list;
                        }

                        long fieldBit;
                        // A value that is not a number stops the search with no positions, but
                        // decryption of named fields still runs.
                        if (!long.TryParse(SanitizeString(splitHeader[1]), out fieldBit))
                        {
                            break;
                        }

                        // Bit 0 marks the record as anonymized; for 2561 (1 + 512 + 2048) it is
                        // set.
                        if ((fieldBit & 1) != 1)
                        {
                            return list;
                        }

                        // The positions come from bits 9 and up of the mask.
                        anonCols = this.BitFieldToIndexesList(fieldBit);
                        break;
                    }
                }

                // Records without the column are left as they are.
                if (!hasAnon)
                {
                    return list;
                }

                // The second pass rebuilds every entry, decrypting where required.
                foreach (var element in list)
                {
                    splitHeader = Regex.Split(element, splitSplitter);
                    colName = SanitizeString(splitHeader[0]);
                    value = SanitizeString(splitHeader[1]);
                    if (!string.IsNullOrEmpty(value))
                    {
                        // "events" is tested first, so a table name containing both "events" and
                        // "sql" uses the event list.
                        if (tableName.Contains("events"))
                        {
                            if (m_evtFieldsAnonymized.Contains(SanitizeString(colName.ToLowerInvariant())))
                            {
                                value = EncryptionApi.DecryptStringForAnon(value);
                            }
                        }
                        else if (tableName.Contains("sql"))
                        {
                            if (m_sqlFieldsAnonymized.Contains(SanitizeString(colName.ToLowerInvariant())))
                            {
                                value = EncryptionApi.DecryptStringForAnon(value);
                            }
                        }
                        else if (tableName.Contains("oracle"))
                        {
                            if (m_oracleFieldsAnonymized.Contains(SanitizeString(colName.ToLowerInvariant())))
                            {
                                value = EncryptionApi.DecryptStringForAnon(value);
                            }
                        }

                        // Tag strings are decrypted per entry, on top of any named-field
                        // decryption above.
                        if (colName.ToLowerInvariant() == "ext_tags")
                        {
                            value = this.DecryptExtraField(value, anonCols);
                        }
                        else if (colName.ToLowerInvariant() == "rel_ext_tags")
                        {
                            value = this.DecryptExtraField(value, anonCols);
                        }
                        else if (colName.ToLowerInvariant() == "sys_tags")
                        {
                            value = this.DecryptSysTagField(value, anonCols);
                        }
                    }

                    // The rebuilt entry drops surrounding quotes from both name and value.
                    returnedList.Add(colName + "~;~" + value);
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogError(e.Message);
                // On error the caller gets the original, still encrypted record back.
                return list;
            }

            return returnedList;
        }

        /// <summary>
        /// Turns a bitmask into positions, reading bits 9 and up. On a little-endian machine, bit i
        /// of the array is the 2^i bit of the value, so 2561 (bits 0, 9 and 11) gives [0, 2]. Bits
        /// 1 to 8 are not read.
        /// </summary>
        private List<int> BitFieldToIndexesList(long bitField)
        {
            // GetBytes of a long gives 8 bytes, so the array has 64 bits and positions run from 0
            // to 54.
            BitArray bArray = new BitArray(BitConverter.GetBytes(bitField));
            List<int> indexes = new List<int>();
            for (int i = 9; i < bArray.Length; i++)
            {
                if (bArray[i])
                {
                    indexes.Add(i - 9);
                }
            }

            return indexes;
        }

        private string DecryptExtraField(string field, List<int> indexes)
        {
            if (string.IsNullOrEmpty(field))
            {
                return field;
            }

            string decryptedField = "";
            string fieldFailback = field;
            try
            {
                int fieldNumber = 0;
                // Entries are consumed from the front until the text is empty.
                while (field.Length > 0)
                {
                    decryptedField = decryptedField + "%@";
                    // The two characters before each key are dropped and rebuilt as "%@".
                    field = field.Remove(0, 2);
                    int index;
                    string key;
                    index = field.IndexOf('@');
                    key = field.Substring(0, index);
                    field = field.Remove(0, index + 1);
                    decryptedField = decryptedField + key + "@";
                    key = "~" + key + "~";
                    index = field.IndexOf(key);
                    string value = field.Substring(0, index);
                    // Removes the value, then "~key~" and one more character.
                    field = field.Remove(0, index + key.Length + 1);
                    // Positions are counted over every entry, encrypted or not.
                    if (indexes.Contains(fieldNumber))
                    {
                        value = EncryptionApi.DecryptStringForAnon(value);
                    }

                    // Each rebuilt entry ends with "%", whatever character followed it in the
                    // input.
                    decryptedField = decryptedField + value + key + "%";
                    fieldNumber++;
                }
            }
            catch (Exception)
            {
                // On failure nothing partial is returned; the whole original string comes back.
                return fieldFailback;
            }

            return decryptedField;
        }

        /// <summary>
        /// Same rebuild as DecryptExtraField, but the decrypted positions come from
        /// m_sysIndexesAnonymized, the fixed sys tag positions, rather than from the record's
        /// bitmask.
        /// </summary>
        private string DecryptSysTagField(string field, List<int> indexes)
        {
            if (string.IsNullOrEmpty(field))
            {
                return field;
            }

            string decryptedField = "";
            string fieldFailback = field;
            try
            {
                int fieldNumber = 0;
                while (field.Length > 0)
                {
                    decryptedField = decryptedField + "%@";
                    field = field.Remove(0, 2);
                    int index;
                    string key;
                    index = field.IndexOf('@');
                    key = field.Substring(0, index);
                    field = field.Remove(0, index + 1);
                    decryptedField = decryptedField + key + "@";
                    key = "~" + key + "~";
                    index = field.IndexOf(key);
                    string value = field.Substring(0, index);
                    field = field.Remove(0, index + key.Length + 1);
                    // The fixed sys positions decide which values are decrypted.
                    if (m_sysIndexesAnonymized.Contains(fieldNumber))
                    {
                        value = EncryptionApi.DecryptStringForAnon(value);
                    }

                    decryptedField = decryptedField + value + key + "%";
                    fieldNumber++;
                }
            }
            catch (Exception)
            {
                return fieldFailback;
            }

            return decryptedField;
        }
        /*
         * Last pass string sanitization at data pipe level
         */
        private string SanitizeString(string stringToSanitize)
        {
            // Removes one pair of surrounding double quotes: "\"abc\"" becomes abc, while "ab\"c"
            // and the empty string pass through unchanged.
            if (stringToSanitize.StartsWith("\"") && stringToSanitize.EndsWith("\""))
            {
                stringToSanitize = stringToSanitize.Remove(0, 1);
                stringToSanitize = stringToSanitize.Remove(stringToSanitize.Length - 1, 1);
            }

            return stringToSanitize;
        }

        /// <summary>
        /// Static copy of SanitizeString with the same behaviour.
        /// </summary>
        private static string SanitizeStrings(string stringToSanitize)
        {
            if (stringToSanitize.StartsWith("\"") && stringToSanitize.EndsWith("\""))
            {
                stringToSanitize = stringToSanitize.Remove(0, 1);
                stringToSanitize = stringToSanitize.Remove(stringToSanitize.Length - 1, 1);
            }

            return stringToSanitize;
        }

        /// <summary>
        /// Parses one decoded data block into records. The part before the first "~;~" holds the
        /// column header and the part after it holds the rows. Each row is split on ';' honoring
        /// quoted tokens, and a row whose token count differs from the column count is dropped.
        /// Each kept record is a list of "column~;~unescaped value" strings in header order.
        /// </summary>
        public static List<List<string>> ProcessDataBlock(string data)
        {
            string[] columns, values;
            string dataSplitter = "~;~";
            List<List<string>> recordsToReturn = new List<List<string>>();
            List<string> record;
            // Only the first two parts are used, so a "~;~" inside the row data would cut the rows
            // short.
            string[] dataBlock = Regex.Split(data, dataSplitter);
            columns = GetColumnHeader(dataBlock[0]);
            values = GetRowData(dataBlock[1]);
            foreach (string value in values)
            {
                // SplitEx keeps quoted text, including any semicolons in it, as one token.
                var tokens = SplitEx(value, ';').ToArray();
                // Rows with a mismatched token count are dropped.
                if (tokens.Length == columns.Length)
                {
                    record = new List<string>();
                    for (int i = 0; i <= columns.Length - 1; i++)
                    {
                        // Tokens are unescaped here, after splitting, so escaped quotes did not
                        // end a token early.
                        record.Add(columns[i] + "~;~" + UnescapeString(tokens[i]));
                    }

                    recordsToReturn.Add(record);
                }
            }

            return recordsToReturn;
        }

        /// <summary>
        /// Extracts column names from a header split on ';'. A first part containing "cols:" and a
        /// second part containing "bookmark," are blanked, empty parts are dropped, and each name
        /// is cut at its first ','. For "cols:N;bookmark,int;name,str;id,int" the result is
        /// ["name", "id"].
        /// </summary>
        public static string[] GetColumnHeader(string columnData)
        {
            char[] delim = new[] { ';' };
            int index = -1;
            // The header must have at least two parts, since the second is read unconditionally.
            string[] cols = columnData.Split(delim);
            if (cols[0].Contains("cols:"))
            {
                cols[0] = "";
            }

            if (cols[1].Contains("bookmark,"))
            {
                cols[1] = "";
            }

            // Removes the blanked and any empty parts.
            var newCols = (from element in cols where element != "" select element).ToArray();
            for (int i = 0; i <= newCols.Length - 1; i++)
            {
                // Text after the first comma of each part is dropped.
                index = newCols[i].IndexOf(',');
                if (index != -1)
                {
                    newCols[i] = newCols[i].Substring(0, index);
                }
            }

            return newCols;
        }

        /// <summary>
        /// Splits row data into row strings. Text before "rows:&lt;digits&gt;" is dropped, and the
        /// rest is split on ";r:&lt;digits&gt;,". For "rows:2;r:0,a;b;r:1,c;d" the result is
        /// ["a;b", "c;d"].
        /// </summary>
        public static string[] GetRowData(string rowData)
        {
            string rowsRegex = @"rows:\d+";
            string rowRegex = @";r:\d+,";
            // The text must contain "rows:" followed by digits, or part 1 does not exist.
            string[] literalData = Regex.Split(rowData, rowsRegex);
            // The first split piece is empty when the data starts with a row marker, and it is
            // removed below.
            string[] rows = Regex.Split(literalData[1], rowRegex);
            return (from element in rows where element != "" select element).ToArray();
        }

        /// <summary>
        /// Copies the source and destination folder paths from the job when their location type is
        /// Folder. Errors are logged, and the method returns true in every path.
        /// </summary>
        private static bool OpenFolders(selmcrmi.ImportExportSettings.ImpExpJob job)
        {
            bool isOk = true;
            try
            {
                // open source folder
                if (job.SourceLocType == selmcrmi.ImportExportSettings.LocationType.Folder)
                {
                    m_sourceFolder = job.SourceLocation.LocationName;
                }

                // destination source folder
                if (job.DestinationLocType == selmcrmi.ImportExportSettings.LocationType.Folder)
                {
                    m_destinationFolder = job.DestinationLocation.LocationName;
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogError("Unexpected exception: {0}", e.Message);
            }

            return isOk;
        }

        /// <summary>
        /// Delegates the lookup of table information by name to DbStructureInfo.
        /// </summary>
        private static selmcrmi.DbStructure.LogTableInfo GetTableInfo(string tableName)
        {
            return selmcrmi.DbStructure.DbStructureInfo.GetLogTableInfoByName(tableName);
        }

        /// <summary>
        /// Adds a query for the filter lines on a table, runs it and returns the number of matching
        /// rows, giving the query id back for paging. When the query cannot be added it prints a
        /// message about anonymized fields and returns -1 with the error code set; a negative
        /// result count is returned as an error code with -1.
        /// </summary>
        public long GetDTableRowCount(IDTable dTable, List<FilterLine> filterLines, out string currentQueryID, out int errorCode)
        {
            currentQueryID = string.Empty;
            errorCode = 0;

            string errorMessage;

            // A null filter list, as passed for descriptions, selects every row.
            currentQueryID = DLibAPI.TableAddQuery(dTable, filterLines, null, out errorCode, out errorMessage, EvaluationPolicy.EvalOverNoscopedIndexEntries, QueryCompileMode.Simple);

            if (errorCode != 0)
            {
                Console.WriteLine("Export failed. Query on anonymized fields is not allowed!");
                LANDETROLog.LogError("Add query failed: error code = {0}, error message = {1}", errorCode.ToString(), errorMessage);
                return -1;
            }

            dTable.RunQuery(currentQueryID, true);
            // The count is cast to int before being widened back to long.
            long rowCount = (int)dTable.QueryGetResultsCount(currentQueryID);

            // A negative count is treated as the run's error code.
            if (rowCount < 0)
            {
                errorCode = (int)rowCount;
                Console.Write("Run query failed: error code = {0}", rowCount.ToString());
                LANDETROLog.LogError("Run query failed: error code = {0}", rowCount.ToString());
                return -1;
            }

            return rowCount;
        }

        /// <summary>
        /// Writes the filtered events and all descriptions to a binary file: an Int32 format
        /// number, an Int64 record total, then for each batch the table name, an Int32 length and
        /// the compressed rows. Descriptions are written before events. Optionally the exported
        /// events are marked deleted. Returns 0 on success, the first nonzero code on failure (the
        /// file is deleted), or -2 on an exception.
        /// </summary>
        public int ExportToFile(string path, string sourceEncPass, string destinationEncPass, bool isEncrypted, bool isAnonymized, List<FilterLine> filterLines, bool deleteExportedEvents)
        {
            try
            {
                m_filterLines = filterLines;
                Stream stream;
                BinaryWriter writeBinary;
                IDBase dbase = null;
                double totalTasks = 0;
                int maxRecordsToInsert = m_maxrecords;
                long totalRecords = 0; // records count to export = events count + descriptions count
                int progressPercent = 0;
                int finishedTasks = 0;
                long currentRow = 0;
                long eventCount = 0;
                long descriptionCount = 0;
                double insertPercent = 0;
                // For an encrypted source, the database is reopened with its password and replaces
                // m_database for later calls too.
                if (isEncrypted)
                {
                    DLibMUtils.OpenDLibv2(DBaseConnections.MainFileStorage.Path, DBaseConnections.MainFileStorage.DbName, sourceEncPass, out dbase, true);
                    m_database = dbase;
                }

                IDTable tableEvents = m_database.GetTable("events");
                IDTable tableDescriptions = m_database.GetTable("descriptions");
                // FileMode.Create overwrites an existing file at the path.
                stream = new FileStream(path, FileMode.Create);
                // With a destination password, the file bytes are written through an
                // EncryptedStream, and ImportFromFile needs the same password to read them.
                if (!String.IsNullOrEmpty(destinationEncPass))
                {
                    stream = new EncryptedStream(stream, destinationEncPass);
                }

                // get number of events with query
                string eventQueryID;
                int errCode;
                // Events are counted through a query built from the filter lines; the same query
                // id is used for paging and deletion.
                eventCount = this.GetDTableRowCount(tableEvents, m_filterLines, out eventQueryID, out errCode);
                if (errCode != 0)
                {
                    stream.Close();
                    File.Delete(path);
                    return errCode;
                }

                string descriptionQueryID;
                // Descriptions are exported without filters.
                descriptionCount = this.GetDTableRowCount(tableDescriptions, null, out descriptionQueryID, out errCode);
                if (errCode != 0)
                {
                    stream.Close();
                    File.Delete(path);
                    return errCode;
                }

                totalRecords = eventCount + descriptionCount;
                // 2500 records give ceil(2.5) = 3 tasks, and each task adds 100/3, about 33.3
                // percent.
                totalTasks = (double)totalRecords / (double)maxRecordsToInsert;
                totalTasks = Math.Ceiling(totalTasks);
                insertPercent = (double)100 / totalTasks;
                writeBinary = new BinaryWriter(stream);
                // The header that ImportFromFile checks before reading anything else.
                writeBinary.Write(m_RWToFileVersionNo);
                // ImportFromFile reads this total back and stops once that many rows have been
                // inserted.
                writeBinary.Write(totalRecords);
                if (descriptionCount > 0)
                {
                    Console.WriteLine("Export descriptions to file: {0}", path);
                    LANDETROLog.LogInfo("Export descriptions to file: {0}", path);
                    // The progress counters are passed by value, so ExportEvents starts its own
                    // task count from zero.
                    errCode = this.ExportDescriptions(tableDescriptions, writeBinary, isAnonymized, maxRecordsToInsert, totalTasks, progressPercent, finishedTasks, insertPercent, currentRow, totalRecords, descriptionCount, descriptionQueryID);
                    if (errCode != 0)
                    {
                        Console.WriteLine("Export will be rolled back due to export descriptions error.");
                        LANDETROLog.LogWarning("Export will be rolled back due to export descriptions error.");

                        // Export failed, rollback.
                        stream.Close();
                        File.Delete(path);
                        return errCode;
                    }
                }
                else
                {
                    Console.WriteLine("Skipping descriptions.");
                    LANDETROLog.LogInfo("Skipping descriptions.");
                }

                if (eventCount > 0)
                {
                    Console.WriteLine("Export events to file: {0}", path);
                    LANDETROLog.LogInfo("Export events to file: {0}", path);
                    // previouslyInserted is the description count, so the progress lines continue
                    // from where descriptions ended.
                    errCode = this.ExportEvents(tableEvents, writeBinary, isAnonymized, maxRecordsToInsert, totalTasks, out progressPercent, out finishedTasks, out currentRow, insertPercent, totalRecords, eventCount, eventQueryID, descriptionCount);
                    if (errCode != 0)
                    {
                        Console.WriteLine("Export will be rolled back due to export events error.");
                        LANDETROLog.LogWarning("Export will be rolled back due to export events error.");

                        // Export failed, rollback.
                        stream.Close();
                        File.Delete(path);
                        return errCode;
                    }
                }
                else
                {
                    Console.WriteLine("Skipping events.");
                    LANDETROLog.LogInfo("Skipping events.");
                }

                if (deleteExportedEvents)
                {
                    Console.WriteLine("Deleting exported events from the source.");
                    // Deletion runs only after every batch was written, and it marks exactly the
                    // rows matched by the export query.
                    errCode = tableEvents.MarkDeletedFlag(eventQueryID, true);

                    if (errCode != 0)
                    {
                        Console.WriteLine("Could not delete exported events - error code {0}. Export will be rolled back.", errCode);
                        LANDETROLog.LogWarning("Could not delete exported events - error code {0}. Export will be rolled back.", errCode);

                        // Export failed, rollback.
                        stream.Close();
                        File.Delete(path);
                        return errCode;
                    }

                    Console.WriteLine("Source exported events deleted.");
                }

                // The queries are removed only on success; the early returns above leave them in
                // place.
                tableEvents.RemoveQuery(eventQueryID);
                tableDescriptions.RemoveQuery(descriptionQueryID);
                Console.WriteLine("Removed queries.");
                LANDETROLog.LogWarning("Removed queries.");
                Program.DisplayProgressInfo((int)totalTasks, (int)totalTasks, 100, "Export finished!", "");
                // Closing the writer also closes the stream, so the file is complete before it is
                // hashed.
                writeBinary.Close();
                // Hashes are computed over the bytes as stored on disk, after any encryption.
                computeHashes(path);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                return -2;
            }
        }

        /// <summary>
        /// Writes the rows of an event query in batches. When the count fits in one batch, it reads
        /// [0, n-1] once; otherwise it reads [0, 999] and keeps reading the next range until all
        /// rows are written. Each batch is converted to DataRows, packed, compressed and written as
        /// an Int32 length plus bytes. A null or empty page returns -5.
        /// </summary>
        private int ExportEvents(IDTable dTable, BinaryWriter writeBinary, 
            bool isAnonymized, int maxRecordsToInsert, double totalTasks, 
            out int progressPercent, out int finishedTasks, out long currentRow, 
            double insertPercent, long totalRecords, long totalEvents, string currentQueryID, long previouslyInserted)
        {
            finishedTasks = 0;
            currentRow = finishedTasks;
            progressPercent = (int)Math.Ceiling(insertPercent);
            int currentPercentValue = progressPercent;
            double accPercent = 0;
            List<DRow> rowsToRead = new List<DRow>();
            List<DataRow> dataRows = new List<DataRow>();
            DataRow eventRow;
            long rowNumber = 0 , rowIndex = 0;

            // The first table name is written here, and later batches get their own name from
            // inside the loop.
            writeBinary.Write(m_eventsTableName);
            long eventsInQuery = totalEvents;
            #region ExportEvents
            // Writes the name followed by two zeros.
            if (eventsInQuery == 0)
            {
                Console.WriteLine("No events records to export.");
                LANDETROLog.LogInfo("No events records to export.");
                writeBinary.Write(0);
                writeBinary.Write(0);
                return 0;
            }
            else
            {
                // For n = 600 a single range [0, 599] is read.
                if (maxRecordsToInsert >= eventsInQuery)
                {
                    finishedTasks++;
                    progressPercent++;
                    // The upper bound is inclusive, so n rows end at n-1.
                    rowNumber = eventsInQuery - 1;
                    rowsToRead = dTable.QueryGetResults(currentQueryID, 0, rowNumber);
                    Console.WriteLine(">>>Writing {0} records...", rowsToRead.Count);
                    if (rowsToRead == null || rowsToRead.Count == 0)
                    {
                        Console.Write("Could not fetch records from 0 to {0}.", rowNumber);
                        LANDETROLog.LogError("Could not fetch records from 0 to {0}.", rowNumber);
                        return -5;
                    }

                    foreach (var row in rowsToRead)
                    {
                        eventRow = row.ToDataRow();
                        dataRows.Add(eventRow);
                    }

                    // The whole batch is packed and compressed as one object, and its byte length
                    // comes first so a reader can skip or size it.
                    var compressed = ObjectUtils.CompressObj(RowUtils.PackDataRows(dataRows));
                    writeBinary.Write(compressed.Length);
                    writeBinary.Write(compressed);
                    Console.WriteLine("Total progress: [{0}/{1}]", rowsToRead.Count + previouslyInserted, totalRecords.ToString());
                    Program.DisplayProgressInfo((int)totalTasks, finishedTasks, currentPercentValue, "Writing events!", "");
                }
                else
                {
                    // The first page of a multi-page export is rows 0 to m_maxrecords-1.
                    rowNumber = maxRecordsToInsert - 1;
                    rowsToRead = dTable.QueryGetResults(currentQueryID, 0, rowNumber);
                    if (rowsToRead == null || rowsToRead.Count == 0)
                    {
                        Console.Write("Could not fetch records from 0 to {0}.", rowNumber);
                        LANDETROLog.LogError("Could not fetch records from 0 to {0}.", rowNumber);
                        return -5;
                    }

                    // For n = 2500: [0,999], then rowIndex becomes 1000 and the next range is
                    // [1000,1999], then rowIndex 2000 and the range [2000,2499] (capped at 2499),
                    // then rowIndex 2500 ends the loop.
                    while (rowsToRead.Count > 0)
                    {
                        finishedTasks++;
                        accPercent = accPercent + insertPercent;
                        currentPercentValue = (int)Math.Floor(accPercent);
                        // rowIndex is the number of rows written so far and the start of the next
                        // range.
                        rowIndex = rowIndex + rowsToRead.Count;
                        // rowNumber moves one page ahead and is capped at the last row below.
                        rowNumber = rowNumber + rowsToRead.Count;
                        Program.DisplayProgressInfo((int)totalTasks, finishedTasks, currentPercentValue, "Writing events!", "");
                        Console.WriteLine(">>>Writing {0} records...", rowsToRead.Count);
                        currentRow = rowIndex;
                        Console.WriteLine("Total progress: [{0}/{1}]", currentRow + previouslyInserted, totalRecords.ToString());

                        foreach (var row in rowsToRead)
                        {
                            eventRow = row.ToDataRow();
                            dataRows.Add(eventRow);
                        }

                        var compressed = ObjectUtils.CompressObj(RowUtils.PackDataRows(dataRows));
                        dataRows = new List<DataRow>();
                        writeBinary.Write(compressed.Length);
                        writeBinary.Write(compressed);
                        // Caps the next inclusive upper bound at the last row.
                        rowNumber = (int)Math.Min(eventsInQuery - 1, rowNumber);
                        // No further page is read once every row is written.
                        if (rowIndex < eventsInQuery)
                        {
                            rowsToRead = dTable.QueryGetResults(currentQueryID, rowIndex, rowNumber);
                            if (rowsToRead == null || rowsToRead.Count == 0)
                            {
                                Console.Write("Could not fetch records from {0} to {1}.", rowIndex, rowNumber);
                                LANDETROLog.LogError("Could not fetch records from {0} to {1}.", rowIndex, rowNumber);
                                return -5;
                            }

                            if (rowsToRead == null)
                            {
                                rowsToRead = new List<DRow>();
                            }

                            if (rowsToRead.Count > 0)
                            {
                                // Each later batch is preceded by the table name, so
                                // ImportFromFile sees a name before every length.
                                writeBinary.Write(m_eventsTableName);
                            }
                        }
                        else
                        {
                            break;
                        }

                        compressed = null;
                        // Forces a collection after each batch so the compressed buffer and rows
                        // can be reclaimed before the next page.
                        GC.Collect();
                    }
                }
            }
            #endregion
            progressPercent = currentPercentValue;
            return 0;
        }

        /// <summary>
        /// Writes the rows of the description query in the same batch format and paging as
        /// ExportEvents. A null or empty page returns -5. Its progress counters are local, so
        /// nothing it counts is passed back to the caller.
        /// </summary>
        private int ExportDescriptions(IDTable dTable, BinaryWriter writeBinary, 
            bool isAnonymized, int maxRecordsToInsert, double totalTasks, 
            int progressPercent, int finishedTasks, double insertPercent, 
            long currentRow, long totalRecords, long totalDescriptions, string currentQueryID)
        {
            int currentPercentValue = progressPercent;
            long rowNumber = 0;
            double accPercent = 0;
            long rowIndex = 0;
            List<DRow> rowsToRead = new List<DRow>();
            List<DataRow> dataRows = new List<DataRow>();
            DataRow row;

            // The first table name precedes the first batch; later batches write their own.
            writeBinary.Write(m_descriptionsTableName);
            long descriptionsInQuery = totalDescriptions;
            #region ExportDescriptions
            if (descriptionsInQuery == 0)
            {
                Console.WriteLine("No descriptions records to export.");
                LANDETROLog.LogInfo("No descriptions records to export.");
                writeBinary.Write(0);
                writeBinary.Write(0);
                return 0;
            }
            else
            {
                // When the count fits in one batch, a single range [0, n-1] is read.
                if (maxRecordsToInsert >= descriptionsInQuery)
                {
                    rowNumber = descriptionsInQuery - 1;
                    rowsToRead = dTable.QueryGetResults(currentQueryID, 0, rowNumber);
                    if (rowsToRead == null || rowsToRead.Count == 0)
                    {
                        Console.Write("Could not fetch records from 0 to {0}.", rowNumber);
                        LANDETROLog.LogError("Could not fetch records from 0 to {0}.", rowNumber);
                        return -5;
                    }

                    Console.WriteLine(">>>Writing {0} records...", rowsToRead.Count);
                    foreach (var element in rowsToRead)
                    {
                        row = element.ToDataRow();
                        dataRows.Add(row);
                    }

                    var compressed = ObjectUtils.CompressObj(RowUtils.PackDataRows(dataRows));
                    writeBinary.Write(compressed.Length);
                    writeBinary.Write(compressed);
                    // In the single-batch case the progress adds the table's total row count, not
                    // the number of rows read.
                    currentRow += dTable.RowCount;
                    Console.WriteLine("Total progress: [{0}/{1}]", currentRow.ToString(), totalRecords.ToString());
                    Program.DisplayProgressInfo((int)totalTasks, finishedTasks, currentPercentValue, "Writing descriptions!", "");
                }
                else
                {
                    // The first page of a multi-page export is rows 0 to m_maxrecords-1.
                    rowNumber = maxRecordsToInsert - 1;
                    rowsToRead = dTable.QueryGetResults(currentQueryID, 0, rowNumber);

                    if (rowsToRead == null || rowsToRead.Count == 0)
                    {
                        Console.Write("Could not fetch records from 0 to {0}.", rowNumber);
                        LANDETROLog.LogError("Could not fetch records from 0 to {0}.", rowNumber);
                        return -5;
                    }

                    while (rowsToRead.Count > 0)
                    {
                        finishedTasks++;
                        rowIndex += rowsToRead.Count;
                        rowNumber += rowsToRead.Count;
                        accPercent += insertPercent;
                        currentPercentValue = (int)Math.Floor(accPercent);
                        Program.DisplayProgressInfo((int)totalTasks, finishedTasks, currentPercentValue, "Writing descriptions!", "");
                        Console.WriteLine(">>>Writing {0} records...", rowsToRead.Count);
                        // In the paged case the progress adds the rows actually read.
                        currentRow += rowsToRead.Count;
                        Console.WriteLine("Total progress: [{0}/{1}]", currentRow.ToString(), totalRecords.ToString());
                        foreach (var element in rowsToRead)
                        {
                            row = element.ToDataRow();
                            dataRows.Add(row);
                        }

                        var compressed = ObjectUtils.CompressObj(RowUtils.PackDataRows(dataRows));
                        dataRows = new List<DataRow>();
                        writeBinary.Write(compressed.Length);
                        writeBinary.Write(compressed);
                        // Caps the next inclusive upper bound at the last description row.
                        rowNumber = (int)Math.Min(descriptionsInQuery - 1, rowNumber);
                        if (rowIndex < descriptionsInQuery)
                        {
                            rowsToRead = dTable.QueryGetResults(currentQueryID, rowIndex, rowNumber);
                            if (rowsToRead == null || rowsToRead.Count == 0)
                            {
                                Console.Write("Could not fetch records from {0} to {1}.", rowIndex, rowNumber);
                                LANDETROLog.LogError("Could not fetch records from {0} to {1}.", rowIndex, rowNumber);
                                return -5;
                            }

                            if (rowsToRead == null)
                            {
                                rowsToRead = new List<DRow>();
                            }

                            if (rowsToRead.Count > 0)
                            {
                                // The table name before each later batch keeps the file readable
                                // by ImportFromFile.
                                writeBinary.Write(m_descriptionsTableName);
                            }
                        }
                        else
                        {
                            break;
                        }

                        compressed = null;
                        GC.Collect();
                    }
                }
            }
            #endregion
            return 0;
        }

        private static void computeHashes(string fileName)
        {
            try
            {
                // FileMode.Open requires the file to exist; it is read once per algorithm.
                using (FileStream stream = new FileStream(fileName, FileMode.Open))
                {
                    // The hash file sits beside the data file, and StreamWriter overwrites an
                    // existing one.
                    string hashFilename = fileName + ".hash";
                    StreamWriter writer = new StreamWriter(hashFilename);
                    SHA1 hashAlgo = SHA1.Create();
                    SHA256 hashAlgo256 = SHA256.Create();
                    MD5 hashAlgoMD5;
                    try
                    {
                        hashAlgoMD5 = MD5.Create();
                        writer.Write("MD5=" + ByteArrayToHexString(hashAlgoMD5.ComputeHash(stream)) + Environment.NewLine);
                        // Rewinds so the next hash covers the whole file again.
                        stream.Seek(0, SeekOrigin.Begin);
                    }
                    catch (Exception e)
                    {
                        LANDETROLog.LogError("Unexpected exception when computing MD5 hash: {0}", e.Message);
                    }

                    // SHA1 reads from the start whether or not MD5 succeeded, because the MD5 step
                    // rewinds only after it succeeds, and a failed MD5 create never reads the
                    // stream.
                    writer.Write("SHA1=" + ByteArrayToHexString(hashAlgo.ComputeHash(stream)) + Environment.NewLine);
                    stream.Seek(0, SeekOrigin.Begin);
                    writer.Write("SHA256=" + ByteArrayToHexString(hashAlgo256.ComputeHash(stream)) + Environment.NewLine);
                    stream.Seek(0, SeekOrigin.Begin);
                    // Closing the writer flushes the three lines to the hash file.
                    writer.Close();
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogError("Unexpected exception when creating file hash: {0}", e.Message);
            }
        }

        /// <summary>
        /// Converts bytes to lower-case hex, two digits each: {0x0A, 0xFF} gives "0aff".
        /// </summary>
        private static string ByteArrayToHexString(byte[] bytes)
        {
            string resultString = "";
            foreach (var element in bytes)
            {
                // The "x2" format pads single digits with a zero.
                resultString += element.ToString("x2");
            }

            return resultString;
        }

        /// <summary>
        /// Imports every "*.dat" file in the folder. Each file is opened (through an
        /// EncryptedStream when a password is given), its format number is checked, and then
        /// table-name, length and data blocks are read until the header's row total has been
        /// inserted or the file ends. Matching rows are inserted in batches of m_maxrecords per
        /// table, and each finished file is renamed to "&lt;name&gt;.dat.imported". An invalid
        /// block size or other exception stops the whole run.
        /// </summary>
        public void ImportFromFile(string path, string password, List<FilterLine> filterLines)
        {
            try
            {
                m_filterLines = filterLines;
                Stream stream = null;
                BinaryReader readBinary = null;
                DRow insertRow;
                int bytesToRead = 0, index = 0;
                string tableName = string.Empty;
                double totalTasks = 0, aux = 0, progressPercent = 0;
                int maxRecordsToInsert = m_maxrecords;
                long rowCount = 0;
                int finishedTasks = 0;
                int insertedRows = 0;
                IDBase db = m_database;
                IDTable dTable = db.GetTable("events");
                IDTable dTableDescriptions = db.GetTable("descriptions");
                IDTable workingTable = dTable;
                List<string> filesToProcess = new List<string>();
                LANDETROLog.LogInfo("Getting file list");
                Console.WriteLine("Getting file list");
                // Only the top level of the folder is scanned.
                filesToProcess.AddRange(Directory.GetFiles(path, "*.dat"));
                LANDETROLog.LogInfo("Processing {0} files", filesToProcess.Count);
                Console.WriteLine("Processing {0} files", filesToProcess.Count);
                int fileIndex = 0;

                foreach (var file in filesToProcess)
                {
                    fileIndex++;
                    finishedTasks = 0;
                    insertedRows = 0;
                    string fName = Path.GetFileName(file);
                    Console.WriteLine("Processing file {0} out of {1}", fileIndex, filesToProcess.Count);
                    Console.WriteLine("Processing file: {0}", fName);

                    int version = 0;
                    try
                    {
                        stream = new FileStream(file, FileMode.Open, FileAccess.Read);
                        if (!String.IsNullOrEmpty(password))
                        {
                            // A wrong password produces a wrong format number, which the check
                            // below reports.
                            stream = new EncryptedStream(stream, password);
                        }

                        readBinary = new BinaryReader(stream);
                        // The first four bytes must equal m_RWToFileVersionNo.
                        version = readBinary.ReadInt32();
                    }
                    catch (Exception ex)
                    {
                        // An empty or unreadable file is refused below as a file of another version.
                        LANDETROLog.LogWarning("File {0} cannot be read: {1}", fName, ex.Message);
                    }

                    List<DRow> rowsToInsert = new List<DRow>();
                    // A skipped file keeps its name, so it is tried again on the next run.
                    if (version != m_RWToFileVersionNo)
                    {
                        Console.WriteLine("Version of this file {0} is incorrect: {1}! This issue can be caused by:" +
                                            " \n1.Decryption password is incorrect!" +
                                            " \n2.You are attempting to import an older or newer Dlib data structure", System.IO.Path.GetFileName(file), version.ToString());
                        LANDETROLog.LogWarning("Version of this file {0} is incorrect: {1}! This issue can be caused by:" +
                                          " \n1.Decryption password is incorrect!" +
                                          " \n2.You are attempting to import an older or newer Dlib data structure", System.IO.Path.GetFileName(file), version.ToString());
                        if (stream != null)
                        {
                            stream.Close();
                        }

                        // Reaching the last file with a bad version ends the run with a failure
                        // message; an earlier bad file is just skipped.
                        if (fileIndex == filesToProcess.Count)
                        {
                            Program.DisplayProgressInfo(1, 1, 100, "Import operation failed!", "");
                            return;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        Console.WriteLine("Version is: {0}", version.ToString());
                    }
                    string lastTableName = "";

                    int tableRowCount = 0;
                    // The record total written by ExportToFile.
                    rowCount = readBinary.ReadInt64();
                    // The total decides the task count: 2500 rows give 3 tasks, each adding 100/3
                    // percent to the progress.
                    totalTasks = (double)rowCount / (double)maxRecordsToInsert;
                    totalTasks = Math.Ceiling(totalTasks);
                    double step = 100.0 / totalTasks;
                    progressPercent = step;
                    // The stream length is read once and bounds both the loop and the block size
                    // check.
                    long length = readBinary.BaseStream.Length;
                    // insertedRows counts only rows that pass the filters, so with filtering the
                    // loop usually ends at the end of the stream instead.
                    while (readBinary.BaseStream.Position < length && rowCount > insertedRows)
                    {
                        finishedTasks++;
                        progressPercent += step;
                        // Each block starts with its table name, as ExportEvents and
                        // ExportDescriptions write it.
                        tableName = readBinary.ReadString();
                        // An unknown name leaves the previous target table in place.
                        switch (tableName)
                        {
                            case "events":
                                workingTable = dTable;
                                break;
                            case "descriptions":
                                workingTable = dTableDescriptions;
                                break;
                        }

                        // tableRowCount counts the rows of the current table and restarts when the
                        // table name changes, so batches never mix tables.
                        if (tableName.CompareTo(lastTableName) != 0)
                        {
                            tableRowCount = 0;
                        }

                        lastTableName = tableName;
                        DTableInfo info = workingTable.Info;
                        LANDETROLog.LogInfo("Table name is: {0}", tableName.ToString());
                        Console.WriteLine("Table name is: {0}", tableName.ToString());
                        // The compressed byte count written before each block.
                        bytesToRead = readBinary.ReadInt32();
                        // A negative size, or one larger than the bytes left in the file, is
                        // rejected before any buffer is allocated.
                        if (bytesToRead < 0 || bytesToRead > length - readBinary.BaseStream.Position)
                        {
                            LANDETROLog.LogError("Invalid block size {0} in file {1}.", bytesToRead.ToString(), fName);
                            throw new InvalidDataException(string.Format("Invalid block size {0} in file {1}.", bytesToRead, fName));
                        }

                        LANDETROLog.LogInfo(">>>Read {0} bytes from file...", bytesToRead.ToString());
                        Console.WriteLine(">>>Read {0} bytes from file...", bytesToRead.ToString());
                        // The buffer holds exactly one compressed block.
                        byte[] data = new byte[bytesToRead];
                        readBinary.Read(data, 0, bytesToRead);
                        // A zero-length block yields no rows; any other block is uncompressed and
                        // unpacked.
                        var dataRows = bytesToRead > 0 ? RowUtils.UnpackDataRows(ObjectUtils.UncompressObj(data)) : new List<DataRow>();
                        // Filters are bound to the current table, and each row is checked before
                        // it is copied.
                        FilterEvaluator filterEval = new FilterEvaluator(workingTable);
                        filterEval.Initialize(m_filterLines);
                        foreach (var rowToCopy in dataRows)
                        {
                            if (filterEval.IsMatch(rowToCopy))
                            {
                                insertedRows++;
                                tableRowCount++;
                                // Description rows come from the table itself, while event rows
                                // come from the pool.
                                if ("descriptions" == tableName)
                                {
                                    insertRow = workingTable.NewRow();
                                }
                                else
                                {
                                    insertRow = this.CreateEventRow();
                                }
                                
                                // The row is filled from the unpacked DataRow using the cached
                                // events layout and the working table.
                                insertRow.FromDataRow(rowToCopy, m_evtTableInfo, workingTable);
                                rowsToInsert.Add(insertRow);
                                // Flushes at each multiple of m_maxrecords of this table's
                                // matching rows.
                                if (tableRowCount % maxRecordsToInsert == 0)
                                {
                                    Program.DisplayProgressInfo((int)totalTasks, (int)Math.Min(totalTasks, (double)finishedTasks), (int)progressPercent, "Insert " + rowsToInsert.Count + " rows in " + tableName.ToString() + " table !", "Processing file " + (fileIndex + " out of " + filesToProcess.Count));
                                    // The unfiltered overload is used, since the rows were already
                                    // filtered above.
                                    this.FillTable(workingTable, rowsToInsert, insertedRows);
                                    rowsToInsert.Clear();
                                    rowsToInsert = new List<DRow>();
                                }
                            }
                        }

                        // Inserts the rows of this block that are left after the last full batch.
                        if (rowsToInsert.Count > 0)
                        {
                            Program.DisplayProgressInfo((int)totalTasks, (int)Math.Min(totalTasks, (double)finishedTasks), (int)progressPercent, "Insert " + rowsToInsert.Count + " rows in " + tableName.ToString() + " table !", "Processing file " + (fileIndex + " out of " + filesToProcess.Count));
                            this.FillTable(workingTable, rowsToInsert, insertedRows);
                        }

                        rowsToInsert.Clear();
                        rowsToInsert = new List<DRow>();
                        data = null;
                        // Forces a collection after each block so its buffers can be reclaimed.
                        GC.Collect();
                    }

                    Program.DisplayProgressInfo((int)totalTasks, (int)totalTasks, 100, "File " + fName + " was imported!", "");
                    readBinary.Close();
                    // The new name no longer matches "*.dat", so a later run skips the file.
                    File.Move(file, file + ".imported");
                }

                Program.DisplayProgressInfo((int)totalTasks, (int)totalTasks, 100, "Import finished!", "");
            }
            catch (Exception ex)
            {
                // Files not yet processed are left for the next run, and the current file keeps
                // its name.
                Console.Write(ex.Message);
            }
        }

        /// <summary>
        /// Splits on the separator, keeping quoted tokens whole. A quote preceded by a backslash
        /// stays in the token together with that backslash, and UnescapeString removes the
        /// backslash later. For "\"a\\\"b\";c" the tokens are a\"b and c. A trailing separator is
        /// added when missing, so the last token is found.
        /// </summary>
        static List<string> SplitEx(string sourceStr, char separator)
        {
            int pos = 0;
            List<string> values = new List<string>();
            // The trailing separator lets the unquoted branch find an end for the last token.
            if (!sourceStr.Trim().EndsWith(";"))
            {
                sourceStr += ";";
            }

            while (pos < sourceStr.Length)
            {
                StringBuilder value = new StringBuilder();

                // A token that starts with a quote is read up to the first quote not preceded by a
                // backslash.
                if (sourceStr[pos] == '"')
                {
                    pos++; // pass the starting "

                    // parse string until end -> "
                    int localPos = 0;
                    bool inQuotes = true;
                    do
                    {
                        // At localPos 0 the quote ends the token at once, so "" yields an empty
                        // token.
                        if (sourceStr[pos + localPos] == '"')
                        {
                            if (localPos == 0) // no string before -> "
                            {
                                inQuotes = false;
                            }
                            else if (sourceStr[pos + localPos - 1] != '\\')// \"
                            {
                                inQuotes = false;
                            }
                            else
                            {
                                // The escaped quote is kept, and the backslash before it was
                                // already appended.
                                value.Append(sourceStr[pos + localPos]); //append if inside double quotation
                            }
                        }
                        else
                        {
                            value.Append(sourceStr[pos + localPos]);//appending
                        }
                        localPos++;

                    } while (inQuotes);

                    // Skips the closing quote and the one character after it, normally the
                    // separator. For "\"a\\\"b\";c;", pos goes from 1 to 1+5+1 = 7, the start of
                    // c.
                    pos += localPos + 1; // localPos is the ending distance between start -> end marks of '"'
                }
                else
                {
                    // An unquoted token runs to the next separator.
                    int end = sourceStr.IndexOf(separator, pos);

                    // No separator left means no complete token, and parsing stops.
                    if (end < 0)
                        break;

                    value.Append(sourceStr.Substring(pos, end - pos));
                    pos = end + 1;
                }

                // Empty tokens between adjacent separators are added as empty strings, which keeps
                // token positions aligned with columns.
                values.Add(value.ToString());
            }

            return values;
        }
    }

}
