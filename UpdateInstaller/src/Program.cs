namespace UpdateInstaller
{
    using System;
	using System.IO;
    using System.Diagnostics;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Serialization;
    using UpdaterLib;
    using Logger;
	
    /// <summary>
    /// regular updater replacer
    /// 1. get the pid and name of the process to stop
    /// 2. move the update files into the home folder, backing up the replaced ones
    /// 
    /// expected parameters {pid of the process to stop} {name of the process to stop}
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            int pidToStop = -1;
            string processNameToStop = String.Empty;
            
            bool parseSucceeded = false;
            
            // Exactly two arguments are accepted: a numeric pid, then the process name. Any other
            // count, or a pid that does not parse, logs the arguments and exits without touching
            // the state file.
            if (args.Length == 2)
            {
                if (Int32.TryParse(args[0], out pidToStop))
                {                    
                    // Process.GetProcessesByName matches the name without path or ".exe", so the
                    // second argument has to be given in that form.
                    processNameToStop = args[1];
                    parseSucceeded = true;
                }
            }
            
            if (!parseSucceeded)
            {
                string concatParams = string.Empty;
                foreach (string param in args)
                    concatParams = concatParams + param + " ";

                LANDETROLog.LogError("Wrong parameter list --{0}-- Expected: program_to_stop_PID program_to_stop_NAME", concatParams);
                return;
            }


            //home folder
            string homeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            LANDETROLog.LogInfo("Home Folder: {0}", homeFolder);

            //load the updater state: has the last update been completed, how many retries are left
            string updaterStateFilePath = homeFolder + "\\Data\\AutoUpdate\\updaterState.xml";
            UpdaterState state = LoadUpdaterStateConfiguration(updaterStateFilePath);

            // If the state file is missing or unreadable, nothing is stopped or moved and no retry
            // is used.
            if (state == null)
            {
                LANDETROLog.LogInfo("Could not load updater state. Update installer routine bailing out.");                
                return;
            }
           

            //stop the executable : updater.exe
            int retriesToStopProcess = 60;

            Process applicationToStop;
            Process[] processes;
            
            do
            {
                applicationToStop = null;

                processes = Process.GetProcessesByName(processNameToStop);
                
                foreach (Process process in processes)
                {
                    // Matching both name and pid keeps an unrelated process that reused the pid,
                    // or another copy of the updater, from being stopped.
                    if (process.Id == pidToStop)
                    {
                        applicationToStop = process;
                        break;
                    }
                }


                // The target is gone, so leaving here keeps applicationToStop null and skips the
                // kill step.
                if (applicationToStop == null)
                    break;

                System.Threading.Thread.Sleep(1000);
            } while (--retriesToStopProcess > 0);
            


            // Non-null only when the last poll still found the process, meaning it outlived the
            // whole wait.
            if (applicationToStop != null)
            {
                if (!applicationToStop.HasExited)
                {
                    try
                    {
                        applicationToStop.Kill();
                        // The kill ends the process a moment later. Mono's WaitForExit does not wait for a
                        // process that it did not start, so the wait (10 s at most) polls it.
                        for (int wait = 0; wait < 100 && !applicationToStop.WaitForExit(100); wait++)
                            System.Threading.Thread.Sleep(100);
                    }
                    catch (Exception ex)
                    {
                        LANDETROLog.LogWarning("Could not kill process {0}. Exception: {1} {2}", applicationToStop.ProcessName, ex.ToString(), ex.StackTrace);
                    }
                }

                // Any failure to stop the process uses up one retry and saves UpdateInstalled as
                // false, so the files are never moved while it may still be running.
                if (!applicationToStop.HasExited)
                {
                    state.UpdateInstalled = false;
                    state.Retries--;

                    LANDETROLog.LogError("Could not stop {0}. Bailing out.", applicationToStop.ProcessName);
                    
                    SaveUpdaterStateConfiguration(updaterStateFilePath, state);
                    return;
                }
            }


            //replace the executable files with the data provide in the path
            //also save the junk files in a back-up folder - utilize the ID of this process
            string backupFolder = homeFolder + "\\Data\\AutoUpdate\\Backup";
            string batchFile = "UpdateInstaller.bat";
            string tempPath = state.UpdatePath;
            // Month and day are not zero-padded, so different days can give the same text: month 1
            // day 11 and month 11 day 1 both give "111". The dirname and this process id appended
            // below keep each run's backup folder separate.
            string backupDirFormat = "yyyyMd";
            
                
            try
            {
                // When the update folder is absent, nothing is moved, but the state is still saved
                // as installed.
                if (Directory.Exists(tempPath))
                {
                    string dirname = Path.GetFileNameWithoutExtension(tempPath);
                    System.DateTime currentDate = System.DateTime.Now;
                    // A fresh folder per run keeps the File.Move into the backup from failing on
                    // files left by an earlier backup.
                    string fullPathToBackUpFolder = backupFolder + "\\" + currentDate.ToString(backupDirFormat) + dirname + "_" +
                            Process.GetCurrentProcess().Id.ToString();
                    
                    //copy the files to home folder
                    CopyFiles(tempPath, homeFolder, fullPathToBackUpFolder);
                    
                    //execute the batch file if it exists
                    if (File.Exists(homeFolder + "\\" + batchFile))
                    {
                        LANDETROLog.LogInfo("Execute {0} for patch {1}", batchFile, tempPath);
                        ExecuteBat(homeFolder + "\\" + batchFile);
                        LANDETROLog.LogInfo("Delete {0} after execution from {1}", batchFile, homeFolder);
                        // Deleted after running so a later update does not run it again unless it
                        // ships a new one.
                        File.Delete(homeFolder + "\\" + batchFile);
                    }

                    //delete the temporary folder
                    LANDETROLog.LogInfo("Delete patch {0}", tempPath);
                    // Recursive delete is needed because CopyFiles moves the files but leaves the
                    // subfolders in place.
                    Directory.Delete(tempPath, true);
                }

                state.UpdateInstalled = true;
                LANDETROLog.LogInfo("Updater module successfully updated. Saving configuration.");
                SaveUpdaterStateConfiguration(updaterStateFilePath, state);
            }
            catch (Exception ex)
            {
                state.UpdateInstalled = false;
                // Any error in this block uses one retry and saves the state, and the updater is
                // not restarted.
                state.Retries--;

                LANDETROLog.LogError("Exception replacing updater: {0}", ex.Message);                
                SaveUpdaterStateConfiguration(updaterStateFilePath, state);
                return;
            }
            
            //start the updater with the /InstallNow parameter
            LANDETROLog.LogInfo("Restarting updater module.");
            StartUpdater(homeFolder);
        }

        #region internalmethods


        /// <summary>
        /// Moves every file from sourceFolder into destinationFolder, recursing into subfolders. An
        /// existing target file is first moved to the same relative path under backupFolder.
        /// Exceptions are logged here and rethrown, so the caller keeps the update folder and the
        /// state is not saved as installed; files moved before the error stay moved.
        /// </summary>
        static void CopyFiles(string sourceFolder, 
                              string destinationFolder,
                              string backupFolder
                              )
        {
            try
            {
                //check if folders exist
                if (!Directory.Exists(destinationFolder)) 
                {
                    LANDETROLog.LogInfo("Create directory {0}", destinationFolder);
                    Directory.CreateDirectory(destinationFolder);
                }

                if (!Directory.Exists(backupFolder)) 
                {
                    LANDETROLog.LogInfo("Create backup directory {0}", backupFolder);
                    Directory.CreateDirectory(backupFolder);
                }

                string[] files = Directory.GetFiles(sourceFolder);

                foreach (string s in files)
                {
                    string fileName = Path.GetFileName(s);
                    string backupFilePath = Path.Combine(backupFolder, fileName);
                    string destFile = Path.Combine(destinationFolder, fileName);

                    // File.Move throws if the target exists, so the old file has to be moved out
                    // first.
                    if (File.Exists(destFile))
                    {
                        //move the files to back it up
                        LANDETROLog.LogInfo("Backup files from {0} to {1}", destFile, backupFilePath);
                        File.Move(destFile, backupFilePath);
                    }

                    //move the new files
                    LANDETROLog.LogInfo("Move files from {0} to {1}", s, destFile);
                    File.Move(s, destFile);
                }

                
                //for subfolders, call the funciton again    
                string[] folders = Directory.GetDirectories(sourceFolder);

                foreach (string folder in folders)
                {
                    string folderName = Path.GetFileName(folder);
                    string folderTo = Path.Combine(destinationFolder, folderName);
                    string backupFolderTo = Path.Combine(backupFolder, folderName);

                    // Subfolders keep the same relative layout under both the destination and the
                    // backup.
                    CopyFiles(folder, folderTo, backupFolderTo);
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogError("Copy files operation from {0} to {1} with backup in {2} failed! {3}", sourceFolder, destinationFolder, backupFolder, e.Message);
                throw;
            }
        }


        //executes a bat file from a specified path
        static void ExecuteBat(string pathToBat)
        {
            try
            {
                LANDETROLog.LogInfo("File to execute: {0}", pathToBat);

                // UseShellExecute false is required to run cmd.exe directly. /c makes it exit when
                // the script ends, and the quotes keep a path with spaces as one argument.
                ProcessStartInfo procInfo = new ProcessStartInfo();
                procInfo.FileName = "cmd.exe";
                procInfo.UseShellExecute = false;
                procInfo.Arguments = "/c \"" + pathToBat + "\"";
                // The script runs with the home folder as its working directory, so relative paths
                // in it resolve there.
                procInfo.WorkingDirectory = Path.GetDirectoryName(pathToBat);

                LANDETROLog.LogInfo("Starting {0}", procInfo.FileName);
                // Blocks until the script finishes, so the update folder and the script are
                // deleted only after it ends.
                Process.Start(procInfo).WaitForExit();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Exception invoking {0}, {1}", ex.Message, ex.StackTrace);
            }
        }

        
        /// <summary>
        /// save the updater state configuration to a specified path
        /// </summary>
        /// <param name="updaterStateFilePath"></param>
        /// <param name="state"></param>
        static void SaveUpdaterStateConfiguration(string updaterStateFilePath, UpdaterState state)
        {
            try
            {
                // The file is overwritten with the whole serialized state.
                using (StreamWriter sw = new StreamWriter(updaterStateFilePath))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(UpdaterState));

                    ser.Serialize(sw, state);
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Exception when trying to save updater state configuration to path \"{0}\". Exception: {1}", updaterStateFilePath, ex.ToString());
            }
        }

        /// <summary>
        /// load the updater state configuration from a specified path
        /// </summary>
        /// <param name="updaterStateFilePath"></param>
        /// <returns></returns>
        static UpdaterState LoadUpdaterStateConfiguration(string updaterStateFilePath)
        {
            try
            {
                using (StreamReader sr = new StreamReader(updaterStateFilePath))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(UpdaterState));
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTDs are refused and no resolver is set, so the XML cannot pull in external
                    // entities or files.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    UpdaterState result = (UpdaterState)ser.Deserialize(XmlReader.Create(sr, settings));

                    sr.Close();
                    return result;
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Exception when trying to load updater state configuration from path \"{0}\". Exception: {1}", updaterStateFilePath, ex.ToString());
                // Any read or parse failure is reported as null. The caller treats that as a
                // reason to stop.
                return null;
            }
        }

        /// <summary>
        /// starts the updater.exe, to run instantly the checking
        /// </summary>
        static void StartUpdater(string homeFolder)
        {
            try
            {
                ProcessStartInfo procInfo = new ProcessStartInfo();
                procInfo.FileName = homeFolder + "\\updater.exe";
                if (File.Exists(procInfo.FileName) == true)
                {
                    LANDETROLog.LogInfo("Starting {0} ", procInfo.FileName);
                    // /InstallNow makes the restarted updater run its check right away.
                    procInfo.Arguments = "/InstallNow";
                    Process.Start(procInfo);
                }
                else
                {
                    LANDETROLog.LogInfo("Updater file not found !!");
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogInfo("Exception invoking updater.exe {0}, {1}", ex.Message, ex.StackTrace);
            }
        }

        static void StartUpdater()
        {
            try
            {
                ProcessStartInfo procInfo = new ProcessStartInfo();
                procInfo.FileName = Configuration.HomeFolder + "\\updater.exe";
                procInfo.CreateNoWindow = true;
                if (File.Exists(procInfo.FileName) == true)
                {
                    LANDETROLog.LogInfo("Starting {0} ", procInfo.FileName);
                    procInfo.Arguments = "/IgnoreRunningProcesses";
                    Process.Start(procInfo);
                }
                else
                {
                    LANDETROLog.LogInfo("Updater file not found !!");
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogInfo("Exception invoking updater.exe {0}, {1}", ex.Message, ex.StackTrace);
            }
        }
        #endregion
    }
}
