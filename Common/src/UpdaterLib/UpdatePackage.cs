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
    }
}
