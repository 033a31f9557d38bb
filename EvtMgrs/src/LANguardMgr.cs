using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Logger;
using selmcrmi;

namespace LANDETRO.Events.Common
{
    /// <summary>
    /// The events that LANDETRO LANguard writes, from &lt;data folder&gt;\languard_events.xml: category names by
    /// number, and per event id its description with %N insertion strings, the names of those strings
    /// (its extended tags) and which of them identifies the event.
    /// </summary>
    public class LANguardMgr
    {
        protected const string COMPUTER_TAG = "Computer";

        protected Dictionary<int, string> categories = new Dictionary<int, string>();
        protected Dictionary<int, XElement> events = new Dictionary<int, XElement>();

        public LANguardMgr()
        {
            string path = Path.Combine(Config.DataFolder, "languard_events.xml");
            try
            {
                XElement root = XElement.Load(path);
                foreach (XElement c in root.Elements("Category"))
                    categories[(int)c.Attribute("Number")] = c.Value;
                foreach (XElement e in root.Elements("Event"))
                    events[(int)e.Attribute("Id")] = e;
            }
            catch (System.Exception ex)
            {
                LANDETROLog.LogError("Cannot load the LANguard events from {0}: {1}", path, ex.Message);
            }
        }

        public string GetDescription(int _eventID, int _categoryNumber)
        {
            XElement e;
            if (events.TryGetValue(_eventID, out e))
                return e.Value;
            LANDETROLog.LogWarning("LANguard event {0} is not defined", _eventID);
            return "";
        }

        public string GetCategory(int _eventID, int _categoryNumber)
        {
            string name;
            if (categories.TryGetValue(_categoryNumber, out name))
                return name;
            LANDETROLog.LogWarning("LANguard category {0} of event {1} is not defined", _categoryNumber, _eventID);
            return "";
        }

        /// <summary>
        /// The insertion strings read back from the description, in %N order; _importantField gets the one
        /// that identifies the event. Empty when the event is unknown or the text does not fit its description.
        /// </summary>
        public List<string> GetExtendedTags(int _eventID, string _eventDescription, ref string _importantField)
        {
            XElement e;
            if (!events.TryGetValue(_eventID, out e))
                return new List<string>();
            List<string> tags = MatchDescription(e, _eventDescription);
            int important = (int?)e.Attribute("Important") ?? 0;
            if (important > 0 && important <= tags.Count)
                _importantField = tags[important - 1];
            return tags;
        }

        /// <summary>
        /// The value of the Computer insertion string of the first event whose description fits the text
        /// </summary>
        public string GetComputer(string _eventDescription)
        {
            foreach (XElement e in events.Values)
            {
                int index = ((string)e.Attribute("Tags") ?? "").Split(',').ToList().IndexOf(COMPUTER_TAG);
                List<string> tags = index < 0 ? null : MatchDescription(e, _eventDescription);
                if (tags != null && index < tags.Count)
                    return tags[index];
            }
            return "";
        }

        protected static List<string> MatchDescription(XElement _event, string _description)
        {
            string pattern = Regex.Replace(Regex.Escape(_event.Value), @"%(\d+)", m => "(?<t" + m.Groups[1].Value + ">.*?)");
            Match match = Regex.Match(_description ?? "", "^" + pattern + "$", RegexOptions.Singleline);
            List<string> tags = new List<string>();
            for (int n = 1; match.Success && match.Groups["t" + n].Success; n++)
                tags.Add(match.Groups["t" + n].Value);
            return tags;
        }
    }
}
