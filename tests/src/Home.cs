namespace Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// A copy of the built home folder in a temporary place, where a test runs the programs as users do.
    /// </summary>
    public sealed class Home : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "home_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The home folder that the build made (the tests are built into its tests\ folder)
        /// </summary>
        public static string Built
        {
            get { return Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\')); }
        }

        public Home()
        {
            Directory.CreateDirectory(Folder);
            foreach (string file in Directory.GetFiles(Built))
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
            CopyTree(Path.Combine(Built, "Data"), Path.Combine(Folder, "Data"));
        }

        public string this[string relative]
        {
            get { return Path.Combine(Folder, relative.Replace('\\', Path.DirectorySeparatorChar)); }
        }

        /// <summary>
        /// Runs a program of the home folder with mono, from the home folder; returns its exit code
        /// </summary>
        public int Run(string exe, string arguments, out string output)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + this[exe] + "\" " + arguments);
            info.WorkingDirectory = Folder;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(info))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Runs the steps on a T made in an application domain (named as the log file it writes) whose base
        /// folder is this copy, so that its home folder (UpdaterLib.Configuration.HomeFolder) is this copy, as
        /// for a program run here
        /// </summary>
        public void In<T>(string name, Action<T> steps) where T : MarshalByRefObject
        {
            AppDomain domain = AppDomain.CreateDomain(name, null, new AppDomainSetup { ApplicationBase = Folder });
            try
            {
                steps((T)domain.CreateInstanceFromAndUnwrap(typeof(T).Assembly.Location, typeof(T).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public static void CopyTree(string from, string to)
        {
            Directory.CreateDirectory(to);
            if (!Directory.Exists(from))
                return;
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(from))
                CopyTree(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
