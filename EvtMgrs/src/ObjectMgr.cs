/*
 * Tracks open object handles per machine from audit events whose fields arrive as a numbered tag
 * string. A table keyed by machine holds one table per machine that maps object ID to ObjectInfo.
 * ProcessEvent picks a case by event ID: some IDs drop a machine's whole table, some parse a
 * handle, object name, process ID and user and record them, and some parse a handle and remove it.
 * Only two of the removal IDs return the removed entry to the caller. Both levels of table are
 * synchronized Hashtables, and compound steps also lock the table itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Logger;


namespace EvtMgrs
{
    public class ObjectMgr
    {
        /// <summary>
        /// Maps machine name to that machine's synchronized Hashtable of ObjectInfo, keyed by
        /// object ID.
        /// </summary>
        protected Hashtable openObjects;

        public ObjectMgr()
        {
            openObjects = Hashtable.Synchronized( new Hashtable());
        }

        /// <summary>
        /// Drops every tracked handle for the machine at once. A machine with no table is left as
        /// it is.
        /// </summary>
        public void ResetHandlesForMachine(string _machine)
        {
            lock (openObjects)
            {
                if (openObjects.ContainsKey(_machine))
                    openObjects.Remove(_machine);
            }
        }

        /// <summary>
        /// Returns an ObjectInfo only for IDs 564 and 4660, and only when the closed handle was
        /// tracked. Open events record their entry but still return null, as do parse failures and
        /// unhandled IDs.
        /// </summary>
        public ObjectInfo ProcessEvent(
            int _eventID,
            string _machine,
            string _relTags,
            string _osVersion)
        {
            ObjectInfo objInfo = null;
            string userName = "";
            string domainName = "";

            string parser = "";

            switch(_eventID)
            {
                // Handles recorded for this machine no longer apply after these events, so the
                // whole table is dropped.
                case 512:
                case 4608:
                    // we don't know these handles anymore
                    ResetHandlesForMachine(_machine);
                    break;
                case 560:
                    {
                        objInfo = new ObjectInfo();

                        // Here the handle is read as a plain decimal number from tag 4. A parse
                        // failure leaves the case early without recording anything.
                        parser = GetTagFromExtTags(_relTags, 4u);

                        if (!int.TryParse(parser, out objInfo.objectID))
                        {
                            LANDETROLog.LogError("Cannot parse {0} into an handle id", parser);
                            break;
                        }

                        objInfo.objectName = GetTagFromExtTags(_relTags, 3u);

                        parser = GetTagFromExtTags(_relTags, 7u);
                        if (!int.TryParse(parser, out objInfo.processID))
                        {
                            LANDETROLog.LogError("Cannot parse {0} into a pid", parser);
                            break;
                        }

                        // Field positions depend on the OS version string. For "5.0" the user is
                        // at tag 11 and the domain at 12, with a fallback to tags 8 and 9. For any
                        // other value the user is at 12 and the domain at 13, with a fallback to 9
                        // and 10.
                        uint shift = 11u;
                        if (_osVersion != "5.0")
                            shift = 12u;
                        uint shift2 = shift - 3;

                        userName = GetTagFromExtTags(_relTags, shift);
                        domainName = "";
                        // A user value of one character also counts as missing and triggers the
                        // fallback tags.
                        if ((string.IsNullOrEmpty(userName)) || (userName.Length == 1))
                        {//if the subjectusername field is mising from the relevant tags, we need to extract it from somewhere else
                            //this is not a important problem. If for some reason we don't have it, we can still monitor the system.
                            userName = GetTagFromExtTags(_relTags, shift2);
                            domainName = GetTagFromExtTags(_relTags, shift2 + 1);
                        }
                        else
                        {
                            domainName = GetTagFromExtTags(_relTags, shift + 1);
                        }

                        if (!string.IsNullOrEmpty(domainName))
                        {
                            // The user is stored upper-cased as DOMAIN\USER, or as just USER when
                            // no domain was found.
                            objInfo.clientUserName = string.Format("{0}\\{1}", domainName.ToUpperInvariant(), userName.ToUpperInvariant());
                        }
                        else
                        {
                            objInfo.clientUserName = userName.ToUpperInvariant();
                        }

                        // we need to add this to the machines list
                        AddObjectToMachine(objInfo, _machine);
                    }
                    break;
                case 4656:
                    {
                        objInfo = new ObjectInfo();

                        // Handle and process ID are hexadecimal in this event. A "0x" prefix is
                        // stripped only when the string is longer than two characters, so "0x1a4"
                        // becomes "1a4", which parses as 420.
                        parser = GetTagFromExtTags(_relTags, 8u);
                        if (parser != null && parser.Length > 2)
                        {
                            if (parser[0] == '0' && parser[1] == 'x')
                                parser = parser.Substring(2);
                        }

                        if (!int.TryParse(parser,
                                          System.Globalization.NumberStyles.HexNumber, null,
                                          out objInfo.objectID))
                        {
                            LANDETROLog.LogError("Cannot parse {0} into an handle id",
                                        GetTagFromExtTags(_relTags, 8u));
                            break;
                        }

                        objInfo.objectName = GetTagFromExtTags(_relTags, 7u);

                        parser = GetTagFromExtTags(_relTags, 14u);
                        if (parser != null && parser.Length > 2 )
                        {
                            if (parser[0] == '0' && parser[1] == 'x')
                                parser = parser.Substring(2);
                        }

                        if (!int.TryParse(parser,
                                          System.Globalization.NumberStyles.HexNumber, null,
                                          out objInfo.processID))
                        {
                            LANDETROLog.LogError("Cannot parse {0} into a pid",
                                            GetTagFromExtTags(_relTags, 14u));
                            break;
                        }

                        // The user name here is taken as it appears in tag 1, without upper-casing
                        // or a domain prefix.
                        objInfo.clientUserName = GetTagFromExtTags(_relTags, 1u);
                        
                        // we need to add this to the machines list
                        AddObjectToMachine(objInfo, _machine);
                    }
                    break;
                case 562:
                case 564:
                case 4658:
                case 4660:
                    {
                        // this is the end of the object file handle, so we don't keep track of them
                        // but when we see close, we remove it
                        int objectID = 0;

                        // IDs above 4000 carry the handle in tag 6, and the lower IDs carry it in
                        // tag 2.
                        if (_eventID > 4000)
                            parser = GetTagFromExtTags(_relTags, 6u);
                        else
                            parser = GetTagFromExtTags(_relTags, 2u);

                        System.Globalization.NumberStyles conversionBase = System.Globalization.NumberStyles.Integer;
                        // A "0x" prefix switches parsing to hex, so "0x1a4" and "420" both give
                        // 420. That lets closes match handles recorded from hex fields.
                        if (parser != null && parser.Length > 2)
                        {
                            if (parser[0] == '0' && parser[1] == 'x')
                            {
                                parser = parser.Substring(2);
                                conversionBase = System.Globalization.NumberStyles.HexNumber;
                            }
                        }

                        if (int.TryParse(parser,
                                          conversionBase, null,
                                          out objectID))
                        {
                            objInfo = RemoveObjectFromMachine(objectID, _machine);
                            // For the other close IDs the entry is still removed, but the case
                            // falls through to return null.
                            if ((_eventID == 4660) || (_eventID == 564))
                                return objInfo;
                        }
                        else
                        {
                            LANDETROLog.LogError("ERROR: error parsing obj id for event 4664, {0}", parser);
                        }
                    }
                    break;

            }

            return null;
        }
        
        /// <summary>
        /// Reads the per-machine table under the outer lock. Returns null if the machine has none
        /// yet.
        /// </summary>
        private Hashtable GetObjectListForMachine ( string _machine)
        {
            lock (openObjects)
            {
                if (openObjects.ContainsKey(_machine))
                    return (Hashtable)openObjects[_machine];
            }
            return null;
        }

        private void AddObjectToMachine(ObjectInfo _objectInfo, string _machine)
        {
            // The table is looked up again under the lock before a new one is stored, so two
            // callers for a new machine end up with the same table.
            Hashtable lstObjects = GetObjectListForMachine(_machine);
            if(lstObjects==null)
            {
                lstObjects = Hashtable.Synchronized(new Hashtable());
                lock (openObjects)
                {
                    lstObjects = GetObjectListForMachine(_machine) ?? lstObjects;
                    openObjects[_machine] = lstObjects;
                }
            }
            // Recording the same object ID again replaces the earlier entry.
            lstObjects[_objectInfo.objectID] = _objectInfo;
        }

        /// <summary>
        /// Removes and returns the entry for the handle. Returns null when the machine has no table
        /// or the handle is not tracked.
        /// </summary>
        private ObjectInfo RemoveObjectFromMachine(int _objectID, string _machine)
        {
            ObjectInfo oi = null;
            Hashtable lstObjects = GetObjectListForMachine(_machine);
            LANDETROLog.LogInfo("Removing object {0} from machine {1}", _objectID, _machine);
            if (lstObjects != null)
            {
                // Locking SyncRoot makes the ContainsKey, read and Remove steps run as one step
                // with respect to other code that locks the same root.
                lock (lstObjects.SyncRoot)
                {
                    if (lstObjects.ContainsKey(_objectID))
                    {
                        oi = (ObjectInfo)lstObjects[_objectID];
                        lstObjects.Remove(_objectID);
                        LANDETROLog.LogInfo("Object {0} found on machine {1}, object name {2}", _objectID, _machine, oi.objectName);
                    }
                    else
                    {
                        LANDETROLog.LogInfo("Object {0} NOT found on machine {1}", _objectID, _machine);                    
                    }
                }
            }

            return oi;
        }

        private string GetTagFromExtTags ( string _tags, uint _tagNumber)
        {
            string tagReturn = null;
            try
            {
                if(string.IsNullOrEmpty(_tags) || _tagNumber > 30)
                    return tagReturn;


                string opentag = string.Format("%@{0}@", _tagNumber.ToString("00"));

                int openIndex = _tags.IndexOf(opentag);
                if (openIndex >= 0)
                {
                    string closetag = string.Format("~{0}~%", _tagNumber.ToString("00"));
                    int closeIndex = _tags.IndexOf(closetag);
                    // A closing marker found at index 0 is treated as absent, and the value runs
                    // to the end of the string.
                    if (closeIndex > 0)
                    {
                        // A closing marker placed before the opening one gives a negative length.
                        // Substring then throws, the catch logs it, and the result is null.
                        tagReturn = _tags.Substring(openIndex + opentag.Length, closeIndex - openIndex - opentag.Length);
                    }
                    else
                    {
                        LANDETROLog.LogWarning("Warning: ending of the tag {0} not found in {1}", closetag, _tags);
                        // take it out anyway till the end
                        tagReturn = _tags.Substring(openIndex + opentag.Length);
                    }
                }
                else
                {
                    LANDETROLog.LogWarning("Warning: cannot find tag {0} in {1}", opentag, _tags);
                }

            }
            catch (Exception except)
            {
                LANDETROLog.LogError("ERROR: unexpected error getting tag {0} from {1} , error: {2}",
                     _tagNumber, _tags, except.Message);
            }

            return tagReturn;
        }




    }
}
