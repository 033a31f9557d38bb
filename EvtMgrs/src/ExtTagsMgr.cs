/*
 * Reads extended tag definitions from an XML file in the data folder and answers which tag name
 * sits at a given position for an event, OS version and publisher. TagList carries the XML form of
 * the list and loads or saves it. ExtTagsMgr loads it once in its constructor, fills in a default
 * publisher where none is given, and groups tag names into lists keyed by a text form of the three
 * values. GetTagName rebuilds the same key to look them up, falling back to the default publisher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using LANDETRO.Events.Common;
using selmcrmi;


using Logger;
namespace EvtMgrs
{
    /// <summary>
    /// One row of the tag file; the public settable properties and parameterless constructor let
    /// XmlSerializer read and write it.
    /// </summary>
    [Serializable()]
    public class TagEntry
    {
        public int eventID { get; set; }

        public string tagID { get; set; }

        public string osVersion { get; set; }

        public string tagName { get; set; }

        public string publisherName { get; set; }

        public TagEntry()
        {}

       
    }

    [Serializable()]
    public class TagList
    {
        public List<TagEntry> entries;

        public TagList() { entries = new List<TagEntry>(); }

        /// <summary>
        /// Returns null when the file is missing or invalid, after logging the exception; DTD
        /// processing is prohibited and no resolver is set, so external entities are not resolved.
        /// </summary>
        public static TagList LoadTags(string _path)
        {
            TagList availableTags = null;
            StreamReader reader = null;

            try
            {
                LANDETROLog.LogInfo("Loading tag entries from {0}", _path);

                reader = new StreamReader(_path);

                XmlSerializer serializer = new XmlSerializer(typeof(TagList));

                availableTags = (TagList)serializer.Deserialize(XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));

                LANDETROLog.LogInfo("Loaded {0} tag entries from {1}", availableTags.entries.Count, _path);
            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
            }

            if (reader != null)
            {
                reader.Close();
            }
            
            return availableTags;
        }

        /// <summary>
        /// Overwrites any existing file at _destPath and returns true only when serialization
        /// finished; the writer is flushed and closed either way.
        /// </summary>
        public bool SaveTags(string _destPath)
        {
            bool ret = false;

            StreamWriter writer = null;

            try
            {
                writer = new StreamWriter(_destPath);

                XmlSerializer serializer = new XmlSerializer(typeof(TagList));

                serializer.Serialize(writer, this);

                LANDETROLog.LogInfo("Saved {0} entried to {1}", entries.Count, _destPath);

                ret = true;

            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
            }

            if (writer != null)
            {
                writer.Flush();

                writer.Close();
            }
            return ret;
        }
    }

    public class ExtTagsMgr
    {
        protected const string ID_START_SEPARATOR = "%@";
        protected const string ID_END_SEPARATOR = "@";
        protected const string TAG_START_SEPARATOR = "~";
        protected const string TAG_END_SEPARATOR = "~%";
        protected const string DEFAULT_ID_PLACEHOLDER = "0";


        /// <summary>
        /// A collection of tags, grouped by event id, os and log
        /// </summary>
        protected Dictionary<string, List<string>> lstTags;
        /// <summary>
        /// Set from the constructor's load result and not changed afterwards in this class.
        /// </summary>
        protected bool tagsAreLoaded;

        public ExtTagsMgr()
        {
            lstTags = new Dictionary<string, List<string>>();
            
            // load tags from file
            tagsAreLoaded = LoadTagsFromFile();
        }

        /// <summary>
        /// Indicates whether or not the tags were loaded successfully
        /// </summary>
        public bool TagsAreLoaded
        {
            get { return tagsAreLoaded; }
        }

        /// <summary>
        /// Loads tags from extended_tags.xml that is in the main configuration folder from selenium
        /// </summary>
        /// <returns></returns>
        protected bool LoadTagsFromFile()
        {
            bool ret = false;

            string tagsPath = Config.DataFolder + "\\" + "extended_tags.xml";

            LANDETROLog.LogInfo("Loading tags from {0}", tagsPath);

            try
            {

                // load tags from file
                TagList availableTags = TagList.LoadTags(tagsPath);
          
                // If LoadTags returned null this throws, the catch returns false, and lstTags
                // stays the empty dictionary from the constructor, so every lookup misses.
                LANDETROLog.LogInfo("Total tags count: {0}", availableTags.entries.Count);
                List<TagEntry> parsedTags = new List<TagEntry>();
                // for backwards compatibility when the tags didnt have an publisher name and we need to use the default one
                foreach (TagEntry t in availableTags.entries)
                {
                    // Entries with no publisher are filed under "default", the same name
                    // GetTagName falls back to.
                    if (String.IsNullOrEmpty(t.publisherName))
                    {
                        t.publisherName = "default";
                    }
                    parsedTags.Add(t);
                }

                // Keys are the ToString of an anonymous type, e.g. "{ eventId = 4624, osVersion =
                // 6.1, publisher = default }", so GetTagName must build one with the same property
                // names in the same order to match. Each list keeps tag names in file order, which
                // is what GetTagName's index counts.
                LANDETROLog.LogInfo("Group tags by event id, OS version and log name");

                /// group the tags by evt/OS/log
                /// first group by evtid, then keep grouping the same list by OS and finally by log name
                lstTags = parsedTags.GroupBy(property => new { eventId = property.eventID, property.osVersion, publisher = property.publisherName })
                       .ToDictionary(group => group.Key.ToString(),
                                     group => group.Select(prop => prop.tagName).ToList());

                ret = true;
            }
            catch (Exception e)
            {
                LANDETROLog.LogError("ERROR: unexpected error loading tags {0}, {1}", e.Message, e.InnerException != null ? e.InnerException.Message : "");
                ret = false;
            }

            return ret;
        }
        

        /// <summary>
        /// Returns the zero-based index-th tag name for the triple, or an empty string when no list
        /// exists even under "default" or the index is past its end; a negative index throws inside
        /// the try and is logged, also giving an empty string.
        /// </summary>
        public string GetTagName(int eventId, string osVersion, string publisher, int index)
        {
            string tagName = string.Empty;

            try
            {

                // since its possible not to have tags for a certain event/publisher, log it and bail out
                if (!lstTags.ContainsKey(new { eventId, osVersion, publisher }.ToString()))
                {
                    // check again if a publisher was not specified, by using defauld
                    publisher = "default";
                    // publisher has already been overwritten, so the warning below reports
                    // "default" rather than the requested publisher.
                    if (!lstTags.ContainsKey(new { eventId, osVersion, publisher }.ToString()))
                    {
                        LANDETROLog.LogWarning("Cannot find tags for eventid {0}, os {1}, publisher {2}. Also tried using 'Default' as publisher!", eventId, osVersion, publisher);
                        return tagName;
                    }
                }

                // Uses whichever publisher matched, the requested one or "default".
                List<string> strTags = lstTags[new { eventId, osVersion, publisher }.ToString()];

                // may never happen, but just in case
                if (strTags != null)
                {
                    // check to see if the lookup succeeded
                    if (strTags.Count <= index)
                    {
                        LANDETROLog.LogWarning("Cannot find tags for {2}, index {0} on os {1} and publisher {3}", index, osVersion, eventId, publisher);
                    }
                    else
                    {
                        tagName = strTags[index];
                    }
                }

            }
            catch (Exception e)
            {
                LANDETROLog.LogError("ERROR: unexpected error .. {0}, {1}, event id {2}, os {3}, publisher {4}, index {5}", e.Message, e.InnerException != null ? e.InnerException.Message : "", eventId, osVersion, publisher, index);
            }

            return tagName;
        }
    }
}
