namespace selmcrmi.RulesConfig
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Filtering;

    /// <summary>
    /// An event processing rule: which events of which logs it matches, how they are classified and what is done with them.
    /// </summary>
    public class Rule
    {
        /// <summary>
        /// Importance given to the matching events. The first name of each value is the one stored;
        /// the others are the names the rule dialogs use for the same value.
        /// </summary>
        public enum Classifications
        {
            Undefined = 0,
            Critical = 1,
            High = 2,
            Error = High,
            Medium = 3,
            Warning = Medium,
            Low = 4,
            Info = Low,
            Noise = 5,
            SuccessAudit = Noise,
            Unknown = Noise
        }

        /// <summary>
        /// When the rule applies with respect to the normal operating time (NOT)
        /// </summary>
        public enum NOTTypes
        {
            Any = 0,
            NONE = Any,
            NotNot = Any,
            OnlyInNOT = 1,
            NotOn = OnlyInNOT,
            OnlyOutsideNOT = 2,
            NotOff = OnlyOutsideNOT
        }

        /// <summary>
        /// What is done with the matching events
        /// </summary>
        public enum ActionTypes
        {
            IgnoreEvents = 0,
            None = IgnoreEvents,
            Ignore = IgnoreEvents,
            ProcessEventsWithDefaultActions = 1,
            Default = ProcessEventsWithDefaultActions,
            UseDefaults = ProcessEventsWithDefaultActions,
            ProcessEventsWithProfile = 2,
            Profile = ProcessEventsWithProfile,
            UseActionProfile = ProcessEventsWithProfile
        }

        [XmlAttribute]
        public Guid Id = Guid.NewGuid();

        [XmlAttribute]
        public Guid FolderId;

        [XmlAttribute]
        public string Name = "";

        [XmlAttribute]
        public string Description = "";

        /// <summary>
        /// Order inside the folder, 1 first
        /// </summary>
        [XmlAttribute]
        public int Priority;

        [XmlAttribute]
        public bool Enabled;

        [XmlAttribute]
        public Classifications Classification;

        [XmlAttribute]
        public NOTTypes NOTTypeMatch;

        [XmlAttribute]
        public ActionTypes ActionType;

        /// <summary>
        /// The action profile used with ActionTypes.ProcessEventsWithProfile
        /// </summary>
        [XmlAttribute]
        public Guid ActionProfileId;

        [XmlAttribute]
        public bool ThresholdEnabled;

        /// <summary>
        /// 0: per event, 1: per rule
        /// </summary>
        [XmlAttribute]
        public int ThresholdMode;

        /// <summary>
        /// Seconds
        /// </summary>
        [XmlAttribute]
        public int ThresholdInterval;

        [XmlAttribute]
        public int ThresholdOccurences;

        /// <summary>
        /// Log formats the rule applies to (windows, syslog, text, sql, snmp, oracle, monitoring)
        /// </summary>
        [XmlElement("LogFormat")]
        public List<string> LogFormats = new List<string>();

        [XmlElement("LogName")]
        public List<string> LogNames = new List<string>();

        /// <summary>
        /// The conditions the events must meet
        /// </summary>
        public Filter Filter = new Filter();

        public override string ToString()
        {
            return Name;
        }
    }
}
