/*
 * Buffers critical, logon, network-filtering and service events in per-table in-memory caches and
 * writes them to local SQL Server Compact databases that feed dashboard charts. The constructor
 * opens one database per table, rebuilding a broken file from a blank copy. For each table that
 * opens, it registers a GraphicsCacheObject under the table name in a synchronized hashtable and
 * starts one background thread. The Add methods filter an event, reshape it into a row and hand
 * that row to the matching cache object. Each thread flushes pending rows inside a serializable
 * transaction through SaveEventsIntoDB, and every six hours deletes rows older than seven days.
 * The NSM table gets only the purge thread, and critical events are tagged with a computer group
 * name looked up through ComputersManager and cached with a one-minute refresh timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Net;
using System.Threading;
using selmcrmi;
using selmcrmi.ComputersSettings;
using Logger;

namespace EvtMgrs
{
    /// <summary>
    /// Instances share only the static lastCRMICheck timestamp; the hashtables, the maintenance
    /// timestamps and the threads belong to each instance, so two instances would run two sets of
    /// threads over the same databases.
    /// </summary>
    public class GraphicsCacheMgr
    {
        /// <summary>
        /// Status codes stored in the FLAGS column by AddServiceEvent: 1 started, 2 failed to
        /// start, 3 stopped, 4 stopped unexpectedly, 5 hung on start.
        /// </summary>
        protected const int SERVICE_FAILED_TO_START = 2;
        protected const int SERVICE_HUNG_ON_START = 5;
        protected const int SERVICE_STARTED = 1;
        protected const int SERVICE_STOPPED = 3;
        protected const int SERVICE_STOPPED_UNEXPECTEDLY = 4;
        /// <summary>
        /// Once more than 60 seconds have passed since lastCRMICheck, the next call to
        /// GetComputerGroupForComputer takes the refresh path instead of the plain cache lookup.
        /// </summary>
        protected const int CRMI_CACHE_REFRESH_INTERVAL = 60; // in seconds
        /// <summary>
        /// 21600 seconds is 6 × 3600, so each maintenance thread runs its purge at most once every
        /// six hours.
        /// </summary>
        protected const int MAINTENANCE_INTERVAL = 21600; //6h
        /// <summary>
        /// Rows whose EVENT_DATE is earlier than the moment of the purge minus this many days are
        /// deleted, so a purge that runs at noon removes everything dated before noon seven days
        /// earlier.
        /// </summary>
        protected const int MAINTENANCE_TIMEFRAME = 7;   // days
        /// <summary>
        /// {0} receives the cache table name and {1} the cutoff text; CONVERT style 120 reads that
        /// text as year-month-day hour:minute:second.
        /// </summary>
        protected const string SQL_MAINTENANCE = "DELETE FROM {0} WHERE EVENT_DATE < CONVERT(datetime, '{1}', 120)";

        /// <summary>
        /// Static, so one timer is shared by every instance and thread. Its old starting value
        /// makes the very first group lookup take the refresh path.
        /// </summary>
        protected static DateTime lastCRMICheck = new DateTime(1980, 1, 1);
        /// <summary>
        /// Maps an upper-cased computer name to its group name. It is a synchronized wrapper, and
        /// the code also locks it explicitly while enumerating it or writing to it.
        /// </summary>
        protected Hashtable cacheComputerGroupInfo;
        /// <summary>
        /// Keyed by cache table name ("cache_critical_events", "cache_logons",
        /// "cache_netfiltering", "cache_services"). The value is a GraphicsCacheObject, or null
        /// when that table's database could not be opened.
        /// </summary>
        protected Hashtable cacheObjects;

        /// <summary>
        /// Starting far in the past makes every maintenance thread purge on its first pass. Each
        /// timestamp is read and written only by its own thread.
        /// </summary>
        protected DateTime lastMaintenanceTimeCriticalEvents = new DateTime(1980, 1, 1);
        protected DateTime lastMaintenanceTimeLogons = new DateTime(1980, 1, 1);
        protected DateTime lastMaintenanceTimeNetFiltering = new DateTime(1980, 1, 1);
        protected DateTime lastMaintenanceTimeNSM = new DateTime(1980, 1, 1);
        protected DateTime lastMaintenanceTimeServices = new DateTime(1980, 1, 1);
        /// <summary>
        /// Loop conditions of the maintenance threads; each thread keeps running while its flag is
        /// true.
        /// </summary>
        protected bool maintainCriticalEventsCache = true;
        protected bool maintainLogonsCache = true;
        protected bool maintainNetFilteringCache = true;
        protected bool maintainNSMCache = true;
        protected bool maintainServicesCache = true;

        /// <summary>
        /// Created and started in the Start methods; they are background threads, so they do not
        /// keep the process alive.
        /// </summary>
        protected Thread maintainCriticalEventsDashboardCache;
        protected Thread maintainLogonsDashboardCache;
        protected Thread maintainNetfilteringDashboardCache;
        protected Thread maintainNSMDashboardCache;
        protected Thread maintainServicesDashboardCache;

        /// <summary>
        /// Used only by GetComputerInfoFromCRMI to resolve a computer name to a group.
        /// </summary>
        private ComputersManager computerMgr = new ComputersManager();

        #region INITIALIZATION AND CACHE MAINTENANCE

        /// <summary>
        /// Serializes DeleteOldDbFiles so that two calls cannot enumerate and delete the same files
        /// at once.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Order matters: the hashtables must exist before the Start methods store cache objects in
        /// them and before any thread reads them.
        /// </summary>
        public GraphicsCacheMgr()
        {
            LANDETROLog.LogInfo("GraphicsCacheMgr ctor.");

            // create a hash table for the cache objects
            cacheObjects = Hashtable.Synchronized(new Hashtable());
            //create a hashtable for the cache objects that stores data from CRMI
            cacheComputerGroupInfo = Hashtable.Synchronized(new Hashtable());

            // Each call returns an open connection, or null when even the blank-file recovery
            // fails. The critical, logon, network-filtering and services connections are handed to
            // their cache objects; the NSM one only proves that its database opens.
            SqlCeConnection criticalEventsConnection = CreateCriticalEventsConnection();
            SqlCeConnection logonsConnection = CreateLogonsConnection();
            SqlCeConnection servicesConnection = CreateServicesConnection();
            SqlCeConnection nsmConnection = CreateNSMeventsConnection();
            SqlCeConnection netFilteringConnection = CreateNetfilteringConnection();

            // A null connection makes the matching Start method skip the thread, so a database
            // that cannot be opened leaves only its own table without caching.
            StartMaintainCriticalEvents(criticalEventsConnection);
            StartMaintainLongonsEvents(logonsConnection);
            StartMaintainServicesEvents(servicesConnection);
            StartMaintainNSMEvents(nsmConnection);
            StartMaintainNetFilteringEvents(netFilteringConnection);
        }
        
        #endregion

        #region PUBLIC METHODS - never private, because we need that to be able to do unit tests

        /// <summary>
        /// Turns a critical event into a cache_critical_events row. The trimmed computer name,
        /// rule, source table, level and CRMI group are stored with the date and time in separate
        /// columns.
        /// </summary>
        public bool AddImportantEvent(int eventID, DateTime eventTime, string computer, string ruleName, string tableSource, int securityLevel)
        {
            LANDETROLog.LogInfo("New Row - AddImportantEvent"); // don't localize

            // When data must be anonymized, nothing is cached and false is returned before the
            // cache is touched.
            if (EncryptionSettings.AnonymizeData)
                return false;

            //cache_critical_events
            bool retVal = false;
            try
            {
                //get cache
                GraphicsCacheObject c = (GraphicsCacheObject)cacheObjects["cache_critical_events"];
                // The entry is null when the database could not be opened at start-up, and also
                // when the key was never registered.
                if (c == null)
                {
                    LANDETROLog.LogWarning("Cannot get cache for important events");
                    return false;
                }

                LANDETROLog.LogInfo("Processing critical event {0}", eventID);
                // CreateNewRow may return null, in which case the event is dropped silently.
                DataRow row = c.CreateNewRow();
                if (row != null)
                {
                    row["EVENTID"] = eventID;
                    row["PC_ALERT_LEVEL"] = securityLevel;
                    //crop FQDN to machine name
                    int idx = computer.IndexOf('.');
                    if (idx < 0)
                    {
                        row["COMPUTER_NAME"] = computer;
                    }
                    else
                    {
                        // an IP address in 'computer' must not be cropped
                        IPAddress ip;
                        if (IPAddress.TryParse(computer, out ip))
                        {
                            row["COMPUTER_NAME"] = computer;
                        }
                        else
                        {
                            row["COMPUTER_NAME"] = computer.Substring(0, idx);
                        }
                    }
                    row["TABLE_SOURCE"] = tableSource;
                    row["RULE_NAME"] = ruleName;
                    row["COMPUTER_GROUP"] = "N/A";
                    // The lookup receives the full, uncropped string. Its result replaces the
                    // "N/A" placeholder and is an empty string when no group is found.
                    row["COMPUTER_GROUP"] = GetComputerGroupForComputer(computer); //search CRMI for computer group

                    //separate date and time
                    DateTime eventDate = new DateTime(eventTime.Year, eventTime.Month, eventTime.Day, 12, 0, 0);
                    DateTime eventHour = new DateTime(1980, 1, 1, eventTime.Hour, eventTime.Minute, eventTime.Second);
                    row["EVENT_DATE"] = eventDate;
                    row["EVENT_TIME"] = eventHour;

                    // The row is handed to the in-memory cache object; the critical-events
                    // maintenance thread later passes the same object to SaveData.
                    c.AddRowToTable(row);
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a null computer or a missing column, is logged and
                // swallowed, so event processing carries on.
                LANDETROLog.LogError("ERROR: unexpected error adding important event to cache {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
            }

            return retVal;
        }

        /// <summary>
        /// Turns Windows logon audit events into cache_logons rows, marking each as successful
        /// (CATEGORY 1) or not (CATEGORY 0). User and domain are read from extTags at positions
        /// that depend on the event ID.
        /// </summary>
        public bool AddLogonEvent(int eventID, DateTime eventTime, string computer, bool inWorkHours, List<string> extTags)
        {
            LANDETROLog.LogInfo("New Row - AddLogonEvent"); // don't localize

            if (EncryptionSettings.AnonymizeData)
                return false;

            //cache_logons
            bool retVal = false;
            try
            {
                //get cache
                GraphicsCacheObject c = (GraphicsCacheObject)cacheObjects["cache_logons"];
                if (c == null)
                {
                    LANDETROLog.LogWarning("Cannot get cache for logons");
                    return false;
                }

                LANDETROLog.LogInfo("Processing logon event {0}", eventID);
                bool isGoodLogon = false;
                string user = String.Empty, domain = String.Empty;


                // 538 is rejected before the range check below, which would otherwise accept it.
                if (eventID == 538)
                    return retVal;

                // Events 528 to 540 carry the user in extTags[0] and the domain in extTags[1]; a
                // shorter list throws and the event is lost in the catch.
                if (eventID >= 528 && eventID <= 540)
                {
                    user = extTags[0];
                    domain = extTags[1];

                    switch (eventID)
                    {
                        // Within this range only 528 and 540 count as successful. The others
                        // (529–537, 539) are stored with CATEGORY 0.
                        case 528:
                        case 540:
                            isGoodLogon = true;
                            break;

                        default:
                            break;
                    }
                }
                else if (eventID == 4624)
                {
                    // Event 4624 places user and domain at indexes 5 and 6 and always counts as
                    // successful; extTags needs at least seven entries.
                    user = extTags[5];
                    domain = extTags[6];
                    isGoodLogon = true;
                }
                else if (eventID == 4625)
                {
                    // Event 4625 uses the same indexes as 4624 but leaves isGoodLogon false.
                    user = extTags[5];
                    domain = extTags[6];
                }
                else
                    return retVal;
                    
                if (domain.Length > 0)
                    user = domain + "\\" + user;

                //insert new row in cache
                DataRow row = c.CreateNewRow();
                // A null row from the cache object means the event is dropped without a log entry.
                if (row != null)
                {
                    row["EVENTID"] = eventID;
                    // Both flags are stored as 1/0 integers instead of booleans.
                    row["IN_WORK_HOURS"] = inWorkHours ? 1 : 0;
                    row["CATEGORY"] = isGoodLogon ? 1 : 0;
                    row["SCANNED_COMPUTER"] = computer;
                    // Only a completely empty name becomes "N/A".
                    if (user.Length > 0)
                        row["USERNAME"] = user;
                    else
                        row["USERNAME"] = "N/A";

                    //separate date and time
                    DateTime eventDate = new DateTime(eventTime.Year, eventTime.Month, eventTime.Day, 12, 0, 0);
                    DateTime eventHour = new DateTime(1980, 1, 1, eventTime.Hour, eventTime.Minute, eventTime.Second);
                    
                    row["EVENT_DATE"] = eventDate;
                    row["EVENT_TIME"] = eventHour;

                    c.AddRowToTable(row);
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error adding logon event to cache {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
            }

            return retVal;
        }

        private static bool IsLocalAdress(string ip)
        {
            if (string.IsNullOrWhiteSpace(ip))
            {
                return false;
            }
            // Surrounding whitespace is trimmed first. "10.1.2" has three parts and "10.1.2.3.4"
            // has five, so both are rejected here.
            string[] ipParts = ip.Trim().Split('.');
            if (ipParts.Length != 4)
            {
                return false;
            }
            byte firstByte = 0;
            byte.TryParse(ipParts[0], out firstByte);

            // "10.0.0.0" to "10.255.255.255"
            if (firstByte == 10)
                return true;
            byte secondByte = 0;
            // The second part is parsed only after the 10.x case has been handled, since only the
            // 192 and 172 tests need it.
            byte.TryParse(ipParts[1], out secondByte);
            //"192.168.0.0" to "192.168.255.255"
            if (firstByte == 192 && secondByte == 168)
                return true;

            // "172.16.0.0" to "172.31.255.255"
            if (firstByte == 172)
            {
                if (secondByte >= 16 && secondByte <= 31)
                    return true;
                else
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Records outbound and inbound connection events (ID 5156) in cache_netfiltering. Traffic
        /// where both ends are private IPv4 addresses is skipped.
        /// </summary>
        public bool AddNetworkEvent(int eventID, DateTime eventTime, string computer, string userName, List<string> relExtTags)
        {
            LANDETROLog.LogInfo("New Row - AddNetworkEvent"); // don't localize

            if (EncryptionSettings.AnonymizeData)
                return false;

            //cache_netfiltering
            bool retVal = false;
            try
            {
                // Only 5156 is accepted, and the check comes before any list access, so other IDs
                // never touch relExtTags.
                if (eventID != 5156)
                    return false;

                // 5156 events belonging to internal communications are not stored
                string _sourceAddr = relExtTags[3];
                string _destAddr = relExtTags[5];

                if (IsLocalAdress(_sourceAddr) && IsLocalAdress(_destAddr))
                    return false; // skip internal

                //get cache
                GraphicsCacheObject c = (GraphicsCacheObject)cacheObjects["cache_netfiltering"];
                // The anonymization check and the internal-traffic filter both run before this
                // lookup, so those events are dropped even when the cache exists.
                if (c == null)
                {
                    LANDETROLog.LogWarning("Cannot get cache for network events");
                    return false;
                }

                LANDETROLog.LogInfo("Processing network event {0}", eventID);

                // OUTBOUND [1], INBOUND [0]
                DataRow row = c.CreateNewRow();
                if (row != null)
                {
                    //insert new row in cache
                    int _port = 0;
                    row["EVENTID"] = eventID;
                    // A direction tag starting with an upper-case "I" gives 0 (inbound); any other
                    // text, including lower case, gives 1.
                    row["DIRECTION"] = relExtTags[2].StartsWith("I") ? 0 : 1;
                    // A port that cannot be parsed is stored as 0. The same variable is then
                    // reused for the protocol number, which TryParse overwrites, so it also falls
                    // back to 0.
                    int.TryParse(relExtTags[6], out _port);
                    row["PORT"] = _port;
                    int.TryParse(relExtTags[7], out _port);
                    row["PROTOCOL"] = _port;
                    row["COMPUTER"] = computer;
                    row["USERNAME"] = userName;
                    row["SOURCEADDR"] = _sourceAddr;
                    row["DESTADDR"] = _destAddr;
                    row["APPNAME"] = relExtTags[1];

                    //separate date and time
                    DateTime eventDate = new DateTime(eventTime.Year, eventTime.Month, eventTime.Day, 12, 0, 0);
                    DateTime eventHour = new DateTime(1980, 1, 1, eventTime.Hour, eventTime.Minute, eventTime.Second);
                    row["EVENT_DATE"] = eventDate;
                    row["EVENT_TIME"] = eventHour;

                    c.AddRowToTable(row);
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error adding network event to cache {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
            }

            return retVal;
        }

        /// <summary>
        /// Maps Service Control Manager event IDs to one of the five status codes and stores a
        /// cache_services row holding the service name.
        /// </summary>
        public bool AddServiceEvent(int _eventID, DateTime _eventTime, string _computer, List<string> _relExtTags)
        {
            LANDETROLog.LogInfo("New Row - AddServiceEvent"); // don't localize

            if (EncryptionSettings.AnonymizeData)
                return false;

            LANDETROLog.LogInfo("Processing service event {0}", _eventID);
            //cache_services
            bool retVal = false;
            try
            {
                //get cache
                GraphicsCacheObject c = (GraphicsCacheObject)cacheObjects["cache_services"];
                if (c == null)
                {
                    LANDETROLog.LogWarning("Cannot get cache for service events");
                    return false;
                }

                // Each ID the switch handles sets both values; an ID it does not handle leaves the
                // name empty, and no row is written.
                int _flags = 0;
                string _serviceName = string.Empty;

                // Failed-to-start IDs map to 2, unexpected-stop IDs to 4, 7022 to 5, and 7036 to 1
                // or 3 depending on the state text.
                switch (_eventID)
                {
                    // The following services failed to start (2)
                    case 7000:
                    case 7001:
                    case 7002:
                    case 7003:
                    case 7019:
                    case 7020:
                    case 7038:
                    case 7039:
                    case 7041:
                        // Every handled ID takes the service name from _relExtTags[0]; an empty
                        // list throws and the catch logs the error.
                        _serviceName = _relExtTags[0];
                        _flags = SERVICE_FAILED_TO_START;
                        LANDETROLog.LogInfo("Service {0} failed to start", _serviceName);
                        break;
                    // The following services stopped unexpectedly (4)
                    case 7023:
                    case 7024:
                    case 7031:
                    case 7034:
                        _serviceName = _relExtTags[0];
                        _flags = SERVICE_STOPPED_UNEXPECTEDLY;
                        LANDETROLog.LogInfo("Service {0} failed to start", _serviceName);
                        break;
                    //The following services hung on start (5)	    
                    case 7022:
                        // 7022 sets its status without writing an informational log line.
                        _serviceName = _relExtTags[0];
                        _flags = SERVICE_HUNG_ON_START;
                        break;
                    // Service Control Manager (or any other source we're interested in)
                    case 7036:
                        // Service _status for started (1) or stopped (3) processes
                        _serviceName = _relExtTags[0];
                        // For 7036 the second tag holds the new state text.
                        string _status = _relExtTags[1];
                        LANDETROLog.LogInfo("Got service name {0}, state {1} from {2}", _serviceName, _status, _relExtTags[0]);
                        // The comparison is case-insensitive: "running" or "Running" gives
                        // SERVICE_STARTED, while "stopped", or any text not starting with R, gives
                        // SERVICE_STOPPED.
                        if (_status.ToUpperInvariant().StartsWith("R"))
                            _flags = SERVICE_STARTED;
                        else
                            _flags = SERVICE_STOPPED;
                        break;

                    default:
                        break;
                }

                // Unknown IDs and empty service names both end up here with no row created.
                if (_serviceName.Length > 0)
                {
                    //insert new row in cache
                    DataRow row = c.CreateNewRow();
                    if (row != null)
                    {
                        row["EVENTID"] = _eventID;
                        row["FLAGS"] = _flags;
                        row["SCANNED_COMPUTER"] = _computer;
                        row["SERVICENAME"] = _serviceName;

                        //separate date and time
                        DateTime eventDate = new DateTime(_eventTime.Year, _eventTime.Month, _eventTime.Day, 12, 0, 0);
                        DateTime eventHour = new DateTime(1980, 1, 1, _eventTime.Hour, _eventTime.Minute, _eventTime.Second);
                        row["EVENT_DATE"] = eventDate;
                        row["EVENT_TIME"] = eventHour;

                        c.AddRowToTable(row);
                    }
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error adding service event to cache {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
            }

            return retVal;
        }

        /// <summary>
        /// Returns the CRMI group name for a computer, using cacheComputerGroupInfo to limit
        /// lookups. An empty string means no group was found or the lookup failed.
        /// </summary>
        protected string GetComputerGroupForComputer(string _computer)
        {
            string _computerGroup = string.Empty;

            // Keys are stored upper-cased, so lookups are case-insensitive for names that differ
            // only in case.
            try
            {
                //search CRMI for computer group
                if ((DateTime.Now - GraphicsCacheMgr.lastCRMICheck).TotalSeconds > CRMI_CACHE_REFRESH_INTERVAL)
                {
                    string _currentStatus;
                    _currentStatus = string.Empty;
                    // The shared timestamp is set before the slow loop runs. Other calls made
                    // within the next minute therefore take the cache-only branch instead of
                    // starting a second refresh.
                    GraphicsCacheMgr.lastCRMICheck = DateTime.Now;
                    // The lock is held while Keys is enumerated. A synchronized Hashtable does not
                    // protect enumeration from writes made on other threads, and the write to the
                    // cache further down takes the same lock.
                    lock (cacheComputerGroupInfo)
                    {
                        // Every cached computer is queried again here, but the results are not
                        // written back to the cache. A computer that is not cached yet is looked
                        // up after the loop.
                        foreach (string _cachedComputer in cacheComputerGroupInfo.Keys)
                        {
                            // One CRMI query is made for every cached computer while the lock is
                            // held, so the refresh costs grow with the cache size.
                            _currentStatus = GetComputerInfoFromCRMI(_cachedComputer);

                            // When CRMI now returns nothing for the requested computer, its
                            // previously cached group is used instead.
                            if (_cachedComputer == _computer.ToUpperInvariant())
                            {
                                _computerGroup = _currentStatus;
                                if (string.IsNullOrEmpty(_currentStatus))
                                {
                                    _computerGroup = (string)cacheComputerGroupInfo[_cachedComputer];
                                }
                            }
                        }
                        // A computer not yet in the cache is resolved directly; the refresh branch
                        // does not add it to the cache.
                        if (!cacheComputerGroupInfo.ContainsKey(_computer.ToUpperInvariant()))
                            _computerGroup = GetComputerInfoFromCRMI(_computer);
                    }
                }
                else
                {
                    // Cache hit: no CRMI call is made.
                    if (cacheComputerGroupInfo.ContainsKey(_computer.ToUpperInvariant()))
                    {
                        return (string)cacheComputerGroupInfo[_computer.ToUpperInvariant()];
                    }

                    // On a miss CRMI is queried. Only a non-empty group is cached, so computers
                    // without a group are queried again on every call.
                    _computerGroup = GetComputerInfoFromCRMI(_computer);
                    if (!string.IsNullOrEmpty(_computerGroup))
                    {
                        lock (cacheComputerGroupInfo)
                        {
                            cacheComputerGroupInfo[_computer.ToUpperInvariant()] = _computerGroup;
                        }
                    }
                }
            }
            catch (Exception _e)
            {
                // Errors are logged, and whatever group has been found so far, usually an empty
                // string, is returned.
                LANDETROLog.LogException(_e);
            }
            return _computerGroup;
        }

        /// <summary>
        /// Resolves a name to a ComputerInfo, then its GroupId to a group. The group name is
        /// returned, or an empty string when either lookup finds nothing or throws.
        /// </summary>
        protected string GetComputerInfoFromCRMI(string computer)
        {
            string retVal = String.Empty;
            try
            {
                ComputerInfo comp = computerMgr.GetComputerByName(computer);
                if (comp != null)
                {
                    ComputerGroupInfo group = computerMgr.GetGroup(comp.GroupId);
                    if (group != null)
                        return group.Name;
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
            return retVal;
        }

        #endregion

        #region PROTECTED INTERNAL METHODS

        /// <summary>
        /// Body of the critical-events thread. Each pass either purges old rows, when six hours
        /// have passed, or flushes the in-memory cache and then sleeps 30 seconds.
        /// </summary>
        protected void MaintainCriticalEventsCaches()
        {
            LANDETROLog.LogInfo("MaintainCriticalEventsCaches - ENTER");
            while (maintainCriticalEventsCache)
            {
                try
                {
                    // On the first pass the timestamp is far in the past, so the purge runs at
                    // once. The next pass finds less than six hours elapsed and flushes.
                    if ((DateTime.Now - lastMaintenanceTimeCriticalEvents).TotalSeconds >= MAINTENANCE_INTERVAL)
                    {
                        // delete cached data older then the maximum timeframe of our graphics...
                        LANDETROLog.LogInfo("MaintainCriticalEventsCaches - delete data");
                        // Each pass opens its own short-lived connection; the connection the
                        // constructor handed to the cache object is not used here.
                        using (SqlCeConnection connection = new SqlCeConnection(Config.DashboardCacheCriticalEventsConnectionString))
                        {
                            connection.Open();
                            if (connection != null)
                            {

                                LANDETROLog.LogInfo("Performing maintenance - last time was on {0}", lastMaintenanceTimeCriticalEvents);
                                // The timestamp is updated before the DELETE, so a failed delete
                                // is not retried until the next six-hour window. A failed Open
                                // throws earlier, leaves the timestamp unchanged, and the purge is
                                // attempted again on the next pass.
                                lastMaintenanceTimeCriticalEvents = DateTime.Now;
                                // The cutoff is measured from the moment of maintenance: a purge
                                // at 12:00 deletes rows whose EVENT_DATE is before 12:00 seven
                                // days earlier.
                                DateTime mTime = lastMaintenanceTimeCriticalEvents.AddDays(-MAINTENANCE_TIMEFRAME);
                                try
                                {

                                    using (SqlCeTransaction tx = connection.BeginTransaction(IsolationLevel.Serializable))
                                    {
                                        using (SqlCeCommand cmd = connection.CreateCommand())
                                        {
                                            cmd.Transaction = tx;
                                            // The cutoff is written as year-month-day
                                            // hour:minute:second, without zero padding, for the
                                            // CONVERT in SQL_MAINTENANCE.
                                            cmd.CommandText = string.Format(SQL_MAINTENANCE, "cache_critical_events", String.Format("{0}-{1}-{2} {3}:{4}:{5}", mTime.Year, mTime.Month, mTime.Day, mTime.Hour, mTime.Minute, mTime.Second));
                                            cmd.ExecuteNonQuery();
                                            // CommitMode.Immediate flushes the commit to the
                                            // database file before returning.
                                            tx.Commit(CommitMode.Immediate);
                                            LANDETROLog.LogInfo("Critical events cache table maintenance done.");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LANDETROLog.LogError("Could not perform maintenance on the critical events cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}", ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                                }
                            }
                            connection.Close();
                        }
                    }
                    else
                    {
                        try
                        {
                            using (SqlCeConnection connection = new SqlCeConnection(Config.DashboardCacheCriticalEventsConnectionString))
                            {
                                LANDETROLog.LogInfo("opened connection with string {0}: ", Config.DashboardCacheCriticalEventsConnectionString);
                                connection.Open();
                                using (SqlCeTransaction tx = connection.BeginTransaction(IsolationLevel.Serializable))
                                {
                                    bool isTxOk = true;
                                    // SaveEventsIntoDB hands this connection and transaction to
                                    // the cache object, so the object's writes belong to this
                                    // transaction.
                                    isTxOk = SaveEventsIntoDB(connection, tx, "cache_critical_events");

                                    // If the save reports failure, the transaction is disposed
                                    // without a commit and its changes are rolled back.
                                    if (isTxOk)
                                    {
                                        tx.Commit(CommitMode.Immediate);
                                    }
                                }
                                connection.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            LANDETROLog.LogError("Could not save to critical events cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}", ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                        }

                        // To reduce overhead, wait 30 seconds before checking again weather there is anything to write on the cache
                        Thread.Sleep(30000);
                    }
                }
                catch (Exception ex)
                {
                    // Any error is logged and the loop keeps running. The thread ends only when
                    // its flag is false.
                    LANDETROLog.LogError("ERROR: unexpected maintaining critical events cache, error: {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                }
            }
            LANDETROLog.LogInfo("MaintainCriticalEventsCaches thread finished");
        }

        /// <summary>
        /// Same purge-or-flush cycle as the critical-events thread, applied to the cache_logons
        /// table and its own database.
        /// </summary>
        protected void MaintainLogonsCaches()
        {
            LANDETROLog.LogInfo("MaintainLogonsCaches - ENTER");
            while (maintainLogonsCache)
            {
                try
                {
                    if ((DateTime.Now - lastMaintenanceTimeLogons).TotalSeconds >= MAINTENANCE_INTERVAL)
                    {
                        // delete cached data older then the maximum timeframe of our graphics...
                        LANDETROLog.LogInfo("MaintainLogonsCaches - delete data");
                        using (SqlCeConnection connection = new SqlCeConnection(Config.DashboardCacheLogonsConnectionString))
                        {
                            connection.Open();
                            if (connection != null)
                            {

                                LANDETROLog.LogInfo("Performing maintenance - last time was on {0}", lastMaintenanceTimeLogons);
                                // Updated before the DELETE, as in the other threads, so a failing
                                // purge waits another six hours.
                                lastMaintenanceTimeLogons = DateTime.Now;
                                DateTime mTime = lastMaintenanceTimeLogons.AddDays(-MAINTENANCE_TIMEFRAME);
                                try
                                {
                                    using (SqlCeTransaction tx = connection.BeginTransaction(IsolationLevel.Serializable))
                                    {
                                        using (SqlCeCommand cmd = connection.CreateCommand())
                                        {
                                            cmd.Transaction = tx;
                                            cmd.CommandText = string.Format(SQL_MAINTENANCE, "cache_logons", String.Format("{0}-{1}-{2} {3}:{4}:{5}", mTime.Year, mTime.Month, mTime.Day, mTime.Hour, mTime.Minute, mTime.Second));
                                            cmd.ExecuteNonQuery();
                                            tx.Commit(CommitMode.Immediate);
                                            LANDETROLog.LogInfo("Logon cache table maintenance done.");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LANDETROLog.LogError("Could not perform maintenance on the logon cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}", ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                                }
                            }
                            connection.Close();
                        }
                    }
                    else
                    {
                        try
                        {
                            using (SqlCeConnection connection = new SqlCeConnection(Config.DashboardCacheLogonsConnectionString))
                            {
                                connection.Open();
                                using (SqlCeTransaction tx = connection.BeginTransaction(IsolationLevel.Serializable))
                                {
                                    bool isTxOk = true;
                                    // The result decides below whether the transaction is
                                    // committed or rolled back on disposal.
                                    isTxOk = SaveEventsIntoDB(connection, tx, "cache_logons");

                                    LANDETROLog.LogInfo(tx.ToString());

                                    if (isTxOk)
                                    {
                                        tx.Commit(CommitMode.Immediate);
                                    }
                                }
                                connection.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            LANDETROLog.LogError("Could not save to logons cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}", ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                        }

                        // To reduce overhead, wait 30 seconds before checking again weather there is anything to write on the cache
                        Thread.Sleep(30000);
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("ERROR: unexpected maintaining logon cache, error: {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                }
            }
            LANDETROLog.LogInfo("MaintainLogonsCaches thread finished");
        }

        /// <summary>
        /// Same cycle as the other threads for cache_netfiltering, with an extra pruning of old
        /// database files before each flush.
        /// </summary>
        protected void MaintainNetFilteringCaches()
        {
            LANDETROLog.LogInfo("MaintainNetFilteringCaches - ENTER");
            while (maintainNetFilteringCache)
            {
                // The connection string is read again on every pass, so a change to it takes
                // effect on the next cycle.
                string connString = Config.DashboardCacheNetFilteringConnectionString;
                try
                {
                    if ((DateTime.Now - lastMaintenanceTimeNetFiltering).TotalSeconds >= MAINTENANCE_INTERVAL)
                    {
                        // delete cached data older then the maximum timeframe of our graphics...
                        LANDETROLog.LogInfo("MaintainNetFilteringCaches - delete data");
                        using (SqlCeConnection connection = new SqlCeConnection(connString))
                        {
                            connection.Open();
                            if (connection != null)
                            {

                                LANDETROLog.LogInfo("Performing maintenance - last time was on {0}", lastMaintenanceTimeNetFiltering);
                                lastMaintenanceTimeNetFiltering = DateTime.Now;
                                DateTime mTime = lastMaintenanceTimeNetFiltering.AddDays(-MAINTENANCE_TIMEFRAME);
                                try
                                {
                                    using (SqlCeTransaction tx = connection.BeginTransaction(IsolationLevel.Serializable))
                                    {
                                        using (SqlCeCommand cmd = connection.CreateCommand())
                                        {
                                            cmd.Transaction = tx;
                                            cmd.CommandText = string.Format(SQL_MAINTENANCE, "cache_netfiltering", String.Format("{0}-{1}-{2} {3}:{4}:{5}", mTime.Year, mTime.Month, mTime.Day, mTime.Hour, mTime.Minute, mTime.Second));
                                            cmd.ExecuteNonQuery();
                                            tx.Commit(CommitMode.Immediate);
                                            LANDETROLog.LogInfo("NetFiltering cache table maintenance done.");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LANDETROLog.LogError("Could not perform maintenance on the netFiltering cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}", ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                                }
                            }
                            connection.Close();
                        }
                    }
                    else
                    {
                        // Runs before every flush, about every 30 seconds, so the number of
                        // database files is kept down between purges.
                        DeleteOldDbFiles("cache_netfiltering");
                        try
                        {
                            using (SqlCeConnection connection = new SqlCeConnection(connString))
                            {
                                LANDETROLog.LogInfo("opened connection with string {0}: ", connString);
                                connection.Open();
                                using (SqlCeTransaction tx = connection.BeginTransaction(IsolationLevel.Serializable))
                                {
                                    bool isTxOk = true;
                                    isTxOk = SaveEventsIntoDB(connection, tx, "cache_netfiltering");

                                    LANDETROLog.LogInfo(tx.ToString());

                                    if (isTxOk)
                                    {
                                        // Committed only when every pending row was saved;
                                        // otherwise disposal rolls the transaction back.
                                        tx.Commit(CommitMode.Immediate);
                                    }
                                }
                                connection.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            LANDETROLog.LogError("Could not save to netFiltering cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}", ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                        }

                        // To reduce overhead, wait 30 seconds before checking again weather there is anything to write on the cache
                        Thread.Sleep(30000);
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("ERROR: unexpected maintaining netFiltering cache, error: {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                }
            }
            LANDETROLog.LogInfo("MaintainNetFilteringCaches thread finished");
        }

        /// <summary>
        /// delete the database files - but only the oldest ones, so we can still have some data available
        /// </summary>
        /// <param name="baseDbName"></param>
        private void DeleteOldDbFiles(string baseDbName)
        {
            // The lock covers the whole listing and deletion, so another caller cannot delete from
            // a stale list at the same time.
            lock(syncRoot)
            {
                try
                {
                    // Config.GetDbFiles decides the order of the list; the first three entries in
                    // that order are the ones kept.
                    string[] dailyDbFiles = Config.GetDbFiles(baseDbName);
                    // keep the first 3 files
                    if (dailyDbFiles.Length >= 4)
                    {
                        // With five files, indexes 4 and then 3 are deleted, highest first; with
                        // three or fewer files nothing is deleted.
                        for (int i = dailyDbFiles.Length - 1; i >= 3; i--)
                        {
                            try
                            {
                                string fileToDelete = dailyDbFiles[i];
                                // Each failure is logged on its own and the loop moves on, so one
                                // locked file does not stop the others from being deleted.
                                File.Delete(fileToDelete);
                            }
                            catch (Exception ex)
                            {
                                LANDETROLog.LogError("GraphicsCacheMgr.DeleteOldDbFiles: " + ex);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("GraphicsCacheMgr.DeleteOldDbFiles: " + ex);
                }
            }
        }

        /// <summary>
        /// The NSM thread only purges; no cache object is registered for NSM, so this loop has
        /// nothing to flush.
        /// </summary>
        protected void MaintainNSMCaches()
        {
            LANDETROLog.LogInfo("MaintainNSMCaches - ENTER");
            while (maintainNSMCache)
            {
                try
                {
                    // The check runs about once a second, but the DELETE itself runs only when six
                    // hours have passed since the last one.
                    if ((DateTime.Now - lastMaintenanceTimeNSM).TotalSeconds >= MAINTENANCE_INTERVAL)
                    {
                        // delete cached data older then the maximum timeframe of our graphics...
                        LANDETROLog.LogInfo("MaintainNSMCaches - delete data");
                        using (SqlCeConnection connection = new SqlCeConnection(Config.DashboardCacheNSMConnectionString))
                        {
                            connection.Open();
                            if (connection != null)
                            {

                                LANDETROLog.LogInfo("Performing maintenance - last time was on {0}", lastMaintenanceTimeNSM);
                                lastMaintenanceTimeNSM = DateTime.Now;
                                DateTime mTime = lastMaintenanceTimeNSM.AddDays(-MAINTENANCE_TIMEFRAME);
                                try
                                {

                                    using (SqlCeTransaction tx = connection.BeginTransaction(IsolationLevel.Serializable))
                                    {
                                        using (SqlCeCommand cmd = connection.CreateCommand())
                                        {
                                            cmd.Transaction = tx;
                                            cmd.CommandText = string.Format(SQL_MAINTENANCE, "cache_nsm", String.Format("{0}-{1}-{2} {3}:{4}:{5}", mTime.Year, mTime.Month, mTime.Day, mTime.Hour, mTime.Minute, mTime.Second));
                                            cmd.ExecuteNonQuery();
                                            tx.Commit(CommitMode.Immediate);
                                            LANDETROLog.LogInfo("NSM cache table maintenance done.");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LANDETROLog.LogError("Could not perform maintenance on the nsm cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}", ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                                }
                            }
                            connection.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("ERROR: unexpected maintaining nsm cache, error: {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                }

                // This sleep runs on every pass, including after a failure, so the loop never
                // spins without a pause.
                Thread.Sleep(1000);
            }
            LANDETROLog.LogInfo("MaintainNSMCaches thread finished");
        }

        /// <summary>
        /// Same purge-or-flush cycle as the critical-events thread, for the cache_services table
        /// and its own database.
        /// </summary>
        protected void MaintainServicesCaches()
        {
            LANDETROLog.LogInfo("MaintainServicesCaches - ENTER");
            while (maintainServicesCache)
            {
                try
                {
                    if ((DateTime.Now - lastMaintenanceTimeServices).TotalSeconds >= MAINTENANCE_INTERVAL)
                    {
                        // delete cached data older then the maximum timeframe of our graphics...
                        using (SqlCeConnection connection = new SqlCeConnection(Config.DashboardCacheServicesConnectionString))
                        {
                            connection.Open();
                            if (connection != null)
                            {

                                LANDETROLog.LogInfo("Performing maintenance - last time was on {0}", lastMaintenanceTimeServices);
                                // Updated before the DELETE, so a failing purge is not retried
                                // until the next interval.
                                lastMaintenanceTimeServices = DateTime.Now;
                                DateTime mTime = lastMaintenanceTimeServices.AddDays(-MAINTENANCE_TIMEFRAME);
                                try
                                {

                                    using (SqlCeTransaction tx = connection.BeginTransaction(IsolationLevel.Serializable))
                                    {
                                        using (SqlCeCommand cmd = connection.CreateCommand())
                                        {
                                            cmd.Transaction = tx;
                                            cmd.CommandText = string.Format(SQL_MAINTENANCE, "cache_services", String.Format("{0}-{1}-{2} {3}:{4}:{5}", mTime.Year, mTime.Month, mTime.Day, mTime.Hour, mTime.Minute, mTime.Second));
                                            cmd.ExecuteNonQuery();
                                            tx.Commit(CommitMode.Immediate);
                                            LANDETROLog.LogInfo("Services cache table maintenance done.");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LANDETROLog.LogError("Could not perform maintenance on the services cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}", ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                                }
                            }
                            connection.Close();
                        }
                    }
                    else
                    {
                        try
                        {
                            using (SqlCeConnection connection = new SqlCeConnection(Config.DashboardCacheServicesConnectionString))
                            {
                                LANDETROLog.LogInfo("opened connection with string {0}: ", Config.DashboardCacheServicesConnectionString);
                                connection.Open();
                                using (SqlCeTransaction tx = connection.BeginTransaction(IsolationLevel.Serializable))
                                {
                                    bool isTxOk = true;
                                    // Persists rows added by AddServiceEvent since the previous
                                    // flush, using this transaction.
                                    isTxOk = SaveEventsIntoDB(connection, tx, "cache_services");

                                    LANDETROLog.LogInfo(tx.ToString());

                                    if (isTxOk)
                                    {
                                        tx.Commit(CommitMode.Immediate);
                                    }
                                }
                                connection.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            LANDETROLog.LogError("Could not save to services cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}", ex.GetType(), ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                        }

                        // To reduce overhead, wait 30 seconds before checking again weather there is anything to write on the cache
                        Thread.Sleep(30000);
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("ERROR: unexpected maintaining service cache, error: {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                }
            }
            LANDETROLog.LogInfo("MaintainServicesCaches thread finished");
        }

        /// <summary>
        /// Looks up the cache object for the table and lets it write its pending rows through the
        /// caller's connection and transaction. The caller commits only when this returns true.
        /// </summary>
        protected bool SaveEventsIntoDB(SqlCeConnection conn, SqlCeTransaction tx, string cacheTable)
        {
            bool retVal = false;
            try
            {
                object cacheObject = cacheObjects[cacheTable];
                // The is test is also false for null, so a missing or null cache entry takes the
                // else branch and returns false.
                if (cacheObject != null && cacheObject is GraphicsCacheObject)
                {
                    LANDETROLog.LogInfo("Saving cache object");
                    // The result comes straight from GraphicsCacheObject.SaveData. On false
                    // nothing is logged here, and false is returned at the end.
                    retVal = (cacheObject as GraphicsCacheObject).SaveData(conn, tx);
                    if (retVal)
                    {
                        LANDETROLog.LogInfo("Successfully saved data for cache {0}", cacheTable);
                        return true;
                    }
                }
                else
                {
                    LANDETROLog.LogInfo("Data was NOT successfully saved for cache {0}", cacheTable);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception counts as failure, so the caller leaves its transaction
                // uncommitted.
                LANDETROLog.LogError("ERROR: unexpected error saving event into db, error: {0}, {1}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty);
                retVal = false;
            }
            return retVal;
        }
        
        #endregion
        #region PRIVATE METHODS - not accessible externally
        
        /// <summary>
        /// Opens the critical-events database. If opening throws, the database file is replaced
        /// with the blank copy and opening is tried once more.
        /// </summary>
        private SqlCeConnection CreateCriticalEventsConnection()
        {
            SqlCeConnection retVal = null;
            try
            {
                retVal = new SqlCeConnection(Config.DashboardCacheCriticalEventsConnectionString);
                retVal.Open();
                // An Open that returns without throwing but leaves the connection in another state
                // also yields null.
                if (retVal.State != ConnectionState.Open)
                    retVal = null;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Error establishing database connection {0}, {1}. Connection string: {2}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty, Config.DashboardCacheCriticalEventsConnectionString);
                LANDETROLog.LogInfo("Attempting recovery");
                try
                {
                    // Recovery deletes the existing database file, so any cached data in it is
                    // lost and replaced by the blank copy. The path is the data folder plus a
                    // backslash plus the file name.
                    if (File.Exists(Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardCriticalEventsDbName))
                        File.Delete(Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardCriticalEventsDbName);
                    File.Copy(Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardBlankCriticalEventsDbName, Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardCriticalEventsDbName);
                    retVal = new SqlCeConnection(Config.DashboardCacheCriticalEventsConnectionString);
                    retVal.Open();
                }
                catch (Exception innerEx)
                {
                    // If the blank copy is missing or the second Open fails, null is returned. The
                    // table then has no cache object and no maintenance thread.
                    LANDETROLog.LogError("Error opening cache database: {0}", innerEx.ToString());
                    retVal = null;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same open-or-recover sequence as CreateCriticalEventsConnection, using the logons
        /// database and its blank copy.
        /// </summary>
        private SqlCeConnection CreateLogonsConnection()
        {
            SqlCeConnection retVal = null;
            try
            {
                retVal = new SqlCeConnection(Config.DashboardCacheLogonsConnectionString);
                retVal.Open();
                if (retVal.State != ConnectionState.Open)
                    retVal = null;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Error establishing database connection {0}, {1}. Connection string: {2}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty, Config.DashboardCacheLogonsConnectionString);
                LANDETROLog.LogInfo("Attempting recovery");
                try
                {
                    if (File.Exists(Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardLogonsDbName))
                        File.Delete(Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardLogonsDbName);
                    File.Copy(Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardBlankLogonsDbName, Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardLogonsDbName);
                    retVal = new SqlCeConnection(Config.DashboardCacheLogonsConnectionString);
                    retVal.Open();
                }
                catch (Exception innerEx)
                {
                    LANDETROLog.LogError("Error opening cache database: {0}", innerEx.ToString());
                    retVal = null;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same open-or-recover sequence, for the network-filtering database. The connection string
        /// is read once, so the first attempt and the retry use the same text.
        /// </summary>
        private SqlCeConnection CreateNetfilteringConnection()
        {
            SqlCeConnection retVal = null;
            string connString = Config.DashboardCacheNetFilteringConnectionString;
            try
            {
                retVal = new SqlCeConnection(connString);
                retVal.Open();
                if (retVal.State != ConnectionState.Open)
                    retVal = null;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Error establishing database connection {0}, {1}. Connection string: {2}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty, connString);
                LANDETROLog.LogInfo("Attempting recovery");
                try
                {
                    if (File.Exists(Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardNetFilteringDbName))
                        File.Delete(Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardNetFilteringDbName);
                    File.Copy(Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardBlankNetFilteringDbName, Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardNetFilteringDbName);
                    retVal = new SqlCeConnection(connString);
                    retVal.Open();
                }
                catch (Exception innerEx)
                {
                    LANDETROLog.LogError("Error opening cache database: {0}", innerEx.ToString());
                    retVal = null;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same open-or-recover sequence for the NSM database. Its connection only tests that the
        /// file can be opened.
        /// </summary>
        private SqlCeConnection CreateNSMeventsConnection()
        {
            SqlCeConnection retVal = null;
            try
            {
                retVal = new SqlCeConnection(Config.DashboardCacheNSMConnectionString);
                retVal.Open();
                if (retVal.State != ConnectionState.Open)
                    retVal = null;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Error establishing database connection {0}, {1}. Connection string: {2}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty, Config.DashboardCacheNSMConnectionString);
                LANDETROLog.LogInfo("Attempting recovery");
                try
                {
                    if (File.Exists(Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardNSMDbName))
                        File.Delete(Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardNSMDbName);
                    File.Copy(Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardBlankNSMDbName, Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardNSMDbName);
                    retVal = new SqlCeConnection(Config.DashboardCacheNSMConnectionString);
                    retVal.Open();
                }
                catch (Exception innerEx)
                {
                    LANDETROLog.LogError("Error opening cache database: {0}", innerEx.ToString());
                    retVal = null;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same open-or-recover sequence, using the services database and its blank copy.
        /// </summary>
        private SqlCeConnection CreateServicesConnection()
        {
            SqlCeConnection retVal = null;
            try
            {
                retVal = new SqlCeConnection(Config.DashboardCacheServicesConnectionString);
                retVal.Open();
                if (retVal.State != ConnectionState.Open)
                    retVal = null;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Error establishing database connection {0}, {1}. Connection string: {2}", ex.Message, ex.InnerException != null ? ex.InnerException.Message : String.Empty, Config.DashboardCacheServicesConnectionString);
                LANDETROLog.LogInfo("Attempting recovery");
                try
                {
                    if (File.Exists(Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardServicesDbName))
                        File.Delete(Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardServicesDbName);
                    File.Copy(Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardBlankServicesDbName, Config.DataFolder_OperationalDashboard + "\\" + Config.DashboardServicesDbName);
                    retVal = new SqlCeConnection(Config.DashboardCacheServicesConnectionString);
                    retVal.Open();
                }
                catch (Exception innerEx)
                {
                    LANDETROLog.LogError("Error opening cache database: {0}", innerEx.ToString());
                    retVal = null;
                }
            }
            return retVal;
        }

        /// <summary>
        /// The cache object is stored before the thread starts, so the thread's first flush finds
        /// it in cacheObjects.
        /// </summary>
        private void StartMaintainCriticalEvents(SqlCeConnection criticalEventsConnection)
        {
            if (criticalEventsConnection != null)
            {
                // The cache object keeps the constructor's connection; the maintenance thread
                // opens separate connections for each pass.
                cacheObjects["cache_critical_events"] = new GraphicsCacheObject("cache_critical_events", criticalEventsConnection);
                this.maintainCriticalEventsDashboardCache = new Thread(new ThreadStart(this.MaintainCriticalEventsCaches));
                this.maintainCriticalEventsDashboardCache.Name = "Maintain Dashboard Critical events Cache";
                this.maintainCriticalEventsDashboardCache.IsBackground = true;
                this.maintainCriticalEventsDashboardCache.Start();
            }
            else
            {
                // An explicit null entry makes AddImportantEvent log a warning and return, and
                // makes SaveEventsIntoDB return false.
                cacheObjects["cache_critical_events"] = null;
                LANDETROLog.LogInfo("GraphicsCacheMgr ctor - since a database connection to  cache_critical_events could not be created, cache object will be null and no maintenance thread is required.");
            }
        }

        /// <summary>
        /// Same setup as StartMaintainCriticalEvents, for cache_logons and the MaintainLogonsCaches
        /// thread.
        /// </summary>
        private void StartMaintainLongonsEvents(SqlCeConnection logonsConnection)
        {
            if (logonsConnection != null)
            {
                cacheObjects["cache_logons"] = new GraphicsCacheObject("cache_logons", logonsConnection);
                this.maintainLogonsDashboardCache = new Thread(new ThreadStart(this.MaintainLogonsCaches));
                this.maintainLogonsDashboardCache.Name = "Maintain Dashboard Logons Cache";
                this.maintainLogonsDashboardCache.IsBackground = true;
                this.maintainLogonsDashboardCache.Start();
            }
            else
            {
                cacheObjects["cache_logons"] = null;
                LANDETROLog.LogInfo("GraphicsCacheMgr ctor - since a database connection to  cache_logons could not be created, cache object will be null and no maintenance thread is required.");
            }
        }

        /// <summary>
        /// Same setup for cache_netfiltering and the MaintainNetFilteringCaches thread.
        /// </summary>
        private void StartMaintainNetFilteringEvents(SqlCeConnection netFilteringConnection)
        {
            if (netFilteringConnection != null)
            {
                cacheObjects["cache_netfiltering"] = new GraphicsCacheObject("cache_netfiltering", netFilteringConnection);
                this.maintainNetfilteringDashboardCache = new Thread(new ThreadStart(this.MaintainNetFilteringCaches));
                this.maintainNetfilteringDashboardCache.Name = "Maintain Dashboard Net Filtering Cache";
                this.maintainNetfilteringDashboardCache.IsBackground = true;
                this.maintainNetfilteringDashboardCache.Start();
            }
            else
            {
                cacheObjects["cache_netfiltering"] = null;
                LANDETROLog.LogInfo("GraphicsCacheMgr ctor - since a database connection to  cache_netfiltering could not be created, cache object will be null and no maintenance thread is required.");
            }
        }

        /// <summary>
        /// Unlike the others, no cache object is registered and nothing is stored when the
        /// connection is null; cacheObjects then has no NSM key at all.
        /// </summary>
        private void StartMaintainNSMEvents(SqlCeConnection nsmConnection)
        {
            if (nsmConnection != null)
            {
                this.maintainNSMDashboardCache = new Thread(new ThreadStart(this.MaintainNSMCaches));
                this.maintainNSMDashboardCache.Name = "Maintain Dashboard NSM Cache";
                this.maintainNSMDashboardCache.IsBackground = true;
                this.maintainNSMDashboardCache.Start();
                // The NSM connection is disposed right after the thread starts, since it served
                // only to prove the database opens. The thread opens its own connections.
                nsmConnection.Dispose();

                LANDETROLog.LogInfo("GraphicsCacheMgr ctor NSM- Maintenance thread created. Initialization done.");
            }
        }

        /// <summary>
        /// Same setup for cache_services and the MaintainServicesCaches thread.
        /// </summary>
        private void StartMaintainServicesEvents(SqlCeConnection servicesConnection)
        {
            if (servicesConnection != null)
            {
                cacheObjects["cache_services"] = new GraphicsCacheObject("cache_services", servicesConnection);
                this.maintainServicesDashboardCache = new Thread(new ThreadStart(this.MaintainServicesCaches));
                this.maintainServicesDashboardCache.Name = "Maintain Dashboard Services Cache";
                this.maintainServicesDashboardCache.IsBackground = true;
                this.maintainServicesDashboardCache.Start();
            }
            else
            {
                cacheObjects["cache_services"] = null;
                LANDETROLog.LogInfo("GraphicsCacheMgr ctor - since a database connection to  cache_services could not be created, cache object will be null and no maintenance thread is required.");
            }
        }
        
        #endregion
    }
}
