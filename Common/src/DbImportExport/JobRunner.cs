namespace DbImportExport
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using DLibConnector;
    using Logger;
    using selmcrmi.ImportExportSettings;

    /// <summary>
    /// Runs the data maintenance jobs through the data-maintenance tool, DLibM.exe of the home folder.
    /// </summary>
    public static class JobRunner
    {
        /// <summary>
        /// runs one import or export job and waits for it; each line the tool writes goes to progress,
        /// and jobDone gets the job's id when the tool ends well. Returns false when the job failed.
        /// </summary>
        public static bool RunImportExportJob(ImpExpJob job, bool showWindow, bool wait, Action<Guid> jobDone, Action<string> progress)
        {
            return RunTool(Arguments(job), showWindow, wait, progress) && Done(job, jobDone);
        }

        /// <summary>
        /// starts a new main database; the current one is kept under an archive name
        /// </summary>
        public static void RotateMainDatabase()
        {
            DFileStorage main = DBaseConnections.MainFileStorage;
            string current = Path.Combine(main.Path, main.DbName);
            string archive = current + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            Directory.Move(current, archive);
            DLibAPI.GetMainDBase();
            LANDETROLog.LogInfo("Main database rotated, the previous one is kept in {0}", archive);
        }

        private static bool Done(ImpExpJob job, Action<Guid> jobDone)
        {
            jobDone(job.Id);
            return true;
        }

        private static string Arguments(ImpExpJob job)
        {
            throw new NotImplementedException("TODO after issue9");
        }

        private static bool RunTool(string arguments, bool showWindow, bool wait, Action<string> progress)
        {
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(UpdaterLib.Configuration.HomeFolder, "DLibM.exe"), arguments);
            info.UseShellExecute = false;
            info.CreateNoWindow = !showWindow;
            info.RedirectStandardOutput = true;
            LANDETROLog.LogInfo("Running DLibM.exe {0}", arguments);
            using (Process tool = Process.Start(info))
            {
                tool.OutputDataReceived += (sender, e) => { if (!string.IsNullOrEmpty(e.Data)) progress(e.Data); };
                tool.BeginOutputReadLine();
                if (!wait)
                    return true;
                tool.WaitForExit();
                LANDETROLog.LogInfo("DLibM.exe ended with {0}", tool.ExitCode);
                return tool.ExitCode == 0;
            }
        }
    }
}
