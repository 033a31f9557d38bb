namespace selmcrmi.ProfilesSettings
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// What is done with the events that a rule using this profile matches: archive them, notify
    /// groups and users by e-mail, net message or SMS, run a file, send an SNMP trap, scan the
    /// computer or run checks on it.
    /// </summary>
    public class ActionProfile
    {
        [XmlAttribute]
        public Guid Id;

        [XmlAttribute]
        public string Name = "";

        [XmlAttribute]
        public bool Archive;

        [XmlAttribute]
        public bool SendEmailNotification;

        [XmlElement("EmailGroup")]
        public List<Guid> EmailNotificationGroups = new List<Guid>();

        [XmlElement("EmailUser")]
        public List<Guid> EmailNotificationUsers = new List<Guid>();

        [XmlAttribute]
        public bool SendNetMessage;

        [XmlElement("NetMessageGroup")]
        public List<Guid> NetMessageGroups = new List<Guid>();

        [XmlElement("NetMessageUser")]
        public List<Guid> NetMessageUsers = new List<Guid>();

        [XmlAttribute]
        public bool SendSMSNotification;

        [XmlElement("SmsGroup")]
        public List<Guid> SmsMessageGroups = new List<Guid>();

        [XmlElement("SmsUser")]
        public List<Guid> SmsMessageUsers = new List<Guid>();

        [XmlAttribute]
        public bool RunFile;

        [XmlAttribute]
        public string RunFilePath = "";

        [XmlAttribute]
        public bool SendSNMPTrapsAlert;

        [XmlAttribute]
        public bool ScanComputer;

        [XmlAttribute]
        public bool RunChecksOnComputer;

        /// <summary>
        /// The check folders run on the computer with RunChecksOnComputer
        /// </summary>
        [XmlElement("ChecksFolder")]
        public List<Guid> ChecksFoldersIds = new List<Guid>();
    }
}
