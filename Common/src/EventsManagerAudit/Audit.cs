namespace EventsManagerAudit
{
    using System;
    using System.IO;

    /// <summary>
    /// Groups of the audited configuration changes (the codes that the pages pass as numbers: 3 create, 4 delete, 5 change)
    /// </summary>
    public enum DB_LogOpGroup
    {
        Configuration = 5
    }

    /// <summary>
    /// Audited actions named by their kind
    /// </summary>
    public enum AuditType
    {
        atAddCustomLog = 3
    }

    /// <summary>
    /// The audit trail of the console: who changed what, one line each in &lt;home&gt;\Logs\audit.log
    /// </summary>
    public static class Audit
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// Full path of the audit log
        /// </summary>
        public static string LogFile
        {
            get { return Path.Combine(Path.Combine(UpdaterLib.Configuration.HomeFolder, "Logs"), "audit.log"); }
        }

        /// <summary>
        /// Records a change of the configuration under its group code
        /// </summary>
        public static void LogInfoDB(int group, string text)
        {
            Write(group.ToString(), text);
        }

        public static void LogInfoDB(DB_LogOpGroup group, string text)
        {
            LogInfoDB((int)group, text);
        }

        public static void LogInfoDB(AuditType type, string text)
        {
            LogInfoDB((int)type, text);
        }

        /// <summary>
        /// Records an information line
        /// </summary>
        public static void LogInfo(string format, params object[] args)
        {
            Write("INFO", (args == null || args.Length == 0) ? format : string.Format(format, args));
        }

        internal static void Write(string kind, string text)
        {
            try
            {
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} [{2}] {3}", DateTime.Now, Environment.UserName, kind, text);
                lock (_lock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    File.AppendAllText(LogFile, line + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                Logger.LANDETROLog.LogExceptionAsWarning(ex);
            }
        }
    }

    /// <summary>
    /// The operations the user runs in the console (pages opened, commands run), in the audit log
    /// </summary>
    public static class AuditOperation
    {
        public static void LogInfo(string operation, string details)
        {
            Audit.Write("OPERATION", string.IsNullOrEmpty(details) ? operation : operation + " " + details);
        }
    }
}
