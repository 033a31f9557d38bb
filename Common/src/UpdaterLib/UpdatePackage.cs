namespace UpdaterLib
{
    using System;

    /// <summary>
    /// One installed update, as listed in Data\AutoUpdate\updateHistory.xml.
    /// </summary>
    [Serializable]
    public class UpdatePackage
    {
        /// <summary>build number the patch brings the product to</summary>
        public string PatchID;

        /// <summary>does the patch hold all earlier patches (a whole build)</summary>
        public bool CumulativePatch;

        /// <summary>file of the update package</summary>
        public string FileName;

        /// <summary>when the update was published</summary>
        public DateTime UpdateDate;

        /// <summary>when the update was installed</summary>
        public DateTime InstallDate;

        public string UpdateDescription;

        /// <summary>a note about the update for the user; may be empty</summary>
        public string Message;
    }
}
