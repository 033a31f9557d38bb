/*
 * Keeps an in-memory cache of event description entries for the "descriptions" table of the main
 * database, and reads single event records from a local or remote event log. Entries are indexed
 * in two ways: by a key built from event ID, flags and source hash, and by description ID. The
 * constructor loads every stored row. AddDescription queues new entries in a pending table and
 * registers them in the ID index right away. SynchronizeDescriptions later inserts the pending
 * entries into the table and moves them into the stored-key index. The static helpers turn an
 * event record into a description with %N placeholders and an XML template.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Security;
using System.Text;


using DLibCommon;
using DLibCommon.Row;
using DLibConnector;
using Logger;

namespace EvtMgrs
{
    /// <summary>
    /// One description row, shared by reference between the key tables and the ID index. Its fields
    /// mirror the columns that SaveDescriptionToInsertRowsList writes and
    /// LoadDescriptionsFromStorage reads back.
    /// </summary>
    public class DescriptionEntry
    {
        public int eventID;
        public int descriptionID;
        /// <summary>
        /// Holds the category ID passed to AddDescription and forms the second part of the cache
        /// key.
        /// </summary>
        public int flags;
        public string description = "";
        /// <summary>
        /// Formatted as hex eventID, '-', hex flags, then sourceHash with no separator between
        /// them. For example, event 4656, flags 12 and hash "ab12" give "1230-Cab12".
        /// DoesDescriptionExist builds its lookup key the same way, so the formats must stay
        /// identical.
        /// </summary>
        public string cacheKey;
        public string sourceHash = "";
        public string template = "";
        public string osVersion = "";
    }

    public class DescriptionsMgr
    {
        /// <summary>
        /// Entries already in storage, keyed by cacheKey. Pending entries are added here only after
        /// a successful synchronize.
        /// </summary>
        protected Hashtable lstDescriptions;
        /// <summary>
        /// Entries added since the last synchronize, keyed by cacheKey, waiting to be inserted into
        /// the table.
        /// </summary>
        protected Hashtable lstNewDescriptions;
        /// <summary>
        /// Keyed by description ID and covering both loaded and pending entries. It serves ID
        /// lookups and is how AddDescription finds a free ID.
        /// </summary>
        protected Hashtable lstDescriptionsID;
        
        /// <summary>
        /// Running total of description character lengths, used only in log messages.
        /// </summary>
        protected int descriptionSize;

        public string DatabaseID { get; private set; }

        /// <summary>
        /// Storage is read before the constructor returns. LoadDescriptionsFromStorage rethrows, so
        /// a load failure makes construction itself throw.
        /// </summary>
        public DescriptionsMgr()
        {
            LANDETROLog.LogInfo("Initializing descriptions mgr");
            lstDescriptions = Hashtable.Synchronized(new Hashtable());
            lstNewDescriptions = Hashtable.Synchronized(new Hashtable());
            lstDescriptionsID = Hashtable.Synchronized(new Hashtable());
            
            LoadDescriptionsFromStorage();
        }

        ~DescriptionsMgr()
        {
        }


        /// <summary>
        /// Fills the pre-created row at index _entryNo from the entry. Returns false, after
        /// logging, on a null argument, an index outside lstRows, or any SetValue error.
        /// </summary>
        protected bool SaveDescriptionToInsertRowsList(List<DRow> lstRows, DescriptionEntry entry, int _entryNo)
        {
            try
            {
                
                if (lstRows == null || entry == null)
                    throw new Exception("NULL param");

                DRow row = lstRows[_entryNo];
                row.SetValue("event id",      ByteConverter.ToByteArray(entry.eventID));
                row.SetValue("description id", ByteConverter.ToByteArray(entry.descriptionID));
                row.SetValue("flags", ByteConverter.ToByteArray(entry.flags));
                row.SetValue("os version", ByteConverter.ToByteArray(entry.osVersion));
                row.SetValue("source hash", ByteConverter.ToByteArray(entry.sourceHash));
                // An empty description or template leaves that column unset. The loader maps a
                // missing value back to "" through its ?? new byte[0] fallback.
                if(entry.description.Length > 0)
                    row.SetValue("description", ByteConverter.ToByteArray(entry.description));
                if (entry.template.Length > 0)
                    row.SetValue("template", ByteConverter.ToByteArray(entry.template));
               
                return true;

            }
            catch (Exception except)
            {
                LANDETROLog.LogError("ERROR: unexpected error saving new description to row file list {0}, {1}" , except.Message, except.InnerException != null ? except.InnerException.Message : "");
            }

            return false;
        }

        /// <summary>
        /// Clears the stored-key index and refills it and the ID index from every row the query
        /// returns, reading the rows in batches.
        /// </summary>
        protected void LoadDescriptionsFromStorage()
        {
            DLibCommon.Interfaces.IDBase dBase = DLibConnector.DLibAPI.GetMainDBase();
            // DatabaseID is set before the try block, so it keeps its value even when loading
            // fails.
            this.DatabaseID = dBase.Id;

            DLibCommon.Interfaces.IDTable descriptionsTable = null;
            DLibCommon.Row.DRow row = null;

            int qError;
            long expectedResults = 0;
            string queryID = null;
            string errString = "";
            
            try
            {
                // Held for the whole reload, so key lookups in DoesDescriptionExist wait until the
                // refill is complete.
                lock (lstDescriptions)
                {
                    lstDescriptions.Clear();

                    descriptionsTable = dBase.GetTable("descriptions");

                    queryID = DLibConnector.DLibAPI.TableAddQuery(descriptionsTable, null, null,
                      out qError,
                      out errString, DLibCommon.Query.EvaluationPolicy.AlternateIndexOnly,
                      default(DLibCommon.Query.QueryCompileMode));

                    descriptionsTable.RunQuery(queryID, true);
                    // The result count fixes how many rows are fetched below.
                    expectedResults = descriptionsTable.QueryGetResultsCount(queryID);

                    LANDETROLog.LogInfo("Found {0} descriptions in the database", expectedResults);

                    int batchNo = 0;
                    int totalProcessed = 0;
                    if (expectedResults > 0)
                    {
                        // Batches cover positions _from+1 through _from+countToAdd. For 25000
                        // results, the requests are rows 0–9999, 10000–19999 and 20000–24999,
                        // which makes three batches.
                        const int batchSize = 10000;
                        long restToAdd = expectedResults;
                        long _from = -1;
                        while (restToAdd > 0)
                        {
                            long countToAdd = restToAdd > batchSize ? batchSize : restToAdd;
                            List<DRow> lstRowsOutOfDB = DLibConnector.DLibAPI.TableGetRows(descriptionsTable, _from + 1, _from + countToAdd, queryID);
                            _from += countToAdd;
                            for (int i = 0; i < lstRowsOutOfDB.Count; i++)
                            {
                                row = lstRowsOutOfDB[i];

                                DescriptionEntry de = new DescriptionEntry();

                                de.eventID = ByteConverter.ToInt32(row.GetValue("event id"));
                                de.descriptionID = ByteConverter.ToInt32(row.GetValue("description id"));
                                de.flags = ByteConverter.ToInt32(row.GetValue("flags"));

                                de.osVersion = ByteConverter.ToString(row.GetValue("os version"));
                                de.sourceHash = ByteConverter.ToString(row.GetValue("source hash"));
                                // Rows saved with an empty description or template have no value
                                // in that column, so null is turned into an empty byte array
                                // before conversion.
                                de.description = ByteConverter.ToString(row.GetValue("description") ?? new byte[0]);
                                de.template = ByteConverter.ToString(row.GetValue("template") ?? new byte[0]);

                                // Counted for every row read, including rows whose key is a
                                // duplicate.
                                descriptionSize += de.description.Length;

                                de.cacheKey = string.Format("{0:X}-{1:X}{2}", de.eventID, de.flags, de.sourceHash);

                                // If two rows share a cache key, the first one loaded stays in the
                                // index and later ones are only logged.
                                if (lstDescriptions.ContainsKey(de.cacheKey))
                                {
                                    LANDETROLog.LogWarning("Cache key already loaded: {0}, existing desc.id: {1}",
                                        de.cacheKey,
                                        ((DescriptionEntry)lstDescriptions[de.cacheKey]).descriptionID);
                                }
                                else
                                {
                                    lstDescriptions.Add(de.cacheKey, de);
                                }

                                // The ID index also keeps the first entry per ID, without a
                                // warning.
                                if (!lstDescriptionsID.ContainsKey(de.descriptionID))
                                    lstDescriptionsID.Add(de.descriptionID, de);


                                totalProcessed++;


                            }

                            restToAdd -= countToAdd;
                            batchNo++;
                        }

                        LANDETROLog.LogInfo("Processed {0}/{3} descriptions from storage in {1} entries with {2} batches", totalProcessed, lstDescriptionsID.Count, batchNo, expectedResults);
                    }
                }
            }
            catch (Exception exception)
            {
                LANDETROLog.LogError("ERROR: unexpected error loading descriptions from storage:{0}, {1}",
                    exception.Message, exception.InnerException != null ? exception.InnerException.Message : "");
                // The error is rethrown so the caller, and so the constructor, sees the failure.
                throw;
            }
        }


        /// <summary>
        /// Inserts every pending entry whose key is not already stored, then moves all pending
        /// entries into the stored-key index. Returns false if the table can't be reached or the
        /// insert fails; in both cases the pending entries are kept.
        /// </summary>
        public bool SynchronizeDescriptions()
        {
            try
            {
                // we save all the new descriptions
                DLibCommon.Interfaces.IDBase    dBase = null;
                DLibCommon.Interfaces.IDTable   descriptionsTable = null;
                List<DRow>                      lstRows = null;


                // A connection failure returns before the pending table is touched, so nothing is
                // lost.
                try
                {
                    dBase = DLibConnector.DLibAPI.GetMainDBase();
                    descriptionsTable = dBase.GetTable("descriptions");
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("ERROR: unexpected error connection to descriptions table from files {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : "");
                    return false;
                }

                // Locks are nested as pending first, then stored. AddDescription takes only the
                // pending lock, and DoesDescriptionExist takes the two locks one after the other,
                // never nested.
                lock (lstNewDescriptions)
                {
                    if(lstNewDescriptions.Count == 0)
                    {
                        LANDETROLog.LogInfo("Synchronized 0 descriptions, total desc len so far {0}", descriptionSize);
                        return true;
                    }

                    // One blank row is created per pending entry. Rows left unfilled because their
                    // key is already stored are trimmed below.
                    lstRows = DLibConnector.DLibAPI.MainDBaseCreateNRows("descriptions", lstNewDescriptions.Count);
                    
                    // currentRow is both the next row to fill and the count of filled rows. For
                    // example, 5 pending entries with 2 already stored leave currentRow at 3, and
                    // RemoveRange(3, 2) drops the two blank rows.
                    int currentRow = 0;
                        
                    lock (lstDescriptions)
                    {
                        foreach (DescriptionEntry ce in lstNewDescriptions.Values)
                        {
                            if (lstDescriptions.ContainsKey(ce.cacheKey))
                            {
                                LANDETROLog.LogWarning("Entry already present in cache {0}, {1}, {2}",
                                    ce.descriptionID,
                                    ce.eventID,
                                    ce.sourceHash);
                            }
                            else
                            {
                                SaveDescriptionToInsertRowsList(lstRows, ce, currentRow++);
                            }
                        }
                    }
                    
                    // After this, only the filled rows remain. currentRow counts the entries that
                    // were actually added.
                    lstRows.RemoveRange(currentRow, lstNewDescriptions.Count - currentRow);
                    lstRows.TrimExcess();

                    // Pending entries move to lstDescriptions and are cleared only once the insert
                    // has written them. If the insert fails, they stay pending for the next
                    // synchronize.
                    if (lstRows.Count > 0)
                    {
                        LANDETROLog.LogInfo("Saving {0} new descriptions into file storage.", lstRows.Count);
                        // Returning here leaves lstNewDescriptions unchanged, so the same entries
                        // are retried on the next call.
                        if (!descriptionsTable.Insert(lstRows))
                            return false;
                        LANDETROLog.LogInfo("Saved {0} new descriptions into file storage.", lstRows.Count);
                    }

                    lock (lstDescriptions)
                    {
                        // All pending entries are moved, including those skipped above. For those,
                        // the ContainsKey check keeps the entry that is already stored.
                        foreach (DescriptionEntry ce in lstNewDescriptions.Values)
                        {
                            if (!lstDescriptions.ContainsKey(ce.cacheKey))
                                lstDescriptions.Add(ce.cacheKey, ce);
                        }
                    }
                    lstNewDescriptions.Clear();
                }

                return true;
            }
            catch (Exception exception)
            {
                // This handler logs the stack trace; the others in the class log the inner
                // exception message.
                LANDETROLog.LogError("ERROR: unexpected error synchronizing descriptions {0}, {1}",
                            exception.Message,
                            exception.StackTrace != null ? exception.StackTrace.ToString () : "" );
            }

            return false;
        }

        /// <summary>
        /// Builds the same key as DescriptionEntry.cacheKey, with categoryID in the flags position.
        /// It looks in stored entries first, then pending ones, and puts the matching entry's ID in
        /// description_id. Otherwise description_id stays 0 and the method returns false.
        /// </summary>
        public bool DoesDescriptionExist(int eventID, int categoryID, string sourceHash, out int description_id)
        {
            description_id = 0;
            string key = string.Format("{0:X}-{1:X}{2}", eventID, categoryID, sourceHash);

            try
            {
                lock (lstDescriptions)
                {
                    if (lstDescriptions.ContainsKey(key))
                    {
                        description_id = ((DescriptionEntry)lstDescriptions[key]).descriptionID;
                        return true;
                    }
                }

                // Because the pending table is checked too, a description added but not yet
                // synchronized is found, and AddDescription's callers don't queue it twice.
                lock (lstNewDescriptions)
                {
                    if (lstNewDescriptions.ContainsKey(key))
                    {
                        description_id = ((DescriptionEntry)lstNewDescriptions[key]).descriptionID;
                        return true;
                    }
                }

                LANDETROLog.LogInfo("Description dose not exist for: {0}, {1}, {2}", eventID , categoryID , sourceHash);
            }
            catch (Exception exception)
            {
                LANDETROLog.LogError("ERROR: unexpected error checking if description exist: {0}, {1}. Params :{2}, {3}, {4}",
                    exception.Message,
                    exception.InnerException != null ? exception.InnerException.Message : "", eventID, categoryID, sourceHash);
            }

            return false;
        }

        /// <summary>
        /// Looks up by ID in lstDescriptionsID, which includes pending entries, so the text is
        /// available right after AddDescription.
        /// </summary>
        public bool GetDescription(int descriptionID, out string description)
        {
            description = "";
            DescriptionEntry de = null;
            try
            {
                if (lstDescriptionsID.ContainsKey(descriptionID))
                {
                    de = (DescriptionEntry)lstDescriptionsID[descriptionID];
                    description = de.description;
                    return true;
                }
                else
                {
                    LANDETROLog.LogWarning("Could not find description for desc id {0}", descriptionID);
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: error getting description for desc id {0},error: {1}", descriptionID, ex.Message);
            }
            return false;
        }


        /// <summary>
        /// Checks only the ID index. AddDescription calls this in a loop to skip IDs already in
        /// use, so each free ID it tests also writes an info log line.
        /// </summary>
        public bool DoesDescriptionExist(int descriptionID)
        {
            try
            {
                if (lstDescriptionsID.ContainsKey(descriptionID))
                {
                    return true;
                }

                LANDETROLog.LogInfo("Description does not exist for: {0}", descriptionID);
            }
            catch (Exception exception)
            {
                LANDETROLog.LogError("ERROR: unexpected error checking if description exist: {0}, {1}. Param: {2}",
                    exception.Message,
                    exception.InnerException != null ? exception.InnerException.Message : "", descriptionID);
            }

            return false;
        }

        /// <summary>
        /// Changes the template on the shared entry object, so every table holding that entry sees
        /// it. Only pending entries are written to storage later by SynchronizeDescriptions.
        /// </summary>
        public void UpdateTemplate(int _descriptionID, string _template)
        {
            lock (lstDescriptionsID)
            {
                if (lstDescriptionsID.ContainsKey(_descriptionID))
                {
                    DescriptionEntry de;
                    de = (DescriptionEntry)lstDescriptionsID[_descriptionID];
                    de.template = _template;
                }
            }
        }

        /// <summary>
        /// Reads the record with the given EventRecordID from the log named by category. It stops
        /// at the first record that yields a non-empty description, and on success fills the
        /// description with %N placeholders and, when the event has properties, the EventData
        /// template. Returns false if no record is found, every record fails, or the query fails.
        /// </summary>
        public bool GetDescriptionFromMachine(ref string descriptionWithPlaceHolders, ref string template, long recordId, string category, bool isLocalHost, string serverName, string domainName, string userName, string password)
        {
            descriptionWithPlaceHolders = string.Empty;
            template = string.Empty;
            EventLogSession session = null;
            string description = string.Empty;
            string descWithoutPlaceholders = string.Empty;
            
            bool success = false;

            LANDETROLog.LogInfo("Parameters for GetDescriptionFromMachine: serverName {0}, domainName {1}, userName {2}, recordId {3}, category {4}, is local host {5}.", serverName ?? string.Empty,
                                                                                                                                                              domainName ?? string.Empty,
                                                                                                                                                              userName ?? string.Empty,
                                                                                                                                                              recordId,
                                                                                                                                                              category ?? string.Empty,
                                                                                                                                                              isLocalHost.ToString());
            // There are three session kinds: the local machine, a remote machine with the current
            // credentials when userName is empty, and a remote machine with explicit credentials.
            if (isLocalHost)
            {
                session = new EventLogSession();
            }
            else
            {
                if (string.IsNullOrEmpty(userName))
                {
                    session = new EventLogSession(serverName);
                }
                else
                {
                    SecureString passwd = new SecureString();
                    foreach (char c in password)
                    {
                        passwd.AppendChar(c);
                    }
                    // The session takes the domain separately, so any domain part is removed from
                    // the user name first.
                    userName = RemoveDomainName(domainName, userName);
                    session = new EventLogSession(serverName, domainName, userName, passwd, SessionAuthentication.Default);
                    passwd.Dispose();
                }
            }

            // This XPath filter selects events by their System/EventRecordID value.
            string sEventQuery = "*[System/EventRecordID = " + recordId.ToString() + "]";
            EventLogQuery eventsQuery = new EventLogQuery(category, PathType.LogName, sEventQuery);
            eventsQuery.Session = session;

            
            try
            {
                EventLogReader logReader = new EventLogReader(eventsQuery);
                EventRecord eventInstance = logReader.ReadEvent();
                while (eventInstance != null)
                {
                    try
                    {
                        if (eventInstance.Properties.Count > 0)
                        {
                            // One empty string per property, so the formatted text shows the fixed
                            // parts of the message with every insertion empty.
                            List<string> args = new List<string>();
                            for (int i = 0; i < eventInstance.Properties.Count; i++)
                            {
                                args.Add(String.Empty);
                            }
                            descWithoutPlaceholders = eventInstance.FormatDescription((IEnumerable<object>)args);
                            description = eventInstance.FormatDescription();
                            // Both the real and the empty-argument texts must be non-empty,
                            // because the placeholder pass compares them character by character.
                            success = string.IsNullOrEmpty(description) ? false : string.IsNullOrEmpty(descWithoutPlaceholders) ? false : true;

                            if (success)
                            {
                                descriptionWithPlaceHolders = AddPlaceHoldersToDescription(descWithoutPlaceholders, description, eventInstance.Properties);
                                template = GetTeamplate(eventInstance);                               
                            }
                        }
                        else
                        {
                            // Without properties there is nothing to replace, so the formatted
                            // text is returned as it is and the template stays empty.
                            descriptionWithPlaceHolders = eventInstance.FormatDescription();
                            success = string.IsNullOrEmpty(descriptionWithPlaceHolders) ? false : true;
                        }
                        // A failure on one record is not final: the loop goes on to the next
                        // record the reader returns.
                        if (success)
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        LANDETROLog.LogError("ERROR: Cannot get description with placeholders or template: description {0},description without place holders {1}, description with place holders {2}, template {3}, error message: {4}", description, descWithoutPlaceholders, descriptionWithPlaceHolders,template , e.Message);
                        success = false;
                    }
                    eventInstance = logReader.ReadEvent();    
                }
            }
            catch (EventLogException exl)
            {
                // Only EventLogException is handled here, such as a query that can't reach the
                // host. The finally block disposes the session either way.
                LANDETROLog.LogError("Could not query the remote computer! " + exl.Message);
                success = false;
            }
            finally
            {
                session.Dispose();
            }

            return success;
        }

        private static string RemoveDomainName(string domainName, string userName)
        {
            var key = domainName + @"\";
            var pos = userName.IndexOf(key, 0, StringComparison.InvariantCultureIgnoreCase);
            if (pos > -1)
                return userName.Substring(pos + key.Length);
            // This second search uses the default culture-sensitive comparison, not the
            // case-insensitive one above.
            key = "@" + domainName;
            var pos2 = userName.IndexOf(key);
            if (pos2 > -1)
                return userName.Substring(0, pos2);
            return userName;
        }
        
        /// <summary>
        /// Rebuilds the description with %N in place of each property value. It walks the full text
        /// and compares it with the empty-argument text. Example with properties ["svc", "C:\a"]:
        /// the full text is "User svc opened C:\a" and the empty form is "User  opened ".
        /// Characters 0–4 match and are copied. At i=5 the texts differ, and "User "+"svc" equals
        /// the first 8 characters, so "%1" is emitted and i jumps past "svc". " opened " then
        /// matches. At i=16 the empty form has ended, "C:\a" fits, and the result is "User %1
        /// opened %2".
        /// </summary>
        public static string AddPlaceHoldersToDescription(string descWithoutPlaceholders, string description, IList<EventProperty> properties)
        {
            StringBuilder descriptionWithPlaceholdersBuild = new StringBuilder();
            StringBuilder matchedDescription = new StringBuilder();
            Dictionary<int, string> rankRegestry = new Dictionary<int, string>();
            bool found = false;

            for (int i = 0; i < description.Length; i++)
            {
                if (i < descWithoutPlaceholders.Length)
                { 
                    // The full prefix up to i is compared, so once a value has been found the
                    // texts must stay in step. Inserting the value into descWithoutPlaceholders
                    // below keeps them aligned.
                    if (description.Substring(0, i + 1).Equals(descWithoutPlaceholders.Substring(0, i + 1)))
                    {
                        descriptionWithPlaceholdersBuild.Append(description[i]);
                        matchedDescription.Append(description[i]);
                        continue;
                    }
                    else
                    {
                        // Tries each property not yet placed, in index order. The first value that
                        // exactly continues the matched text wins, so with two properties that
                        // could both fit, the lower index is used.
                        for (int j = 0; j < properties.Count; j++)
                        {
                            found = false;
                            if (!rankRegestry.ContainsKey(j) || !rankRegestry[j].Equals(properties[j].Value.ToString()))
                            {

                                if (i + properties[j].Value.ToString().Length <= description.Length)
                                {
                                    string compareStr = description.Substring(0, i + properties[j].Value.ToString().Length);
                                    if ((matchedDescription.ToString() + properties[j].Value.ToString()).Equals(compareStr))
                                    {
                                        // The value is put into the empty-argument text at the
                                        // same position, so the next prefix comparisons line up
                                        // again.
                                        descWithoutPlaceholders = descWithoutPlaceholders.Insert(i, properties[j].Value.ToString());
                                        matchedDescription.Append(properties[j].Value.ToString());
                                        descriptionWithPlaceholdersBuild.Append("%"+ (j+1).ToString());
                                        rankRegestry.Add(j, properties[j].Value.ToString());
                                        // The loop's own increment adds one more, so i moves to
                                        // the first character after the value.
                                        i = i + properties[j].Value.ToString().Length - 1;
                                        found = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                { 
                    // Past the end of the empty-argument text, only property values can account
                    // for the rest of the description. The search is the same one as above.
                    for (int j = 0; j < properties.Count; j++)
                    {
                        found = false;
                        if (!rankRegestry.ContainsKey(j) || !rankRegestry[j].Equals(properties[j].Value.ToString()))
                        {

                            if (i + properties[j].Value.ToString().Length <= description.Length)
                            {
                                string compareStr = description.Substring(0, i + properties[j].Value.ToString().Length);
                                if ((matchedDescription.ToString() + properties[j].Value.ToString()).Equals(compareStr))
                                {
                                    descWithoutPlaceholders = descWithoutPlaceholders.Insert(i, properties[j].Value.ToString());
                                    matchedDescription.Append(properties[j].Value.ToString());
                                    descriptionWithPlaceholdersBuild.Append("%" + (j + 1).ToString());
                                    rankRegestry.Add(j, properties[j].Value.ToString());
                                    i = i + properties[j].Value.ToString().Length - 1;
                                    found = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                // When no unused property fits, this falls back to the first property already
                // placed whose value is the text at this point, for values that appear more than
                // once.
                if (!found)
                {
                    foreach (var prop in rankRegestry)
                    {
                        if (i + prop.Value.Length <= description.Length && (matchedDescription.ToString() + prop.Value).Equals(description.Substring(0, i + prop.Value.Length)))
                        {
                            descWithoutPlaceholders = descWithoutPlaceholders.Insert(i, prop.Value);
                            matchedDescription.Append(prop.Value);
                            descriptionWithPlaceholdersBuild.Append("%" + (prop.Key + 1).ToString());
                            i = i + prop.Value.Length - 1;
                            found = true;
                            break;
                        }
                    }                
                }
            }

            // A character that no branch matches is not appended, and matchedDescription stops
            // advancing at that point.
            return descriptionWithPlaceholdersBuild.ToString();
        }

        /// <summary>
        /// Cuts the event XML from the first "&lt;EventData&gt;" through the first
        /// "&lt;/EventData&gt;". It then replaces any element text equal to property i's value with
        /// %(i+1). For example, "&gt;svc&lt;" becomes "&gt;%1&lt;". Without both tags the template
        /// is empty and the replacements do nothing.
        /// </summary>
        public static string GetTeamplate(EventRecord eventInstance)
        {
            string xmlEvent = eventInstance.ToXml();
            string template = string.Empty;
            string eventDataTag = "<EventData>";
            string closingEventDataTag = "</EventData>";
            if (!string.IsNullOrEmpty(xmlEvent) && xmlEvent.IndexOf(eventDataTag) != -1)
            {
                int eventDataPos = xmlEvent.IndexOf(eventDataTag);
                if (xmlEvent.IndexOf(closingEventDataTag) != -1)
                {
                    int closingEventDataPos = xmlEvent.IndexOf(closingEventDataTag);
                    template = (xmlEvent.Substring(eventDataPos, (closingEventDataPos + closingEventDataTag.Length) - eventDataPos));
                }
            }
            for(int i = 0 ; i < eventInstance.Properties.Count ; i++)
            {
                if(template.Contains(">" + eventInstance.Properties[i].Value.ToString() + "<"))
                {
                    // Replace changes every occurrence. If a later property has the same value,
                    // its text is already gone and it gets no placeholder of its own.
                    template = template.Replace(">" + eventInstance.Properties[i].Value.ToString() + "<", ">%" + (i + 1).ToString() + "<");
                }            
            }
            return template;
        }

        /// <summary>
        /// Queues a new entry under the first free ID at or after the requested one and passes that
        /// ID back through descriptionID. Example: the caller passes 100 and IDs 100 and 101 are
        /// taken. The checks advance descriptionID to 103 after 102 is found free, then the step
        /// back stores 102. It returns false, with descriptionID unchanged, if an entry with the
        /// same key is already pending.
        /// </summary>
        public bool AddDescription(ref int descriptionID, int eventID, int categoryID, string osVersion, string sourceHash, string description, string template)
        {
            try
            {
                DescriptionEntry de = new DescriptionEntry();
                de.descriptionID = descriptionID;
                de.eventID = eventID;
                de.flags = categoryID;
                de.sourceHash = sourceHash;
                de.description = description;
                de.template = template;
                de.osVersion = osVersion;
                de.cacheKey = string.Format("{0:X}-{1:X}{2}", de.eventID, de.flags, de.sourceHash);

                lock (lstNewDescriptions)
                {
                    if (lstNewDescriptions.ContainsKey(de.cacheKey))
                    {
                        LANDETROLog.LogWarning("This description is already marked for adding to the storage: {0}, {1}, {2}, {3}, {4}, {5}",
                            descriptionID,
                          eventID, categoryID, sourceHash, description, template);
                        return false;
                    }

                    // The post-increment runs on every check, including the final one that finds
                    // the ID free, so the ID is one past the free value when the loop ends.
                    while (DoesDescriptionExist(descriptionID++))
                    {
                        LANDETROLog.LogInfo("Conflict detected for desc id {0}", descriptionID-1);
                    }

                    descriptionSize += description.Length;
                    de.descriptionID = descriptionID = descriptionID - 1;
                    // Registering in the ID index right away keeps the next AddDescription call
                    // from picking the same ID, and lets GetDescription find the entry before
                    // synchronize.
                    lstDescriptionsID.Add(de.descriptionID, de);
                    lstNewDescriptions.Add(de.cacheKey, de);
                }

                LANDETROLog.LogInfo("Added description: desc id: {0}, evid :{1}, flags: {2}, sha: {3}, desc: {4}, tem: {5}, total desc len {6}", descriptionID, eventID, categoryID, sourceHash, description, template, descriptionSize);

                return true;
            }
            catch (Exception exception)
            {
                LANDETROLog.LogError("ERROR: unexpected error adding description {0}, {1}. Params: {2}, {3}, {4}, {5}, {6}, {7}",
                    exception.Message,
                    exception.InnerException != null ? exception.InnerException.Message : "", descriptionID ,eventID, categoryID, sourceHash, description, template);
            }

            return false;
        }
    }
}
