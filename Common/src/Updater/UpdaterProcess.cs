namespace Updater
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;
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
            string path = Configuration.UpdateHistoryFilePath;
            if (!File.Exists(path))
                return new List<UpdatePackage>();
            using (StreamReader reader = new StreamReader(path))
                return (List<UpdatePackage>)new XmlSerializer(typeof(List<UpdatePackage>), new XmlRootAttribute("UpdateHistory")).Deserialize(reader);
        }
    }
}
