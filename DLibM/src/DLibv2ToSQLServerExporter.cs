/*
 * Exports the rows matched by a DLib query on the "events" table into a SQL Server table. The
 * guards in each method make the calls run in this order: Initialize, then ExecuteQuery, then
 * CopyData, and finally Shutdown. Initialize validates the command parameters, connects the SQL
 * client, opens the DLib tables, builds SQL column definitions and creates or updates the
 * destination table. ExecuteQuery stores a query ID and its match count. CopyData reads the
 * matches in pages, turns each DRow into a DataTable row and inserts the rows in batches. Private
 * fields carry state between these calls, and IsInstanceValid, the query ID and RecordCount decide
 * whether the later steps may run.
 */
using System;
using System.Collections.Generic;
using DLibCommon.Encryption;
using DLibCommon.Interfaces;
using DLibCommon.Meta;
using DLibCommon.Query;
using DLibCommon.Row;
using DLibConnector;
using DLibCommon;
using DLibV1Connector;
using MSSqlConnector;
using MiscUtils;
using MiscUtils.Cmd;
using MiscUtils.Object;
using EvtMgrs;
using Filtering;
using Logger;
using DRow = DLibCommon.Row.DRow;

namespace DLibM
{
    /// <summary>
    /// Controls export process from DLibv2 to SQL Server.
    /// </summary>
    public class DLibv2ToSQLServerExporter
    {
        /// <summary>
        /// Initializes an instance of a DLibv2 to SQL Server exporter.
        /// </summary>
        /// <param name="cmdParams">Exporter parameters.</param>
        public DLibv2ToSQLServerExporter(Params cmdParams)
        {
            // Only stores the parameters. Nothing is read from them until Initialize runs, so
            // IsInstanceValid keeps its default of false until then.
            this.cmdParams = cmdParams;
        }

        #region Properties

        /// <summary>
        /// Gets/sets a value indicating whether the instance is in a valid state.
        /// </summary>
        public bool IsInstanceValid { get; set; }

        /// <summary>
        /// Contains the number of records that matched the query during the execution of the ExecuteQuery method.
        /// </summary>
        public Int64 RecordCount { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Copies data from DLib to SQL Server.
        /// </summary>
        public bool CopyData(int totalTasks, int finishedTasks, int percentCompletedStart, int percentCompletedFinish)
        {
            // Check state.
            if (!IsInstanceValid)
            {
                // Reached when Initialize has not run or returned false, or after Shutdown has
                // cleared the flag.
                LANDETROLog.LogError("Not initialized, aborting!");
                return false;
            }

            // ExecuteQuery must have succeeded first. A failed query leaves an empty ID and a
            // count of -2. A query with zero matches also stops here, so the method returns false
            // instead of copying nothing.
            if (System.String.IsNullOrEmpty(dlibQueryID) || RecordCount <= 0)
            {
                LANDETROLog.LogError("Query not executed or executed with error, aborting!");
                return false;
            }

            // Width of the progress band this copy may use. For example, a start of 20 and a
            // finish of 80 give 60 points to spread over RecordCount records.
            int progressDiff = percentCompletedFinish - percentCompletedStart;

            bool result = true;

            // Built once from the SQL column definitions and reused for every page.
            // AppendRecordsToDataTable uses it to translate flattened DLib column names into SQL
            // column names.
            Dictionary<string, string> columnMap = MSSqlAPI.CreateColumnMap(sqlColumns.Values);
            try
            {
                // Get DataTable object for insert.
                System.Data.DataTable sqlDataTable;
                // The table's schema comes from the same column definitions that are later passed
                // to Insert, so rows built against it match what the insert expects.
                if (!sqlClient.GetDataTable(out sqlDataTable, sqlColumns.Values))
                {
                    throw new System.Exception("Exception when creating SQL Server insert data table object. Check logs for details.");
                }

                // Copy data.
                Int64 nRead = 0;
                // from and to are inclusive, zero-based row positions in the query result.
                Int64 from = 0, to = 0;
                Int64 nWritten = 0;

                // With RecordCount 2500 and a read page of 1000, the loop reads 0..999, then
                // 1000..1999, then 2000..2499, where Math.Min clips the last page at the final
                // record.
                while (from < RecordCount)
                {
                    // Calculate what is to be read.
                    to = System.Math.Min(from + readFromDLibPageSize - 1, RecordCount - 1);

                    // Read from DLib.
                    List<DRow> queryResults = dlibEventsTable.QueryGetResults(dlibQueryID, from, to);

                    // Check.
                    if ((queryResults == null) || (queryResults.Count <= 0))
                    {
                        // Any null or empty page aborts the whole copy through the catch below.
                        // Rows from pages already inserted are not removed by this method.
                        string fetchError = "Returned rows list was null";
                        if (queryResults != null)
                        {
                            if (queryResults.Count == 0)
                                fetchError = string.Format("No rows were returned, when {0} rows where expected, from {1} to {2}.",
                                    to - from + 1, from, to);
                            else
                                fetchError = string.Format("Internal DLib error is {0}.", queryResults.Count);
                        }

                        throw new System.Exception("Cannot fetch data from DLib.", new System.Exception(fetchError));
                    }

                    // Expected running total if every fetched row is appended. It is compared with
                    // nRead after appending, to detect a short count.
                    Int64 nReadExpected = nRead + queryResults.Count;

                    // Fill SQL DataTable.
                    nRead += AppendRecordsToDataTable(sqlDataTable, queryResults, columnMap);

                    if (nRead != nReadExpected)
                    {
                        string errorText = string.Format(
                            "Error when preparing data for insert. {0} records were expected, {1} are prepared.", nReadExpected, nRead);

                        throw new Exception(errorText);
                    }

                    // Insert if page is full.
                    if (nRead >= writeToSQLPageSize)
                    {
                        // Inserts once the buffered row count reaches the write page size. With
                        // both page sizes at 1000, each full read page is written straight away,
                        // and only a short final page is left for the insert after the loop.
                        if (!sqlClient.Insert(sqlDataTable, sqlColumns.Values))
                        {
                            throw new Exception("Insert failed. Check logs for details.");
                        }

                        // nWritten counts rows already sent to SQL Server and drives the
                        // percentage. With start 20, finish 80, 5000 records and 1000 written, 60
                        // * 1000 / 5000 adds 12, giving 32.
                        nWritten += nRead;

                        // Notify progress.
                        int percentCompleted = percentCompletedStart +
                            (int)(progressDiff * (double)nWritten / this.RecordCount);

                        string infoText = string.Format("Copied {0} of {1} records ...", nWritten, this.RecordCount);
                        // Reports through Program and also echoes the same text to the console.
                        Program.DisplayProgressInfo(totalTasks, finishedTasks, percentCompleted, "Copying data ...", infoText);
                        Console.WriteLine(infoText);

                        // Create new data table cleaning Linq on the old one.
                        if (!sqlClient.GetDataTable(out sqlDataTable, sqlColumns.Values))
                        {
                            throw new Exception("Exception when creating SQL Server insert data table object. Check logs for details.");
                        }

                        // Resets the buffered count to match the fresh, empty table.
                        nRead = 0;
                    }

                    // Advances past the inclusive end of the page just read.
                    from = to + 1;
                }

                // Insert rest.
                if (nRead > 0)
                {
                    // Flushes rows still buffered after the loop, for example the final 500 of
                    // 2500 records. Progress then jumps straight to the finish value.
                    if (!sqlClient.Insert(sqlDataTable, sqlColumns.Values))
                    {
                        throw new Exception("Insert failed. Check logs for details.");
                    }

                    nWritten += nRead;

                    // Notify progress.
                    string infoText = string.Format("Copied {0} of {1} records ...", nWritten, this.RecordCount);
                    Program.DisplayProgressInfo(totalTasks, finishedTasks, percentCompletedFinish, "Copying data ...", infoText);
                    Console.WriteLine(infoText);
                }

                // Runs only after all inserts succeeded, because any failure above throws past
                // this point. The deleted flag is applied through the query ID, so it covers the
                // query's records.
                if (markRecordsAsDelete)
                {
                    // A non-zero return is treated as failure. It is reported but does not change
                    // the method's result.
                    if (dlibEventsTable.MarkDeletedFlag(dlibQueryID, true) != 0)
                    {
                        Console.WriteLine("Unable to mark records as deleted.");
                        LANDETROLog.LogWarning("Unable to mark records as deleted.");
                    }
                    else
                    {
                        Console.WriteLine("Records marked as deleted.");
                        LANDETROLog.LogWarning("Records marked as deleted.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure inside the try lands here, including the fetch, count, conversion
                // and insert exceptions thrown above. The inner message carries the fetch detail
                // when there is one.
                Console.WriteLine("Exception when copying data from DLibv2 to SQL Server. Exception: {0}. Inner exception: {1}.", ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);
                LANDETROLog.LogError("Exception when copying data from DLibv2 to SQL Server. Exception: {0}. Inner exception: {1}.",
                    ex.Message, ex.InnerException != null ? ex.InnerException.Message : string.Empty);

                // The method then returns false. The SQL client stays connected until Shutdown.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Executes the query for export.
        /// </summary>
        public bool ExecuteQuery()
        {
            // Check state.
            if (!IsInstanceValid)
            {
                // Initialize must have succeeded before a query can be defined.
                LANDETROLog.LogError("Not initalized, aborting!");
                return false;
            }

            try
            {
                // Define and run query.
                int colIndex;
                string parsingErrorMessage;
                // Null filters, which Initialize sets when none were given, are passed on as they
                // are. colIndex and parsingErrorMessage are received but not inspected here.
                dlibQueryID = DLibAPI.TableAddQuery(dlibEventsTable, sourceFilters, null,
                    out colIndex, out parsingErrorMessage, EvaluationPolicy.AllowSynonyms, QueryCompileMode.CompileWhereExpressions);
                // The query must run before its result count is read. RecordCount then holds the
                // number of matches that CopyData pages over.
                dlibEventsTable.RunQuery(dlibQueryID, true);
                RecordCount = dlibEventsTable.QueryGetResultsCount(dlibQueryID);
            }
            catch (Exception ex)
            {
                Console.WriteLine("When importing to SQL Server, exception when executing from DLibv2 query: {0}.", ex.Message);
                LANDETROLog.LogError("When importing to SQL Server, exception when executing from DLibv2 query: {0}.", ex.Message);

                // A negative count and an empty ID make CopyData refuse to run after a failed
                // query.
                RecordCount = -2;
                dlibQueryID = System.String.Empty;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Does all initialization for successive data copying.
        /// </summary>
        public bool Initialize()
        {
            // Cleared first, so an early return on any failed check leaves the instance unusable
            // for ExecuteQuery and CopyData.
            IsInstanceValid = false;

            #region Create and setup SQL client.
            // Get all needed connection attributes.
            LANDETROLog.LogInfo("Checking connection parameters.");

            // Check existence of all mandatory parameters.
            // Server
            if (!cmdParams.HasParameter("server"))
            {
                // Each mandatory parameter is checked in turn, and the first missing one ends
                // initialization.
                Console.WriteLine("No server specified.");
                LANDETROLog.LogError("You need to specify server parameter!");
                return false;
            }

            // database
            if (!cmdParams.HasParameter("database"))
            {
                Console.WriteLine("No database specified.");
                LANDETROLog.LogError("You need to specify database parameter!");
                return false;
            }

            // dbauth
            if (!cmdParams.HasParameter("dbauth"))
            {
                Console.WriteLine("No dbauth specified.");
                LANDETROLog.LogError("You need to specify dbauth parameter!");
                return false;
            }

            // table
            if (!cmdParams.HasParameter("table"))
            {
                Console.WriteLine("No table specified.");
                LANDETROLog.LogError("You need to specify table parameter!");
                return false;
            }

            string error;

            string csInstance = cmdParams.FetchParamValue("server");
            string csDatabase = cmdParams.FetchParamValue("database");
            string csTable = cmdParams.FetchParamValue("table");
            // Any dbauth value containing "win" in any letter case, such as "Windows", selects
            // Windows authentication. Any other value, such as "sql", requires a username and a
            // password.
            bool useWindowsAuth = cmdParams.FetchParamValue("dbauth").ToLowerInvariant().Contains("win");
            // These stay empty when Windows authentication is used.
            string csUsername = System.String.Empty;
            string csPassword = System.String.Empty;

            if (!useWindowsAuth)
            {
                LANDETROLog.LogInfo("Fetching username and password.");

                if (!(cmdParams.HasParameter("username")))
                {
                    Console.WriteLine("No username specified.");
                    LANDETROLog.LogError("You need to specify username parameter!");
                    return false;
                }

                if (!(cmdParams.HasParameter("password")))
                {
                    Console.WriteLine("No password specified.");
                    LANDETROLog.LogError("You need to specify password parameter!");
                    return false;
                }

                csUsername = cmdParams.FetchParamValue("username");
                csPassword = cmdParams.FetchParamValue("password");
            }
            
            // The database and table names are not part of the connection info. They are passed to
            // CreateMSSqlClient separately.
            ConnectionInfo connInfo = new ConnectionInfo()
            {
                ServerInstance = csInstance,
                UseWindowsAuthentication = useWindowsAuth,
                Password = csPassword,
                Username = csUsername
            };

            // Create client and do connect.
            if (!MSSqlAPI.CreateMSSqlClient(connInfo, csDatabase, csTable, out error, out sqlClient))
            {
                // On failure the out text explains why, and it is both logged and printed.
                LANDETROLog.LogError(error);
                Console.WriteLine(error);
                return false;
            }

            // On success the out text is still logged and printed, as information.
            LANDETROLog.LogInfo(error);
            Console.WriteLine(error);

            LANDETROLog.LogInfo("Successfully connected to Sql Server!");
            Console.WriteLine("Successfully connected to Sql Server!");
            #endregion

            #region Open input database.
            LANDETROLog.LogInfo("Connecting to DLib server.");

            // All three DLib objects come from the main database, and each must be non-null before
            // continuing.
            dlibDatabase = DLibAPI.GetMainDBase();
            dlibEventsTable = DLibAPI.MainDBaseGetTable("events");
            dlibDescriptionsTable = DLibAPI.MainDBaseGetTable("descriptions");

            if ((dlibDatabase == null) || (dlibDescriptionsTable == null) || (dlibEventsTable == null))
            {
                LANDETROLog.LogError("Unexpected error occurred when connecting to DLib!");
                Console.WriteLine("Unexpected error occurred when connecting to DLib!");
                return false;
            }

            LANDETROLog.LogInfo("Successfully connected to DLib Server!");
            Console.WriteLine("Successfully connected to DLib Server!");

            LANDETROLog.LogInfo("Checking encryption.");
            // When the source database is encrypted, sourceEncPass is required and is checked
            // against the main file storage before any export.
            if (dlibDatabase.Metadata.Encrypted)
            {
                if (!(cmdParams.HasParameter("sourceEncPass")))
                {
                    Console.WriteLine("Encryption is enabled, but sourceEncPass specified!");
                    LANDETROLog.LogError("Encryption is enabled, but sourceEncPass specified!");
                    return false;
                }

                string encPassword = cmdParams.FetchParamValue("sourceEncPass");

                if (!(DLibAPI.Server.DBaseIsPasswordOK(DBaseConnections.MainFileStorage.Path,
                    DBaseConnections.MainFileStorage.DbName, encPassword)))
                {
                    Console.WriteLine("Encryption is enabled, but sourceEncPass is incorrect!");
                    LANDETROLog.LogError("Encryption is enabled, but sourceEncPass is incorrect!");
                    return false;
                }

                Console.WriteLine("Encryption is enabled - sourceEncPass validated!");
                LANDETROLog.LogError("Encryption is enabled - sourceEncPass validated!");
            }

            LANDETROLog.LogInfo("Checking anonymization.");
            // Anonymization needs both anonpass1 and anonpass2, each compared for exact string
            // equality with the stored settings. Checking stops at the first missing or unequal
            // one.
            if (selmcrmi.EncryptionSettings.AnonymizeData)
            {
                if (!(cmdParams.HasParameter("anonpass1")))
                {
                    Console.WriteLine("Anonymization is enabled, anonpass1 is needed!");
                    LANDETROLog.LogError("Anonymization is enabled, anonpass1 is needed!");
                    return false;
                }

                if (cmdParams.FetchParamValue("anonpass1") != selmcrmi.EncryptionSettings.Password1)
                {
                    Console.WriteLine("Anonymization is enabled, but anonpass1 is incorrect!");
                    LANDETROLog.LogError("Anonymization is enabled, but anonpass1 is incorrect!");
                    return false;
                }

                if (!(cmdParams.HasParameter("anonpass2")))
                {
                    Console.WriteLine("Anonymization is enabled, anonpass2 is needed!");
                    LANDETROLog.LogError("Anonymization is enabled, anonpass2 is needed!");
                    return false;
                }

                if (cmdParams.FetchParamValue("anonpass2") != selmcrmi.EncryptionSettings.Password2)
                {
                    Console.WriteLine("Anonymization is enabled, but anonpass2 is incorrect!");
                    LANDETROLog.LogError("Anonymization is enabled, but anonpass2 is incorrect!");
                    return false;
                }

                Console.WriteLine("Anonymization is enabled - password(s) are ok.");
                LANDETROLog.LogInfo("Anonymization is enabled - password(s) are ok.");
            }
            #endregion

            #region Where shall be columns taken from?
            LANDETROLog.LogInfo("Fetching columns.");
            // When tableColumns is given, its value is decoded and parsed as an XML list of column
            // names, and those names are resolved to column info. A failure in any of these steps
            // ends initialization.
            if (cmdParams.HasParameter("tableColumns"))
            {
                try
                {
                    string encodedColumns = cmdParams.DecodeParam(cmdParams.FetchParamValue("tableColumns"));
                    List<string> columnNames = ObjectUtils.ObjectFromXMLStr<List<string>>(encodedColumns);

                    dlibColumns = DLibAPI.GetListDColInfo(columnNames);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error when decoding columns!");
                    LANDETROLog.LogExceptionEx("Exception when decoding columns", ex);

                    return false;
                }
            }
            else
            {
                // Without tableColumns, every standard column of the events table is exported.
                dlibColumns = dlibEventsTable.Info.Columns.StandardColumns;

                Console.WriteLine("Exporting all columns.");
                LANDETROLog.LogInfo("Exporting all columns.");
            }

            // descriptions and markEventsAsDeleted are flags: their presence alone switches the
            // behavior on.
            if (cmdParams.HasSimpleParam("descriptions"))
            {
                exportDescription = true;

                Console.WriteLine("Descriptions will be exported.");
                LANDETROLog.LogInfo("Descriptions will be exported.");
            }

            if (cmdParams.HasSimpleParam("markEventsAsDeleted"))
            {
                markRecordsAsDelete = true;
                Console.WriteLine("Records will be marked as deleted.");
                LANDETROLog.LogInfo("Records will be marked as deleted.");
            }
            #endregion

            #region Convert DLib columns to SQL columns
            // Convert columns.
            LANDETROLog.LogInfo("Converting columns.");
            List<ColumnDefinition> sqlcols = new List<ColumnDefinition>();
            // The description flag and the "description id" column name are passed along with the
            // source columns. A false return ends initialization.
            if (!MSSqlAPI.ConvertColumnList(dlibColumns, ref sqlcols, exportDescription, "description id"))
            {
                Console.WriteLine("Error when converting columns!");
                LANDETROLog.LogError("Error when converting columns!");
                return false;
            }

            // Create dictionary.
            sqlColumns = new Dictionary<string, ColumnDefinition>();
            // Keyed by SQL column name. If two definitions share a name, the later one replaces
            // the earlier one.
            foreach (ColumnDefinition column in sqlcols)
            {
                sqlColumns[column.SqlColumnName] = column;
            }
            #endregion

            #region Prepare destination table
            // Create table if needed, update if necessary.
            LANDETROLog.LogInfo("Preparing table.");
            // Needs both sqlClient and sqlColumns, so it can only run after the steps above.
            if (!PrepareTable())
            {
                Console.WriteLine("Error when preparing destination table!");
                LANDETROLog.LogError("Error when preparing destination table!");
                return false;
            }
            #endregion

            #region Load descriptions' cache
            // Read descriptions if needed.
            if (exportDescription)
            {
                LANDETROLog.LogInfo("Loading descriptions cache.");

                // The cache starts empty and is filled from the descriptions table.
                // AppendRecordsToDataTable refreshes it on a miss, sharing
                // descriptionsTableLastCacheCount with this call.
                descriptionsCache = new Dictionary<int, DescriptionsHelper.DescriptionInfo>();
                DescriptionsHelper.UpdateDescriptionCache(ref descriptionsCache, dlibDescriptionsTable, ref descriptionsTableLastCacheCount);
            }
            #endregion

            LANDETROLog.LogInfo("Loading export filters.");
            this.sourceFilters = new System.Collections.Generic.List<Filtering.FilterLine>();
            // Filters are collected from the command parameters into the new list.
            Program.get_filter(this.sourceFilters, cmdParams);
            // An empty filter list is replaced by null, which ExecuteQuery then hands to the
            // query.
            if (this.sourceFilters.Count == 0)
            {
                this.sourceFilters = null;
            }

            LANDETROLog.LogInfo("Initialization completed successfully.");

            // Return true if the Exporter instance is in valid state.
            return this.IsInstanceValid = true;
        }

        /// <summary>
        /// Releases all resources.
        /// </summary>
        public void Shutdown()
        {
            // The guard keeps this from disconnecting a client that was never created, and makes a
            // second call do nothing. A client that connected before initialization failed is
            // disconnected too.
            if (sqlClient != null)
            {
                LANDETROLog.LogInfo("Shutting down.");

                // Clearing the flag makes any later ExecuteQuery or CopyData call refuse to run.
                IsInstanceValid = false;

                sqlClient.DisconnectFromServer();
                sqlClient = null;
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Updates corresponding SQL Server table if it exists, creates it otherwise.
        /// </summary>
        private bool PrepareTable()
        {
            // Update or create.
            if (sqlClient.TableExists())
            {
                // An existing table is updated with the current column definitions rather than
                // recreated. Both branches return the client's success flag.
                LANDETROLog.LogInfo("Table exists, updating.");
                Console.WriteLine("Table exists, updating.");
                return sqlClient.UpdateTable(sqlColumns.Values);
            }

            LANDETROLog.LogInfo("Table does not exists, creating.");
            Console.WriteLine("Table does not exists, creating.");
            return sqlClient.CreateTable(sqlColumns.Values);
        }

        /// <summary>
        /// Appends data from DRow objects to the table.
        /// </summary>
        private Int64 AppendRecordsToDataTable(System.Data.DataTable sqlDataTable, List<DRow> dlibRecords, Dictionary<string, string> columnMap)
        {
            // Both lists are created once and passed by reference to GetColumnsAndValues for every
            // row.
            List<string> columns = new List<string>();
            List<DataValue> values = new List<DataValue>();

            foreach (DRow curDLibRow in dlibRecords)
            {
                // Get DLib data row.
                DataRow curDLibflattenRow = curDLibRow.ToDataRow();

                // Get correctly ordered column names.
                curDLibflattenRow.GetColumnsAndValues(ref columns, ref values);

                // A count mismatch throws. That aborts the page and, through CopyData's catch, the
                // whole copy.
                int curDLibFlattenRowColCount = columns.Count;
                if (curDLibFlattenRowColCount != values.Count)
                {
                    string logMessage = String.Format(
                        "Unexpected condition when obtaining columns and values from a DLib data row. Number of columns is {0}, number of corresponding values is {1}.",
                        curDLibFlattenRowColCount, values.Count);

                    throw new Exception(logMessage);
                }

                // Create new data row.
                System.Data.DataRow curAppendedRow = sqlDataTable.NewRow();

                // Copy DLib data row to SQL Server DataTable row.

                for (int i = 0; i < curDLibFlattenRowColCount; i++)
                {
                    // Get SQL column name.
                    string sqlColName;
                    // Flattened columns with no mapping are skipped silently, and no value is
                    // assigned to them in this row.
                    if (!columnMap.TryGetValue(columns[i], out sqlColName))
                        continue;

                    // Get corresponding SQL column definition.
                    ColumnDefinition curcoldef;
                    // A mapped name without a definition is logged and skipped rather than failing
                    // the row.
                    if (!sqlColumns.TryGetValue(sqlColName, out curcoldef))
                    {
                        LANDETROLog.LogWarning("For DLib column {0}, corresponding SQL column {1}, no columkn definition object was found.",
                            columns[i], sqlColName);

                        continue;
                    }

                    // The conversion target follows the DLib column type recorded in the
                    // definition, not the value itself.
                    switch (curcoldef.DLibColumnType)
                    {
                        #region Why cast byte, ushort and uint to short, int and long?
                        /* 
                         * Why cast byte, ushort and uint to short, int and long?
                         * 
                         * Valid DLibv2 column value types are:
                         *  
                         * byte, ushort, uint, ulong - unsigned number types
                         * 
                         * byte, short, int, long - signed number types
                         * 
                         * double - floating numbers
                         * 
                         * datetime - 
                         * 
                         * string - string
                         * 
                         * Unsigned number types do not exist in SQL Server - in such implementations as Microsoft's or DevArt's, ADO DataTable 
                         * object only provide us with an exception "Unable to case object of type ..." in situations of specific data reads from the row.
                         * 
                         */
                        case TypeCode.Byte:
                        case TypeCode.Int16:
                            {
                                curAppendedRow[sqlColName] = (Int16)values[i];
                                break;
                            }
                        case TypeCode.UInt16:
                        case TypeCode.Int32:
                            {
                                curAppendedRow[sqlColName] = (Int32)values[i];
                                break;
                            }
                        case TypeCode.UInt32:
                        case TypeCode.Int64:
                        case TypeCode.UInt64:
                            {
                                curAppendedRow[sqlColName] = (Int64)values[i];
                                break;
                            }
                        #endregion
                        case TypeCode.Double:
                            {
                                curAppendedRow[sqlColName] = (Double)values[i];
                                break;
                            }
                        case TypeCode.DateTime:
                            {
                                curAppendedRow[sqlColName] = (DateTime)values[i];
                                break;
                            }
                        case TypeCode.String:
                            {
                                string strValue = (string)values[i];
                                // Strings longer than 4000 characters are cut to their first 4000.
                                // For example, a 5000-character value keeps characters 0 through
                                // 3999.
                                if (strValue.Length > 4000)
                                    strValue = strValue.Substring(0, 4000);

                                curAppendedRow[sqlColName] = strValue;
                                break;
                            }
                        // Any other type code throws and aborts the copy.
                        default:
                            throw new Exception(String.Format("Unsupported type code {0}", curcoldef.DLibColumnType));
                    }
                }

                // A description is looked up only when export is on and the flattened row has a
                // "description id" column. That value is cast to int.
                if (exportDescription && curDLibflattenRow.HasCol("description id"))
                {
                    int descriptionID = (int)curDLibflattenRow.GetValue("description id");

                    DescriptionsHelper.DescriptionInfo pDescription = descriptionsCache.ContainsKey(descriptionID) ? descriptionsCache[descriptionID] : null;
                    // On a cache miss the cache is refreshed once from the descriptions table and
                    // the lookup is retried.
                    if (pDescription == null)
                    {
                        DescriptionsHelper.UpdateDescriptionCache(ref descriptionsCache, dlibDescriptionsTable, ref descriptionsTableLastCacheCount);

                        pDescription = descriptionsCache.ContainsKey(descriptionID) ? descriptionsCache[descriptionID] : null;
                    }

                    // When a description is found, the formatted text goes into the "description"
                    // column. Otherwise the row is still added without it.
                    if (pDescription != null)
                    {
                        curAppendedRow["description"] = DescriptionsHelper.FormatDescription(pDescription.Description, pDescription.OSVersion, curDLibflattenRow);
                    }
                    else
                    {
                        LANDETROLog.LogWarning("Expected description for description id {0} was not found. Ignored.", descriptionID);
                    }
                }

                // Every row that gets past the checks above is added.
                sqlDataTable.Rows.Add(curAppendedRow);
            }

            // Returns the number of rows passed in. CopyData adds it to nRead and compares the
            // total with the expected running count.
            return dlibRecords.Count;
        }
        #endregion

        /// <summary>
        /// Read by Initialize only.
        /// </summary>
        private Params cmdParams;

        /// <summary>
        /// Source columns chosen by Initialize: either decoded from tableColumns or all standard
        /// events columns.
        /// </summary>
        private List<DColInfo> dlibColumns = new List<DColInfo>();
        /// <summary>
        /// Set by the markEventsAsDeleted flag. CopyData checks it after all inserts.
        /// </summary>
        private bool markRecordsAsDelete;
        /// <summary>
        /// Set by ExecuteQuery and emptied when the query fails. CopyData requires it to be
        /// non-empty.
        /// </summary>
        private String dlibQueryID;
        /// <summary>
        /// SQL column definitions keyed by SQL column name. They serve table creation and update,
        /// the DataTable schema, inserts and the per-value type lookup.
        /// </summary>
        private Dictionary<string, MSSqlConnector.ColumnDefinition> sqlColumns = new Dictionary<string, MSSqlConnector.ColumnDefinition>();
        private IDBase dlibDatabase;
        private IDTable dlibEventsTable, dlibDescriptionsTable;
        /// <summary>
        /// Set by the descriptions flag. It controls column conversion, cache loading and the
        /// per-row description lookup.
        /// </summary>
        private bool exportDescription;
        /// <summary>
        /// Null when no filters were given.
        /// </summary>
        private List<FilterLine> sourceFilters;
        /// <summary>
        /// Created by Initialize and released by Shutdown, which sets it to null.
        /// </summary>
        private MSSqlClient sqlClient;
        /// <summary>
        /// Only created when descriptions are exported.
        /// </summary>
        private Dictionary<int, DescriptionsHelper.DescriptionInfo> descriptionsCache;
        /// <summary>
        /// Passed by reference to each cache update, so its value carries from one update to the
        /// next.
        /// </summary>
        private Int64 descriptionsTableLastCacheCount;

        // Number of records to be read from DLibv2.
        private readonly Int64 readFromDLibPageSize = 1000;
        // Number of records to be inserted in SQL Server.
        private readonly Int64 writeToSQLPageSize = 1000;
    }
}
