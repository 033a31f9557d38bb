namespace Logger
{
    using System;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// The product's one logger: timestamped lines in &lt;home&gt;\Logs\&lt;process name&gt;.log
    /// </summary>
    public static class LANDETROLog
    {
        private static readonly object _lock = new object();
        private static string _logFile;

        /// <summary>
        /// Full path of this process' log file
        /// </summary>
        public static string LogFile
        {
            get
            {
                if (_logFile == null)
                {
                    string name = Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.ModuleName);
                    if (name == "mono" || name.StartsWith("mono-"))
                        name = AppDomain.CurrentDomain.FriendlyName;
                    _logFile = Path.Combine(Path.Combine(UpdaterLib.Configuration.HomeFolder, "Logs"), Path.GetFileNameWithoutExtension(name) + ".log");
                }
                return _logFile;
            }
        }

        public static void LogInfo(string format, params object[] args)
        {
            Write("INFO", format, args);
        }

        public static void LogWarning(string format, params object[] args)
        {
            Write("WARNING", format, args);
        }

        public static void LogError(string format, params object[] args)
        {
            Write("ERROR", format, args);
        }

        public static void LogException(Exception ex)
        {
            Write("ERROR", "{0}", new object[] { ex });
        }

        public static void LogExceptionEx(string message, Exception ex)
        {
            Write("ERROR", "{0}: {1}", new object[] { message, ex });
        }

        public static void LogExceptionAsWarning(Exception ex)
        {
            Write("WARNING", "{0}", new object[] { ex });
        }

        private static void Write(string level, string format, object[] args)
        {
            try
            {
                string text = (args == null || args.Length == 0) ? format : string.Format(format, args);
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}", DateTime.Now, Process.GetCurrentProcess().Id, level, text);
                lock (_lock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    File.AppendAllText(LogFile, line + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // logging never stops the caller
            }
        }
    }
}
