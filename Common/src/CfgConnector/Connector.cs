namespace CfgConnector
{
    using System;
    using System.IO;
    using CfgLib.ScanItems;
    using Logger;
    using MiscUtils.Object;

    /// <summary>
    /// The link between the console and the service: the scan-now requests queued by the console, one
    /// ScanItem XML file each in &lt;operational data&gt;\ScanItems, taken in the order of their names.
    /// </summary>
    public class Connector
    {
        /// <summary>
        /// The connector of this machine
        /// </summary>
        public static readonly Connector Svc = new Connector();

        private static string QueueFolder
        {
            get { return Path.Combine(selmcrmi.Config.DataFolder_Operational, "ScanItems"); }
        }

        private static string[] Queued()
        {
            if (!Directory.Exists(QueueFolder))
                return new string[0];
            string[] files = Directory.GetFiles(QueueFolder, "*.xml");
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        /// <summary>
        /// True while requests wait
        /// </summary>
        public bool ScanItems_HasItems()
        {
            return Queued().Length > 0;
        }

        /// <summary>
        /// Takes the oldest request off the queue; null when none waits
        /// </summary>
        public ScanItem ScanItems_GetItem()
        {
            foreach (string file in Queued())
            {
                ScanItem item;
                try
                {
                    item = ObjectUtils.ObjectFromXMLFile<ScanItem>(file);
                    File.Delete(file);
                }
                catch (IOException)
                {
                    // taken by another reader meanwhile
                    continue;
                }
                catch (Exception ex)
                {
                    // a file that does not deserialize is set aside, so that the requests behind it are read
                    LANDETROLog.LogError("Scan item {0} cannot be read, set aside as {0}.bad: {1}", file, ex.Message);
                    File.Move(file, file + ".bad");
                    continue;
                }
                return item;
            }
            return null;
        }
    }
}
