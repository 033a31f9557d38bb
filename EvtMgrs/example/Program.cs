// Example program of the EvtMgrs library (which no shipped part starts): runs each manager's job on sample
// events, the way the event processor would, and prints what the managers answer.
namespace EvtMgrsExample
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using EvtMgrs;

    class Program
    {
        static void Main(string[] args)
        {
            // description cache over the store's descriptions table
            DescriptionsMgr descriptions = EvtManagers.GetDescriptionsMgr();
            int id;
            if (!descriptions.DoesDescriptionExist(4624, 0, "9f2c", out id))
            {
                id = 1;
                descriptions.AddDescription(ref id, 4624, 0, "6.1", "9f2c", "An account was successfully logged on. Account Name: %6 Account Domain: %7", "<EventData><Data Name='TargetUserName'>%6</Data></EventData>");
                descriptions.SynchronizeDescriptions();
            }
            EvtManagers.OnDatabaseChanged();
            string text;
            EvtManagers.GetDescriptionsMgr().GetDescription(id, out text);
            Console.WriteLine("description {0} in the store: {1}", id, text);

            // an exporter's description cache by id, and one event's text made from its description
            Dictionary<int, DescriptionsHelper.DescriptionInfo> cache = new Dictionary<int, DescriptionsHelper.DescriptionInfo>();
            long lastCount = 0;
            DescriptionsHelper.UpdateDescriptionCache(ref cache, DLibConnector.DLibAPI.MainDBaseGetTable("descriptions"), ref lastCount);
            DLibCommon.Row.DRow evt = DLibConnector.DLibAPI.MainDBaseCreateNRows("events", 1)[0];
            evt.SetValue("field 05", "bob");
            evt.SetValue("field 06", "DOM");
            Console.WriteLine("{0} descriptions cached; event text: {1}", cache.Count, DescriptionsHelper.FormatDescription(cache[id].Description, cache[id].OSVersion, evt.ToDataRow()));

            // anonymization field table and OS flags
            EvtEncryptionMgr encryption = EvtManagers.GetEvtEncryptionMgr();
            EventFields fields = encryption.GetEventFields(4624, "6.1");
            Console.WriteLine("anonymization on: {0}; fields of 4624 on 6.1: {1}; flags of 6.1: {2}", encryption.AnonymizationIsEnabled,
                fields == null ? "none" : string.Join(",", fields.fieldPositions), encryption.GetAnonimyzationFlagsForOS("6.1"));

            // extended tag names
            Console.WriteLine("tag 1 of 4624: {0}", EvtManagers.GetExtTagsMgr().GetTagName(4624, "6.1", "Microsoft-Windows-Security-Auditing", 1));

            // the product's own event source
            LANDETROEventsMgr own = EvtManagers.GetLANDETROEventsMgr();
            string important = "";
            List<string> tags = own.GetExtendedTags(1, "LANDETRO LANguard", "Scan of computer WS01 completed: 3 vulnerabilities found.", ref important);
            Console.WriteLine("LANguard event 1 tags: {0}; identified by {1}", string.Join(", ", tags), important);

            // object handles opened and closed on a machine
            ObjectMgr objects = EvtManagers.GetObjectMgr();
            objects.ProcessEvent(4656, "WS01", "%@01@bob~01~%%@07@C:\\data\\report.docx~07~%%@08@0x1a4~08~%%@14@0x9c4~14~%", "6.1");
            ObjectInfo closed = objects.ProcessEvent(4660, "WS01", "%@06@0x1a4~06~%", "6.1");
            Console.WriteLine("closed handle {0}: {1} by process {2}", closed.objectID, closed.objectName, closed.processID);
            EvtManagers.LoadDataForMachine("WS01");
            EvtManagers.UnloadDataForMachine("WS01");

            // dashboard cache: the threads save the queued rows every 30 seconds
            GraphicsCacheMgr dashboard = EvtManagers.GetGraphicsCacheMgr();
            DateTime now = DateTime.Now;
            dashboard.AddImportantEvent(4720, now, "WS01", "User account created", "security", 3);
            dashboard.AddLogonEvent(4624, now, "WS01", true, new List<string> { "", "", "", "", "", "bob", "DOM" });
            dashboard.AddNetworkEvent(5156, now, "WS01", "bob", new List<string> { "", "chrome.exe", "Outbound", "10.0.0.5", "", "93.184.216.34", "443", "6" });
            dashboard.AddServiceEvent(7036, now, "WS01", new List<string> { "Spooler", "running" });
            Console.WriteLine("dashboard events queued; waiting 35 s for the cache threads to save them...");
            Thread.Sleep(35000);
            Console.WriteLine("saved into {0}", selmcrmi.Config.DataFolder_OperationalDashboard);
        }
    }
}
