namespace CollectorProtocols
{
    using System;
    using System.Collections;

    /// <summary>
    /// An order to collect the event logs of one machine.
    /// </summary>
    [Serializable]
    public class ScanOrder
    {
        public string MachineName;
        public bool RealtimeScanRequired;
        public bool ArchiveAll;
        public bool ArchiveToFiles;
        public bool DeleteEventAfterCollection;
        public bool ResumeFromTheLastCollectedEvent;
        public bool SaveExtendedTagsIntoGenericFields;
        public int NumberOfEventsToCollect;
        /// <summary>
        /// Names of the logs to collect
        /// </summary>
        public ArrayList ScanLogs;
        /// <summary>
        /// The monitoring job id of each log, in the order of ScanLogs
        /// </summary>
        public ArrayList JobIDs;
    }
}
