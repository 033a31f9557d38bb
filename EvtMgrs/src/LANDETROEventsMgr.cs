using System.Collections.Generic;
using System.Linq;
using System.Text;


using selmcrmi;
using LANDETRO.Events.Common;


namespace EvtMgrs
{
    /// <summary>
    /// Routes event queries by source name. Only LANGUARD_SOURCE_NAME is served; any other source
    /// gets an empty string or an empty list.
    /// </summary>
    public class LANDETROEventsMgr
    {
        protected const string LANGUARD_SOURCE_NAME = "LANDETRO LANguard";
        protected const string ESM_AUDIT_SOURCE_NAME = "LANDETRO EventsManager";
        protected const string ID_START_SEPARATOR = "%@";
        protected const string ID_END_SEPARATOR = "@";
        protected const string TAG_START_SEPARATOR = "~";
        protected const string TAG_END_SEPARATOR = "~%";

        protected LANguardMgr languardEventMgr = null;

        protected bool isInitialized;

        public LANDETROEventsMgr()
        {
            languardEventMgr = new LANguardMgr();
        }

        public void Initialize()
        {
            if (!isInitialized)
            {
                isInitialized = true;
            }
        }

        public string GetComputer(string _source, string _eventDescription)
        {
            // Source names are compared with ordinal, case-sensitive equality, so the name must
            // match exactly.
            if (_source == LANGUARD_SOURCE_NAME)
            {
                return languardEventMgr.GetComputer(_eventDescription);
            }

            return "";
        }

        /// <summary>
        /// Gets and description for a particular event id from a specific LANDETRO source. If the event id is not defined in a specific source, logs a warning and returns an empty description.
        /// </summary>
        /// <param name="_eventID"></param>
        /// <param name="_source"></param>
        /// <returns></returns>
        public string GetDescription(int _eventID, string _source, int _categoryNumber)
        {
            // LANGuard Network Security Scanner
            if (_source == LANGUARD_SOURCE_NAME)
            {
                return languardEventMgr.GetDescription(_eventID, _categoryNumber);
            }

            return "";
        }


        /// <summary>
        /// Gets all the extended tags for a specific event. The return value contains a list of tags, the _importantField contains the tag field that identifies the event
        /// </summary>
        /// <param name="_eventID"></param>
        /// <param name="_source"></param>
        /// <param name="_eventDescription"></param>
        /// <param name="_importantField"></param>
        /// <returns></returns>
        public List<string> GetExtendedTags(int _eventID, string _source, string _eventDescription, ref string _importantField)
        {
            if (_source == LANGUARD_SOURCE_NAME)
            {
                return languardEventMgr.GetExtendedTags(_eventID, _eventDescription, ref _importantField);
            }

            return new List<string>();
        }



        /// <summary>
        /// Gets a category for a specific event id and a LANDETRO source. If the event id is not defined in a specific source, logs a warning and returns an empty string
        /// </summary>
        /// <param name="_eventID"></param>
        /// <param name="_source"></param>
        /// <param name="_categoryNumber"></param>
        /// <returns></returns>
        public string GetCategory(int _eventID, string _source, int _categoryNumber)
        {
            if (_source == LANGUARD_SOURCE_NAME)
            {
                return languardEventMgr.GetCategory(_eventID, _categoryNumber);
            }
            
            return "";
        }


        #region Miscellanous
        public static void AddReplacementString(StringBuilder _tagsRepository, string _replacementStringToAdd, string _tagID)
        {
            _tagsRepository.AppendFormat("{0}{1}{2}{3}{4}{5}{6}", ID_START_SEPARATOR, _tagID, ID_END_SEPARATOR, _replacementStringToAdd, TAG_START_SEPARATOR, _tagID, TAG_END_SEPARATOR);
        }
        #endregion
    }
}
