namespace Updater
{
    using System.Collections.Generic;
    using MiscUtils.Object;
    using UpdaterLib;

    /// <summary>
    /// The update work of the updater that the programs share.
    /// </summary>
    public class UpdaterProcess
    {
        /// <summary>
        /// The updates installed for the product with this signature, as Data\AutoUpdate\updateHistory.xml
        /// lists them (one product per installation); empty when nothing was installed yet.
        /// </summary>
        public List<UpdatePackage> LoadUpdateHistory(string productSignature, AutoUpdateConfiguration configuration)
        {
            return ObjectUtils.ObjectFromXMLFileOrNew<List<UpdatePackage>>(Configuration.UpdateHistoryFilePath, "UpdateHistory");
        }
    }
}
