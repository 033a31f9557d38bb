namespace UpdaterLib
{
    using System;

    /// <summary>
    /// One installed update, as listed in Data\AutoUpdate\updateHistory.xml.
    /// </summary>
    [Serializable]
    public class UpdatePackage
    {
        /// <summary>
        /// Build number the patch brings the product to
        /// </summary>
        public string PatchID;

        /// <summary>
        /// Does the patch hold all earlier patches (a whole build)
        /// </summary>
        public bool CumulativePatch;

        /// <summary>
        /// File of the update package
        /// </summary>
        public string FileName;

        /// <summary>
        /// When the update was published
        /// </summary>
        public DateTime UpdateDate;

        /// <summary>
        /// When the update was installed
        /// </summary>
        public DateTime InstallDate;

        public string UpdateDescription;

        /// <summary>
        /// A note about the update for the user; may be empty
        /// </summary>
        public string Message;
    }
}
