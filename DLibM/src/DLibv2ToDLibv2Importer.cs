/*
 * Copies data from one DLib database into another: descriptions rows are merged by their
 * ("description id", "os version") key, and events rows are appended. The constructor reads paths,
 * names and passwords from command parameters, checks the anonymization passwords against
 * EncryptionSettings and opens both databases, recording the outcome in syntaxOK, anonPassOK and
 * connectionsOK; Import refuses to run unless all three hold. Import first calls MergeTables,
 * which collects the destination keys through GetDestinationKeys and inserts only source rows with
 * unseen keys, then AppendToTable copies the filtered events in chunks. SyncDbs instead copies the
 * source events beyond the destination's row count, then merges descriptions.
 */
using System;
using System.Collections.Generic;

using LANDETROLog = Logger.LANDETROLog;

using MiscUtils.Cmd;
using Filtering;
using DLibCommon.Interfaces;
using DLibConnector;
using DLibCommon.Meta;
using DLibCommon;
using DLibCommon.Row;
using DLibCommon.Query;
using DLibCommon.Comparers;
using EncUtils = selmcrmi.EncryptionSettings;

namespace DLibM {
    public class DLibv2ToDLibv2Importer {
        /// <summary>
        /// Orders key tuples column by column with one comparer per key column type: string columns
        /// get ByteArrayStringComparer, all others ByteArrayComparer. It is the ordering of the
        /// destination key SortedSet, so two keys count as the same only when this returns 0.
        /// </summary>
        private class ByteListComparer : IComparer<List<byte[]>> {
            private List<ByteArrayComparer> comparersList;

            public ByteListComparer(List<TypeCode> typesList) {
                // A null types list yields no column comparers, so any two non-null tuples of
                // equal length compare as equal.
                if (typesList == null) {
                    comparersList = new List<ByteArrayComparer>();
                }
                else {
                    comparersList = new List<ByteArrayComparer>(typesList.Count);

                    foreach (TypeCode t in typesList) {
                        comparersList.Add(t == TypeCode.String ? (ByteArrayComparer)new ByteArrayStringComparer() : new ByteArrayComparer());
                    }
                }
            }

            public int Compare(List<byte[]> v1, List<byte[]> v2) {
                int c1, c2, i;
                
                // Null sorts before any tuple, and two nulls are equal.
                if (v1 == null) {
                    if (v2 == null) {
                        return 0;
                    }
                    return -1;
                }
                if (v2 == null) {
                    return +1;
                }

                c1 = v1.Count;
                c2 = v2.Count;

                // Shorter tuples sort first and the length difference is returned as is, e.g. 2
                // elements against 1 gives 1.
                if ((i = (c1 - c2)) != 0) {
                    return i;
                }

                // Elements past the number of comparers are not compared, so tuples that differ
                // only there count as equal.
                int min = Math.Min(c1, comparersList.Count);
                for (i = 0; i < min; i++) {
                    int r = comparersList[i].Compare(v1[i], v2[i]);
                    if (r != 0) {
                        return r;
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Outcome flags read by callers: syntaxOK once all four path and name parameters are
        /// present, connectionsOK once both databases opened, isAnonymized while supplied
        /// anonymization passwords apply.
        /// </summary>
        private Boolean syntaxOK,
                        connectionsOK,
                        isAnonymized;

        /// <summary>
        /// Starts true and drops to false only when anonpass1 is supplied, until both passwords
        /// pass the check.
        /// </summary>
        private Boolean anonPassOK = true;

        private IDBase sourceDB,
                       destinationDB;

        private String destinationPath = "",
                       destinationName = "",
                       destinationEncPass = "",

                       sourcePath = "",
                       sourceName = "",
                       sourceEncPass = "";

        private String anonpass1 = "",
                       anonpass2 = "";

        /// <summary>
        /// Set just before the destination is opened: true when no destination database existed at
        /// that moment.
        /// </summary>
        private Boolean newDestinationDB;
        /// <summary>
        /// Taken from the markEventsAsDeleted switch; when set, Import flags the copied source
        /// events as deleted.
        /// </summary>
        private Boolean deleteCopiedEvents;
        public Boolean NewDestinationDB {
            get {
                return newDestinationDB;
            }
        }

        /// <summary>
        /// Every early return leaves connectionsOK false, so Import will refuse to run; only the
        /// open step throws, after logging the exception.
        /// </summary>
        public DLibv2ToDLibv2Importer(Params cmdParams) {
            syntaxOK = false;
            connectionsOK = false;
            isAnonymized = false;
            anonPassOK = true;
            deleteCopiedEvents = false;

            // Without any one of these four parameters syntaxOK stays false and nothing else is
            // read.
            if (!cmdParams.HasParameter("destinationPath") ||
                !cmdParams.HasParameter("destinationName") ||
                !cmdParams.HasParameter("sourcePath") ||
                !cmdParams.HasParameter("sourceName")) {
                return;
            }

            destinationPath = cmdParams.FetchParamValue("destinationPath");
            destinationName = cmdParams.FetchParamValue("destinationName");
            if (cmdParams.HasParameter("destinationEncPass")) {
                destinationEncPass = cmdParams.FetchParamValue("destinationEncPass");
            }

            sourcePath = cmdParams.FetchParamValue("sourcePath");
            sourceName = cmdParams.FetchParamValue("sourceName");
            if (cmdParams.HasParameter("sourceEncPass")) {
                sourceEncPass = cmdParams.FetchParamValue("sourceEncPass");
            }

            if (cmdParams.HasParameter("anonpass1")) {
                anonpass1 = cmdParams.FetchParamValue("anonpass1");
                // anonpass2 defaults to empty when absent; anonPassOK is held false until the
                // check below passes.
                anonpass2 = cmdParams.HasParameter("anonpass2") ? cmdParams.FetchParamValue("anonpass2") : "";
                isAnonymized = true;
                anonPassOK = false;
            }

            deleteCopiedEvents = cmdParams.HasSimpleParam("markEventsAsDeleted");

            syntaxOK = true;

            // Three cases: passwords given and anonymization on, they must equal Password1 and
            // Password2 in turn; passwords given but anonymization off, they are ignored and
            // isAnonymized is cleared; no passwords but anonymization on, construction stops with
            // anonPassOK true yet connectionsOK false.
            if (isAnonymized) {
                if (EncUtils.AnonymizeData) {
                    if (anonpass1 != EncUtils.Password1) {
                        Console.WriteLine("Anonymization password is incorrect. No import will be performed.");
                        LANDETROLog.LogError("Anonymization password is incorrect. No import will be performed.");
                        return;
                    }
                    if (anonpass2 != EncUtils.Password2) {
                        Console.WriteLine("Anonymization passwords are incorrect. No import will be performed.");
                        LANDETROLog.LogError("Anonymization passwords are incorrect. No import will be performed.");
                        return;
                    }
                }
                else {
                    isAnonymized = false;
                }
                anonPassOK = true;
            }
            else if (EncUtils.AnonymizeData) {
                Console.WriteLine("No anonymization passwords were supplied, but anonymization applies.");
                LANDETROLog.LogError("No anonymization passwords were supplied, but anonymization applies.");
                return;
            }

            try {
                // The source is opened with isSource true, so a missing source throws; the
                // destination existence test runs before its open so NewDestinationDB reflects the
                // state before opening.
                DLibMUtils.OpenDLibv2(sourcePath, sourceName, sourceEncPass, out sourceDB, true);
                newDestinationDB = !DLibAPI.DBaseExists(destinationPath, destinationName);
                DLibMUtils.OpenDLibv2(destinationPath, destinationName, destinationEncPass, out destinationDB, false);
            }
            catch (Exception ex) {
                Console.WriteLine(ex.ToString());
                LANDETROLog.LogError(ex.ToString());
                throw;
            }
            
            connectionsOK = true;
            
        }

        public Boolean SyntaxOK {
            get {
                return syntaxOK;
            }
        }

        /// <summary>
        /// True only when both databases opened and the anonymization check passed; parameter
        /// syntax is reported separately by SyntaxOK.
        /// </summary>
        public Boolean SemanticOK {
            get {
                return connectionsOK && anonPassOK;
            }
        }

        public Boolean ConnectionsOK {
            get {
                return connectionsOK;
            }
        }

        public Boolean AnonPassOK {
            get {
                return anonPassOK;
            }
        }

        /// <summary>
        /// Treats the destination events table as a prefix of the source: it counts the rows of
        /// each, copies source rows from position dstCnt onward in batches of up to 1000, then
        /// merges descriptions. It makes none of Import's checks, so it needs a constructor run
        /// that opened both databases.
        /// </summary>
        public void SyncDbs() {
            Console.WriteLine("Appending to events table...");
            LANDETROLog.LogInfo("Appending to events table...");
            int error;
            string errorStr;
            
            // No filter lines are passed; the resulting row counts of the two tables decide how
            // many source rows are copied.
            string srcQry = DLibAPI.TableAddQuery(sourceDB.GetTable("events"),
                                                  new List<FilterLine>(),
                                                  null,
                                                  out error,
                                                  out errorStr, EvaluationPolicy.Asynchronous, QueryCompileMode.normal);

            sourceDB.GetTable("events").RunQuery(srcQry, true);
            long srcCnt = sourceDB.GetTable("events").QueryGetResultsCount(srcQry);

            string dstQry = DLibAPI.TableAddQuery(destinationDB.GetTable("events"),
                                                  new List<FilterLine>(),
                                                  null,
                                                  out error,
                                                  out errorStr, EvaluationPolicy.Asynchronous, QueryCompileMode.normal);

            destinationDB.GetTable("events").RunQuery(dstQry, true);
            long dstCnt = destinationDB.GetTable("events").QueryGetResultsCount(dstQry);

            // When the destination already has as many rows or more, nothing is copied.
            if (srcCnt > dstCnt) {
                Console.WriteLine("We have {0} records to copy to destination database.", srcCnt - dstCnt);
                LANDETROLog.LogInfo("We have {0} records to copy to destination database.", srcCnt - dstCnt);

                IDTable dstTbl = destinationDB.GetTable("events");
                DTableInfo info = dstTbl.Info;
                while (srcCnt > dstCnt) {
                    // cnt is the inclusive end offset of the fetch, so each batch holds cnt + 1
                    // rows: with 2500 rows missing the batches are 1000, 1000 and 500 (cnt 999,
                    // 999, 499).
                    long cnt = Math.Min(srcCnt - dstCnt - 1, 999);
                    List<DRow> rows = sourceDB.GetTable("events").QueryGetResults(srcQry, dstCnt, dstCnt + cnt);

                    List<DRow> res = RowUtils.CreateNRows(rows.Count,
                                                          dstTbl,
                                                          info,
                                                          dstTbl.NumFixedCols);

                    for (Int32 i = 0; i < rows.Count; i++) {
                        // Each source row is converted through its data-row form into a new row
                        // built against the destination table's info.
                        res[i].FromDataRow(rows[i].ToDataRow(), info, dstTbl);
                    }
                    
                    if (!dstTbl.Insert(res)) {
                        throw new Exception("Error when inserting into table " + dstTbl.Name + ". Check dlib logs for details.");
                    }
                    dstCnt += (cnt + 1);
                    // Table info is read again after each insert so the next batch is built
                    // against the table's current state.
                    info = dstTbl.Info;
                    Console.WriteLine("Copied {0} records, {1} records remaining.", (cnt + 1), Math.Max(0, srcCnt - dstCnt));
                    LANDETROLog.LogInfo("Copied {0} records, {1} records remaining", (cnt + 1), Math.Max(0, srcCnt - dstCnt));
                }
            }

            Console.WriteLine("Events table appended.");
            LANDETROLog.LogInfo("Events table appended.");

            // The count queries are removed before the descriptions merge, which adds queries of
            // its own.
            sourceDB.GetTable("events").RemoveQuery(srcQry);
            destinationDB.GetTable("events").RemoveQuery(dstQry);
            Console.WriteLine("Sync queries removed.");
            LANDETROLog.LogInfo("Sync queries removed.");

            Console.WriteLine("Merging descriptions tables...");
            LANDETROLog.LogInfo("Merging descriptions tables...");
            MergeTables(sourceDB.GetTable("descriptions"), destinationDB.GetTable("descriptions"), new List<String>() {
                "description id",
                "os version"
            });
            
            Console.WriteLine("Descriptions tables merged.");
            LANDETROLog.LogInfo("Descriptions tables merged.");
        }

        /// <summary>
        /// Runs only when syntax, connections and anonymization checks passed and both databases
        /// yield their descriptions and events tables; each failed check logs and returns without
        /// throwing. Descriptions are merged before events are appended, and any exception during
        /// the copy is logged and rethrown.
        /// </summary>
        public void Import(List<FilterLine> sourceFilter) {
            if (!SyntaxOK) {
                Console.WriteLine("Import parameter syntax is invalid. No import will be performed.");
                LANDETROLog.LogError("Import parameter syntax is invalid. No import will be performed.");
                return;
            }
            if (!connectionsOK) {
                Console.WriteLine("There was a problem connecting to the databases. No import will be performed.");
                LANDETROLog.LogError("There was a problem connecting to the databases. No import will be performed.");
                return;
            }
            if (!anonPassOK) {
                Console.WriteLine("Anonymization passwords are incorrect. No import will be performed.");
                LANDETROLog.LogError("Anonymization passwords are incorrect. No import will be performed.");
                return;
            }

            IDTable sourceDescriT = sourceDB.GetTable("descriptions");
            if (sourceDescriT == null) {
                Console.WriteLine("Could not obtain the description table from the source database {0}, on path {1}", sourceName, sourcePath);
                LANDETROLog.LogError("Could not obtain the description table from the source database {0}, on path {1}", sourceName, sourcePath);
                return;
            }
            IDTable sourceEventsT = sourceDB.GetTable("events");
            if (sourceEventsT == null) {
                Console.WriteLine("Could not obtain the events table from the source database {0}, on path {1}", sourceName, sourcePath);
                LANDETROLog.LogError("Could not obtain the events table from the source database {0}, on path {1}", sourceName, sourcePath);
                return;
            }
            IDTable destDescriT = destinationDB.GetTable("descriptions");
            if (destDescriT == null) {
                Console.WriteLine("Could not obtain the description table from the destination database {0}, on path {1}", destinationName, destinationPath);
                LANDETROLog.LogError("Could not obtain the description table from the destination database {0}, on path {1}", destinationName, destinationPath);
                return;
            }
            IDTable destEventsT = destinationDB.GetTable("events");
            if (destEventsT == null) {
                Console.WriteLine("Could not obtain the events table from the destination database {0}, on path {1}", destinationName, destinationPath);
                LANDETROLog.LogError("Could not obtain the events table from the destination database {0}, on path {1}", destinationName, destinationPath);
                return;
            }

            try {
                // Descriptions rows are identified by these two columns together; a source row is
                // copied only when this pair is not already in the destination.
                List<String> keys = new List<String>(2);
                keys.Add("description id");
                keys.Add("os version");

                Console.WriteLine("Merging descriptions tables...");
                LANDETROLog.LogInfo("Merging descriptions tables...");
                // Progress is reported as tasks done out of six plus a percentage; the append
                // phase later reports from 20 up to 100 percent.
                DLibMUtils.DisplayProgressInfo(6, 3, 5, "Merge tables!", "");

                MergeTables(sourceDescriT, destDescriT, keys);

                Console.WriteLine("Descriptions tables merged.");
                LANDETROLog.LogInfo("Descriptions tables merged.");

                Console.WriteLine("Appending to events table...");
                LANDETROLog.LogInfo("Appending to events table...");
                DLibMUtils.DisplayProgressInfo(6, 3, 5, "Append records!", "");

                String importFilterStr;
                AppendToTable(sourceEventsT, destEventsT, sourceFilter, out importFilterStr);

                Console.WriteLine("Events table appended.");
                LANDETROLog.LogInfo("Events table appended.");

                if (deleteCopiedEvents) {
                    // Must run before RemoveQuery below, since it marks the rows selected by the
                    // import query's ID; a non-zero return is only logged, never thrown.
                    Int32 err = sourceEventsT.MarkDeletedFlag(importFilterStr, true);
                    if (err == 0) {
                        Console.WriteLine("Copied events where marked as deleted in source.");
                        LANDETROLog.LogInfo("Copied events where marked as deleted in source.");
                    }
                    else {
                        Console.WriteLine("Copied events where NOT marked as deleted in source. Error code is {0}.", err);
                        LANDETROLog.LogInfo("Copied events where NOT marked as deleted in source. Error code is {0}.", err);
                    }
                }

                // Also reached when AppendToTable found no rows, since it returns early but still
                // hands back the query ID.
                sourceEventsT.RemoveQuery(importFilterStr);
                Console.WriteLine("Source filter query removed.");
                LANDETROLog.LogInfo("Source filter query removed.");

                DLibMUtils.DisplayProgressInfo(6, 6, 100, "Copy data finished!", "");
            }
            catch (Exception exc) {
                Console.WriteLine("Import failed with the following exception: " + exc.ToString());
                LANDETROLog.LogInfo("Import failed with the following exception: " + exc.ToString());

                throw;
            }
        }

        /// <summary>
        /// Reads every destination row in chunks of 2048 and collects the key column values, in
        /// keyColumnNames order, into a SortedSet ordered by ByteListComparer, so a repeated key is
        /// stored once. The key column types are returned as well, for MergeTables to compare with
        /// the source.
        /// </summary>
        private void GetDestinationKeys(IDTable destinationTable, List<String> keyColumnNames, out SortedSet<List<byte[]>> destinationKeys, out List<TypeCode> destinationTypesList) {
            destinationKeys = null;
            List<Int16> destinationIndexList;
            GetMetaForCols(destinationTable.Info, keyColumnNames, out destinationTypesList, out destinationIndexList);
            destinationKeys = new SortedSet<List<byte[]>>(new ByteListComparer(destinationTypesList));
            
            int error;
            string errorStr;
            string destQueryID = DLibAPI.TableAddQuery(destinationTable, null, null, out error, out errorStr, EvaluationPolicy.Asynchronous, QueryCompileMode.normal);
            // A failed query creation throws with the library's error text instead of reading
            // rows.
            if (error == 0) {
                destinationTable.RunQuery(destQueryID, true);
                Int64 destResultCount = destinationTable.QueryGetResultsCount(destQueryID);
                if (destResultCount < 0) {
                    throw new Exception("Error querying table " + destinationTable.DBase.Id + "::" + destinationTable.Name + " record count. Error code: " + destResultCount);
                }

                Console.WriteLine("Destination descriptions table has {0} records.", destResultCount);
                LANDETROLog.LogInfo("Destination descriptions table has {0} records.", destResultCount);
                Int64 chunkSize = 2048;
                Int64 pos = 0;
                while (pos < destResultCount) {
                    // Inclusive range end: for 5000 rows the fetches cover 0-2047, 2048-4095 and
                    // 4096-4999.
                    Int64 lend = Math.Min(pos + chunkSize - 1, destResultCount - 1);
                    List<DRow> rows = destinationTable.QueryGetResults(destQueryID, pos, lend);
                    if (rows == null) {
                        throw new Exception("Records could not be fetched for table " + destinationTable.DBase.Id + "::" + destinationTable.Name);
                    }

                    foreach (DRow r in rows) {
                        List<byte[]> key = new List<byte[]>(keyColumnNames.Count);
                        foreach (Int16 i in destinationIndexList) {
                            key.Add(r.GetValue(i));
                        }
                            
                        // Adding an equal key leaves a SortedSet unchanged, so Count below is the
                        // number of distinct keys, not rows.
                        destinationKeys.Add(key);
                    }
                    pos = lend + 1;
                }
                Console.WriteLine("Destination descriptions table contains {0} distinct keys.", destinationKeys.Count);
                LANDETROLog.LogInfo("Destination descriptions table contains {0} distinct keys.", destinationKeys.Count);

                destinationTable.RemoveQuery(destQueryID);
                Console.WriteLine("Destination descriptions query removed.");
                LANDETROLog.LogInfo("Destination descriptions query removed.");
            }
            else {
                throw new Exception("Error adding query for table " + destinationTable.DBase.Id + "::" + destinationTable.Name + ": " + errorStr);
            }
        }

        /// <summary>
        /// Copies into the destination each source row whose key tuple is not in the destination
        /// key set, and adds each copied key to that set, so duplicates within the source are
        /// copied once. Rows gather in a buffer of 1000 that is inserted and replaced whenever it
        /// fills, with the remainder inserted after the last fetch.
        /// </summary>
        private void MergeTables(IDTable sourceTable, IDTable destinationTable, List<String> keyColumnNames) {
            SortedSet<List<byte[]>> destinationKeys;
            List<TypeCode> destinationTypesList;
            GetDestinationKeys(destinationTable, keyColumnNames, out destinationKeys, out destinationTypesList);

            List<TypeCode> sourceTypesList;
            List<Int16>    sourceIndexList;
            GetMetaForCols(sourceTable.Info, keyColumnNames, out sourceTypesList, out sourceIndexList);

            // Both type lists come from the same column names through GetMetaForCols, which throws
            // on a missing column, so they have equal length here.
            for (int i = 0; i < destinationTypesList.Count; i++) {
                if (destinationTypesList[i] != sourceTypesList[i]) {
                    throw new Exception("Key column types in source and destination do not match.");
                }
            }

            int error;
            string errorStr;
            string sourceQueryID = DLibAPI.TableAddQuery(sourceTable, null, null, out error, out errorStr, EvaluationPolicy.Asynchronous, QueryCompileMode.normal);
            if (error != 0) {
                throw new Exception("Error adding query for table " + sourceTable.DBase.Id + "::" + sourceTable.Name + ": " + errorStr);
            }

            sourceTable.RunQuery(sourceQueryID, true);
            Int64 sourceResultCount = sourceTable.QueryGetResultsCount(sourceQueryID);

            if (sourceResultCount < 0) {
                throw new Exception("Error querying table " + sourceTable.DBase.Id + "::" + sourceTable.Name + " record count. Error code: " + sourceResultCount);
            }

            Console.WriteLine("Source descriptions table has {0} records.", sourceResultCount);
            LANDETROLog.LogInfo("Source descriptions table has {0} records.", sourceResultCount);

            // Only the source's fixed columns are copied, matched to destination columns by name.
            DTableInfo info = sourceTable.Info;
            Int32 numCols = info.NumFixedCols;
            Int32 insertChunkSize = 1000;
            // A fresh buffer is created after each full insert rather than the inserted one being
            // refilled.
            List<DRow> wantInsert = RowUtils.CreateNRows(insertChunkSize, destinationTable, destinationTable.Info, destinationTable.NumFixedCols);
            Int32 currInsertCnt = 0,
                  accInserts = 0,
                  accSkips = 0;

            Int64 fetchChunkSize = 2048;
            Int64 pos = 0;
            while (pos < sourceResultCount) {
                Int64 lend = Math.Min(pos + fetchChunkSize - 1, sourceResultCount - 1);
                List<DRow> rows = sourceTable.QueryGetResults(sourceQueryID, pos, lend);
                if (rows == null) {
                    throw new Exception("Records could not be fetched for table " + sourceTable.DBase.Id + "::" + sourceTable.Name);
                }
                
                foreach (DRow r in rows) {
                    List<byte[]> key = new List<byte[]>(keyColumnNames.Count);
                    foreach (Int32 i in sourceIndexList) {
                        key.Add(r.GetValue((Int16)i));
                    }
                    // Lookup uses ByteListComparer equality, so string key columns compare through
                    // ByteArrayStringComparer.
                    if (!destinationKeys.Contains(key)) {
                        for (Int16 i = 0; i < numCols; i++) {
                            wantInsert[currInsertCnt].SetValue(info.Columns[i].Name, r.GetValue(i));
                        }
                        currInsertCnt++;
                        if (currInsertCnt == insertChunkSize) {
                            if (!destinationTable.Insert(wantInsert)) {
                                throw new Exception("Error when inserting into table " + destinationTable.Name + ". Check dlib logs for details.");
                            }
                            wantInsert = RowUtils.CreateNRows(insertChunkSize, destinationTable, destinationTable.Info, destinationTable.NumFixedCols);
                            currInsertCnt = 0;
                        }
                        accInserts++;
                        // Recording the key here makes a later source row with the same key count
                        // as a skip.
                        destinationKeys.Add(key);
                    }
                    else {
                        accSkips++;
                    }
                }
                pos = lend + 1;
            }

            // Flushes the final partial batch: only the currInsertCnt filled rows of the buffer.
            if (currInsertCnt > 0) {
                if (!destinationTable.Insert(wantInsert.GetRange(0, currInsertCnt))) {
                    throw new Exception("Error when inserting into table " + destinationTable.Name + ". Check dlib logs for details.");
                }
                currInsertCnt = 0;
            }

            Console.WriteLine("{0} source descriptions records were added, {1} were skipped as duplicates.", accInserts, accSkips);
            LANDETROLog.LogInfo("{0} source descriptions records were added, {1} were skipped as duplicates.", accInserts, accSkips);

            sourceTable.RemoveQuery(sourceQueryID);
            Console.WriteLine("Source descriptions query removed.");
            LANDETROLog.LogInfo("Source descriptions query removed.");
        }

        /// <summary>
        /// Returns the column number and type of each named column in the order of columnNames, so
        /// the two lists line up with each other and with key tuples built from them; a missing
        /// column throws.
        /// </summary>
        private void GetMetaForCols(DTableInfo tableInfo, List<String> columnNames, out List<TypeCode> typesList, out List<Int16> indexList) {
            typesList = new List<TypeCode>(columnNames.Count);
            indexList = new List<Int16>(columnNames.Count);
            Int16 i;
            foreach (String s in columnNames) {
                if (tableInfo.HasCol(s)) {
                    i = tableInfo.GetColNoByName(s);
                    indexList.Add(i);
                    typesList.Add(tableInfo.Columns[i].Type);
                }
                else {
                    throw new Exception("Column " + s + " was not found in table " + tableInfo.Name + ".");
                }
            }
        }

        /// <summary>
        /// Runs the caller's filter on the source, then copies the matching rows in chunks of 1000:
        /// fixed columns first, then each row's dynamic values except "is deleted", then one insert
        /// per chunk. The query ID goes back to the caller, which uses it to mark copied rows
        /// deleted and then removes it; it stays registered even when nothing matched.
        /// </summary>
        private void AppendToTable(IDTable sourceTable, IDTable destinationTable, List<FilterLine> sourceFilter, out String importFilterStringID) {
            int iError;
            String sErrorStr;
            importFilterStringID = DLibAPI.TableAddQuery(sourceTable, sourceFilter, null, out iError, out sErrorStr, EvaluationPolicy.Asynchronous, QueryCompileMode.normal);
            if (iError == 0) {
                DLibMUtils.DisplayProgressInfo(6, 4, 20, "Append records!", "Executing copy filter query...");
                Console.WriteLine("Executing copy filter query...");
                LANDETROLog.LogInfo("Executing copy filter query...");
                sourceTable.RunQuery(importFilterStringID, true);
                Int64 copyCnt = sourceTable.QueryGetResultsCount(importFilterStringID);

                // Every negative count throws; -3, -4 and -1 carry their own messages, any other
                // negative value a generic one.
                switch (copyCnt) {
                    case -3:
                        throw new Exception("Unexpected uninitialized progress object error after query finished.");
                    case -4:
                        throw new Exception("Unexpected query not found error on a just added query.");
                    case -1:
                        throw new Exception("Unexpected query execution in progress error on a synchronous query.");
                    default:
                        if (copyCnt < 0) {
                            throw new Exception("Unexpected error code " + copyCnt + " on query execution.");
                        }
                        break;
                }

                Console.WriteLine("Copy filter query executed. Record count for copy is {0}.", copyCnt);
                LANDETROLog.LogInfo("Copy filter query executed. Record count for copy is {0}.", copyCnt);

                if (copyCnt == 0) {
                    return;
                }

                Int64 fetchChunk = 1000; //Fetch this number of records at each step.
                Int64 start = 0;
                Double progTestimate = 0,
                       percentPerFetch = 0,
                       accPercentEstimate = 0;

                // The 80 points from 20 to 100 percent are split evenly across fetches: 2500 rows
                // need ceil(2.5) = 3 fetches of 26.67 each, displayed as 46, 73 and 100.
                progTestimate = (Double)copyCnt / fetchChunk;
                progTestimate = Math.Ceiling(progTestimate);

                // 80% of the progress bar assigned to fetches
                percentPerFetch = 80 / progTestimate;

                Int32 resPercent = 0;
                DTableInfo info = sourceTable.Info;
                Int32 numCols = sourceTable.NumFixedCols;

                do {
                    Int64 lend = Math.Min(start + fetchChunk - 1, copyCnt - 1);

                    List<DRow> rows = sourceTable.QueryGetResults(importFilterStringID, start, lend);
                    // A missing or empty chunk throws, since every position below copyCnt is
                    // expected to be fetchable.
                    if (rows == null || rows.Count == 0) {
                        throw new Exception("Could not fetch rows of table " + sourceTable.Name + ", from " + start + " to " + lend + ". Check DLib log for details.");
                    }

                    // n is the size of the requested range, and both copy loops index the fetched
                    // rows by it.
                    Int32 n = (Int32)(lend - start + 1);
                    List<DRow> rowsToInsert = RowUtils.CreateNRows(n,
                                                                   destinationTable,
                                                                   destinationTable.Info,
                                                                   destinationTable.NumFixedCols);
                    for (Int32 i = 0; i < n; i++) {
                        for (Int16 c = 0; c < numCols; c++) {
                            rowsToInsert[i].SetValue(info.Columns[c].Name, rows[i].GetValue(c));
                        }
                    }

                    Int64 count = 0;

                    for (Int32 i = 0; i < n; i++) {
                        // From the second row on, each row is updated with the destination table
                        // and the previous row's table info before its dynamic values are set.
                        if (i > 0) {
                            rowsToInsert[i].UpdateTable(destinationTable, rowsToInsert[i - 1].TableInfo);
                        }

                        foreach (KeyValuePair<Int16, Byte[]> pair in rows[i].DynValues) {
                            String colName = info.Columns[pair.Key].Name;
                        
                            // The source's "is deleted" dynamic value is never copied onto the new
                            // row.
                            if (colName.Equals("is deleted", StringComparison.InvariantCultureIgnoreCase)) {
                                continue;
                            }

                            // SafeSetValue is given the source column's type, looked up by the
                            // column name.
                            rowsToInsert[i].SafeSetValue(colName, pair.Value, info.GetColumnType(info.GetColNoByName(colName)));
                        }

                        count += rows[i].DynValues.Count;
                    }
                    
                    // Every row of the chunk is prepared before the single Insert call for the
                    // chunk.
                    for (Int32 i = 0; i < n; i++) {
                        rowsToInsert[i].PrepareForInsert();
                    }

                    if (!destinationTable.Insert(rowsToInsert)) {
                        throw new Exception("Could not insert into destination table source rows from " + start + " to " + lend + ". Check DLib log for details.");
                    }

                    accPercentEstimate += percentPerFetch;
                    resPercent = (Int32)Math.Floor(accPercentEstimate);

                    DLibMUtils.DisplayProgressInfo(6, 5, 20 + resPercent, "Append records!", String.Format("Appended records from {0} to {1}.", start, lend));
                    Console.WriteLine("Appended records from {0} to {1}.", start, lend);
                    LANDETROLog.LogInfo("Appending records from {0} to {1}.", start, lend);

                    // The loop ends once the next start reaches copyCnt, which is at least 1 here
                    // because a zero count returned earlier.
                    start = lend + 1;
                } while (start < copyCnt);
            }
            else {
                throw new Exception("Error adding query for table " + sourceTable.DBase.Id + "::" + sourceTable.Name + ": " + sErrorStr);
            }
        }
    }
}
