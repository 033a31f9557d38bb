// Stand-in for the handlers behind the processing service's ServiceProvider: the collectors of other
// machines' event logs and W3C files, the syslog and SNMP listeners and the mailer. They command other
// machines or send mail, so they are not rebuilt: this one records each message it receives in
// <home>/Logs/handlers.calls.log, keeps the licence limits it is given and the machines it is ordered
// to collect from, and answers GetNotification from these.
namespace CollectorHandlers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using CollectorProtocols;
    using landetro.NSM2012.Core;

    public class Recorder : IMessageHandler
    {
        private static readonly object _lock = new object();
        private LicenseInfo licenseInfo;
        private readonly List<string> machines = new List<string>();

        public object ProcessData(string name, object data)
        {
            lock (_lock)
            {
                string file = Path.Combine(Path.Combine(UpdaterLib.Configuration.HomeFolder, "Logs"), "handlers.calls.log");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllText(file, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", DateTime.Now, name, Describe(data), Environment.NewLine));

                if (data is LicenseInfo)
                    licenseInfo = (LicenseInfo)data;
                foreach (object order in (data as ArrayList) ?? new ArrayList { data })
                {
                    string machine = order is ScanOrder ? ((ScanOrder)order).MachineName : order is W3celffDP.W3celffScanStart ? ((W3celffDP.W3celffScanStart)order).ComputerName : null;
                    if (machine != null && !machines.Contains(machine))
                        machines.Add(machine);
                }
                if (name == "GetNotification")
                    return Notification();
                return null;
            }
        }

        /// <summary>
        /// The licence limits held, with the machines collected from beyond them
        /// </summary>
        private ArrayList Notification()
        {
            ArrayList answer = new ArrayList();
            if (licenseInfo != null)
            {
                int allowed = licenseInfo.serverNo + licenseInfo.workstationNo;
                LicenseInfo over = new LicenseInfo();
                over.licenseKey = licenseInfo.licenseKey;
                over.serverNo = licenseInfo.serverNo;
                over.workstationNo = licenseInfo.workstationNo;
                over.machineList = string.Join(", ", machines.GetRange(Math.Min(allowed, machines.Count), Math.Max(0, machines.Count - allowed)).ToArray());
                answer.Add(over);
            }
            return answer;
        }

        private static string Describe(object data)
        {
            if (data == null || data is string || data.GetType().IsPrimitive)
                return Convert.ToString(data);
            if (data is IEnumerable)
            {
                List<string> items = new List<string>();
                foreach (object item in (IEnumerable)data)
                    items.Add(Describe(item));
                return "[" + string.Join("; ", items.ToArray()) + "]";
            }
            StringBuilder text = new StringBuilder(data.GetType().Name + " {");
            foreach (FieldInfo field in data.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                text.AppendFormat(" {0}={1}", field.Name, Describe(field.GetValue(data)));
            return text.Append(" }").ToString();
        }
    }
}
