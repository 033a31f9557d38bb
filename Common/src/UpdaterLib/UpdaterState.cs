namespace UpdaterLib
{
    using System;

    /// <summary>
    /// State of the last update, kept in Data\AutoUpdate\updaterState.xml
    /// </summary>
    [Serializable]
    public class UpdaterState
    {
        /// <summary>
        /// Has the last update been completed
        /// </summary>
        public bool UpdateInstalled;

        /// <summary>
        /// How many retries are left
        /// </summary>
        public int Retries;

        /// <summary>
        /// Folder holding the files of the update
        /// </summary>
        public string UpdatePath;
    }
}
