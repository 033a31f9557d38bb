namespace DbImportExport
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;
    using DLibConnector;
    using Logger;
    using selmcrmi.ImportExportSettings;

    /// <summary>
    /// Runs the data maintenance jobs through the data-maintenance tool, DLibM.exe of the home folder.
    /// </summary>
    public static class JobRunner
    {
        /// <summary>
        /// Runs one import or export job; each line the tool writes goes to progress. Waiting for it, jobDone
        /// gets the job's id when the tool ends well, and false comes back when it failed.
        /// </summary>
        public static bool RunImportExportJob(ImpExpJob job, bool showWindow, bool waitForExit, Action<Guid> jobDone, Action<string> progress)
        {
            string arguments = Arguments(job);
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(UpdaterLib.Configuration.HomeFolder, "DLibM.exe"), arguments);
            info.UseShellExecute = false;
            info.CreateNoWindow = !showWindow;
            info.RedirectStandardOutput = true;
            LANDETROLog.LogInfo("Running DLibM.exe {0}", arguments);
            using (Process tool = Process.Start(info))
            {
                tool.OutputDataReceived += (sender, e) => { if (!string.IsNullOrEmpty(e.Data)) progress(e.Data); };
                tool.BeginOutputReadLine();
                if (!waitForExit)
                    return true;
                tool.WaitForExit();
                LANDETROLog.LogInfo("DLibM.exe ended with {0}", tool.ExitCode);
                if (tool.ExitCode != 0)
                    return false;
            }
            jobDone(job.Id);
            return true;
        }

        /// <summary>
        /// Starts a new main database; the current one is kept under an archive name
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

        /// <summary>
        /// The tool's command line for the job: an export writes a new .dat file into its destination folder,
        /// an import reads the .dat files of its source folder; between the main database and another
        /// database (folder\name) the job is a merge
        /// </summary>
        private static string Arguments(ImpExpJob job)
        {
            DFileStorage main = DBaseConnections.MainFileStorage;
            List<string[]> args = new List<string[]>();
            if (job.JobType == JobType.Export && job.DestinationLocType == LocationType.Folder)
            {
                args.Add(new[] { "job", "export" });
                args.Add(new[] { "file", Path.Combine(job.DestinationLocation.LocationName, job.Name + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".dat") });
                args.Add(new[] { "destinationEncPass", job.Password });
            }
            else if (job.JobType == JobType.Import && job.SourceLocType == LocationType.Folder)
            {
                args.Add(new[] { "job", "import" });
                args.Add(new[] { "folder", job.SourceLocation.LocationName });
                args.Add(new[] { "password", job.Password });
            }
            else
            {
                bool import = job.JobType == JobType.Import;
                string other = import ? job.SourceLocation.LocationName : job.DestinationLocation.LocationName;
                args.Add(new[] { "job", "merge" });
                args.Add(new[] { "sourcePath", import ? Path.GetDirectoryName(other) : main.Path });
                args.Add(new[] { "sourceName", import ? Path.GetFileName(other) : main.DbName });
                args.Add(new[] { "destinationPath", import ? main.Path : Path.GetDirectoryName(other) });
                args.Add(new[] { "destinationName", import ? main.DbName : Path.GetFileName(other) });
                args.Add(new[] { import ? "sourceEncPass" : "destinationEncPass", job.Password });
            }
            if (job.DecryptAnonymizedData)
            {
                args.Add(new[] { "anonpass1", job.Password1 });
                args.Add(new[] { "anonpass2", job.Password2 });
            }
            // "-name=value", quoted; a parameter without a value is left out
            return string.Join(" ", args.Where(arg => !string.IsNullOrEmpty(arg[1])).Select(arg => "\"-" + arg[0] + "=" + arg[1] + "\"").ToArray());
        }
    }
}
