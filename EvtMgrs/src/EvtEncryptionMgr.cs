/*
 * Maps each OS version and event id to the positions of fields holding sensitive data, and packs
 * an OS version into a numeric anonymization flag and back. The constructor reads a
 * comma-separated file from the data folder into eventsPerOS, a table of per-OS tables keyed by
 * event id, and GetEventFields reads from it. EncryptSQLTag encrypts a tag value whose hash is
 * found and records that tag's position as a bit in the same flag value that holds the OS number.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using System.Collections;
using selmcrmi;
using LANDETRO.Events.Common;
using System.IO;
using Encryption;




using Logger;
namespace EvtMgrs
{
    /// <summary>
    /// Definition of one event, its id and the field positions to anonymize; eventID stays -1 and
    /// the list stays empty until a line from the definitions file fills them.
    /// </summary>
    public class EventFields
    {
        public int eventID;
        public List<int> fieldPositions;
        public EventFields()
        {
            fieldPositions = new List<int>();
            eventID = -1;
        }
    }

    public class EvtEncryptionMgr
    {
        protected const string DEFAULT_EVENT_LIST_FOR_ALL_OS = "ALL";

        protected const string ANONYMIZED_FIELDS_CONFIGURATION_FILE_NAME = "toolcfg_fields.dat";

        /// <summary>
        /// The first dimesion will be OS Version, the second one will be event id, and the 
        /// entries will on the third dimension will be lists with sequence number of fields for the event
        /// </summary>
        protected Hashtable eventsPerOS;

        protected ExtTagsMgr mgr = null;

        public EvtEncryptionMgr()
        {
            // Synchronized wrapper so concurrent writers are serialized; the per-OS tables created
            // during loading are wrapped the same way.
            eventsPerOS = Hashtable.Synchronized(new Hashtable());
            mgr = EvtManagers.GetExtTagsMgr();

            // Loading finishes before the object is returned; a failure is only logged and leaves
            // the table empty or partly filled.
            LoadEventFieldDefinitions();

            LANDETROLog.LogInfo("Anonymizer loaded; enabled {0}", this.AnonymizationIsEnabled);
        }

        /// <summary>
        /// Encodes a "major.minor" version as twice its two-digit number, e.g. "6.1" gives 2 * 61 =
        /// 122, so the result is always even; anything without exactly two integer parts, such as
        /// "10" or "6.1.7601", returns 0.
        /// </summary>
        public long GetAnonimyzationFlagsForOS(string _osVersion)
        {
            long flags = 0;

            string[] osParts = _osVersion.Split('.');
            if (osParts.Length != 2)
            {
                LANDETROLog.LogError("Cannot get anon flags for os {0}", _osVersion);
                return flags;
            }

            int major = -1;
            int minor = -1;

            if (!int.TryParse(osParts[0], out major) || !int.TryParse(osParts[1], out minor))
            {
                LANDETROLog.LogError("Cannot get anon flags for os {0}", _osVersion);
                return flags;
            }

            flags = 2 * ((major * 10) + minor);

            return flags;

        }

        /// <summary>
        /// Reverses the encoding: an odd value is rejected, otherwise half of it is split into tens
        /// and units, e.g. 122 gives 61 and "6.1"; a half of 100 or more, such as 200 from "10.0",
        /// fails the single-digit check and yields an empty string.
        /// </summary>
        public string GetOSFromAnonimyzationFlags(long _flags)
        {
            string osVersion = "";

            if (_flags%2 != 0)
            {
                LANDETROLog.LogError("Cannot get os from anon flags {0}", _flags);
                return osVersion;
            }

            long flagsPart = _flags / 2;

            int major = (int)flagsPart / 10;
            int minor = (int)flagsPart % 10;

            if (major > 9 || minor > 9)
            {
                LANDETROLog.LogError("Cannot get os from anon flags {0}", _flags);
                return osVersion;
            }

            return string.Format("{0}.{1}", major, minor);
        }



        public bool AnonymizationIsEnabled
        {
            get
            {
                // Read from the encryption settings on every call, so a change there is seen
                // without rebuilding this object.
                return EncryptionSettings.AnonymizeData;
            }
        }

        /// <summary>
        /// The file with the field definitions has this format and is structures like this
        /// 
        /// OS_VERSION, event_id, field_position1, field_position2,  (position of the filed that contains the sensitive information
        /// </summary>
        /// <returns></returns>
        protected void LoadEventFieldDefinitions()
        {
            string path  = "";
            StreamReader reader = null;
            try
            {
                path = string.Format("{0}\\{1}", Config.DataFolder, ANONYMIZED_FIELDS_CONFIGURATION_FILE_NAME);

                reader = new StreamReader(path);

                string line = "";

                // Clearing first means a repeat call replaces, rather than merges, the earlier
                // definitions.
                eventsPerOS.Clear();

                Hashtable eventFields = null;
                int fieldPos = 0;
                int count = 0;

                while (!reader.EndOfStream)
                {
                    line = reader.ReadLine();
                    
                    // parts[0] is the OS key, used exactly as written; a line without a comma
                    // raises an exception on parts[1], and the catch below ends loading with what
                    // was stored so far.
                    string[] parts = line.Split(',');

                    // if we have a new OS version
                    if (!eventsPerOS.ContainsKey(parts[0]))
                    {
                        // The per-OS table is created before the event id is checked, so an OS
                        // whose lines all fail to parse still gets an empty entry.
                        eventFields = Hashtable.Synchronized(new Hashtable());
                        eventsPerOS[parts[0]] = eventFields;
                    }
                    else // if not get it from the dictionary
                    {
                        eventFields = (Hashtable)eventsPerOS[parts[0]];
                    }


                   EventFields eventDef = new EventFields();

                    if (!int.TryParse(parts[1], out eventDef.eventID))
                    {
                        LANDETROLog.LogWarning("Could not parse event id to int from {0} on OS {1}", parts[1], parts[0]);
                        continue;
                    }

                    // Counts lines with a valid event id, so a repeated event on the same OS is
                    // counted twice although the later line replaces the earlier one.
                    count++;

                    for (int index = 2; index < parts.Length; index++)
                    {
                        // Empty fields, such as after a trailing comma, are skipped silently and
                        // non-numeric ones are logged and skipped, so "6.1,4624,3,,x" keeps only
                        // position 3.
                        if (!String.IsNullOrEmpty(parts[index]))
                        {
                            if (int.TryParse(parts[index], out fieldPos))
                            {
                                eventDef.fieldPositions.Add(fieldPos);
                            }
                            else
                            {
                                LANDETROLog.LogWarning("Could not convert {0} to int from event fields {1} on OS {2}", parts[index], eventDef.eventID, parts[0]);
                            }
                        }
                    }

                    // now setup the event values
                    eventFields[eventDef.eventID] = eventDef;
                }

                LANDETROLog.LogInfo("Loaded {0} field entries", count);

                reader.Close();
            }
            catch (Exception e)
            {
                LANDETROLog.LogError("ERROR: error loading the field definitions from {1}, error: {0}", e.Message, path);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }


        /// <summary>
        /// Returns null both when the OS has no table (logged as an error) and when the OS is known
        /// but the event has no definition (not logged).
        /// </summary>
        public EventFields GetEventFields(int _eventID, string _osVersion)
        {
            EventFields eventDef = null;

            try
            {
                Hashtable eventFields = null;

                if (eventsPerOS.ContainsKey(_osVersion))
                {
                    eventFields =  (Hashtable)eventsPerOS[_osVersion];
                }

                if(eventFields == null)
                {
                    LANDETROLog.LogError("ERROR: error getting event field info for encryption for event {0}, os {1}", _eventID, _osVersion);
                    return eventDef;
                }

                // is there a definition for this event, if not, no encryption
                if(eventFields.ContainsKey(_eventID))
                {
                    // return the fields that need to be encrypted
                    eventDef = (EventFields)eventFields[_eventID];
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogError("ERROR: error checking if event should be encrypted {0}, os {1}, error: {2}", _eventID, _osVersion, e.Message);
            }

            return eventDef;
        }



        #region Encrypting and anonymizing
        public bool EncryptEventByField(int _eventID, string _osVersion, int _fieldID, ref string _fieldValue)
        {
            bool ret = false;

            return ret;
        }

        /// <summary>
        /// Replaces the value whose hash matches with its encrypted form and adds a bit for its
        /// position above the low bits used by the OS number: index 0 adds 2 &lt;&lt; 8 = 512,
        /// index 2 adds 2048; returns the index, or -1 with nothing changed.
        /// </summary>
        protected int EncryptSQLTag(List<string> _tagsValues, List<string> _tagsHashes, string _hash, ref long _anonFlags)
        {
            int foundIndex = -1;

            foundIndex = _tagsHashes.IndexOf(_hash);

            if (foundIndex >= 0)
            {
                _tagsValues[foundIndex] = EncryptionApi.EncryptStringForAnon(_tagsValues[foundIndex]);
                _anonFlags += 2 << (8 + foundIndex);
            }

            return foundIndex;
        }
        #endregion
    }

}
