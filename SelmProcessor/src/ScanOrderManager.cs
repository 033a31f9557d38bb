/*
 * Schedules event-log collection and database maintenance for the service that owns it. The
 * constructor starts a file watcher on the licensing file, a 30-second maintenance timer and a
 * worker thread that runs TimerElapsed. On that thread, a pass runs about every 5 seconds under
 * the syncLock writer lock. At most every 15 seconds, CheckCRMIValues rebuilds orderSchedule from
 * the enabled computer groups when the configuration's activity stamp changed or scan-now requests
 * are pending. Each pass then sends scan orders through ServiceProvider.ProcessData for every
 * group whose nextScan has passed. Separately, MaintenanceTimerElapsed sends a daily licensing
 * digest and runs import/export jobs inside the configured schedule, persisting the ids of
 * unfinished jobs so a later tick resumes them. A rejected license or an exceeded computer count
 * sets serviceClosing, which ends the loop and stops the service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Sp;
using selmcrmi;
using Logger;
using ComputersSettings = selmcrmi.ComputersSettings;
using LicenseValidator = selmcrmi.LicenseValidator;
using UsersSettings = selmcrmi.UsersSettings;
using DbStructure = selmcrmi.DbStructure;
using ProfilesSettings = selmcrmi.ProfilesSettings;
using ImportExportSettings = selmcrmi.ImportExportSettings;
using Synchronizer;
using SelmInterface;
using W3celffDP;
using CollectorProtocols;
using CfgConnector;
using CfgLib;
using landetro.NSM2012.Core;
using GD.LicensingProtocol;
using System.ServiceProcess;
using Monitorop;
using MiscUtils.Object;
using NSESMSettings;
using NSAdvancedSettings = NSESMSettings.NSAdvancedSettings;
using System.Security.Principal;
using System.Security.AccessControl;
using NsmException;

namespace SelmProcessor
{
    public class ScanOrderManager
    {
        /// <summary>
        /// Seconds between configuration checks, compared in TimerElapsed against
        /// TimeSpan.TotalSeconds measured from lastCRMICheck.
        /// </summary>
        private const int INTERVAL_OF_CRMI_CHECK = 15;
        /// <summary>
        /// Seconds between maintenance timer ticks; the constructor multiplies it by 1000, giving a
        /// 30000 ms timer interval. RunMaintenaceJobs also reuses the same value as the tracer
        /// progress figure 30.
        /// </summary>
        private const int INTERVAL_OF_MAINTENANCE_CHECK = 30;

        private const string UI_MODULE_NAME = "esmui.exe";

        /// <summary>
        /// Filled from the syslog UDP port setting when CheckCRMIValues starts the listener, and
        /// written to the log together with syslogTCPPort.
        /// </summary>
        private string syslogPort = "0";
        private string snmplogPort = "0";

        #region fields
        /// <summary>
        /// Dispatch point for every order, alert and settings request this class sends, always
        /// through ProcessData with a message name and a task name. TimerElapsed treats a null
        /// value as fatal and closes the service.
        /// </summary>
        public ServiceProvider serviceProvider;
        /// <summary>
        /// Owning service: it receives license alerts through AlertOnLicense, holds currentLicense,
        /// and is stopped through Stop when the TimerElapsed loop ends.
        /// </summary>
        public SelmProc service;
        public System.Timers.Timer timer;
        /// <summary>
        /// AutoReset timer whose Elapsed handler disables it first and enables it again in its
        /// finally block, so a long maintenance run does not get further ticks stacked on top of
        /// it.
        /// </summary>
        public System.Timers.Timer maintenenceTimer;
        /// <summary>
        /// List of ScheduleGroup objects. CheckCRMIValues clears and refills it, and the order loop
        /// in TimerElapsed reads it; both run on the worker thread inside the syncLock writer lock.
        /// </summary>
        private ArrayList orderSchedule;
        /// <summary>
        /// Time of the last configuration check. Starting at year 1 makes the first 15-second
        /// comparison pass at once.
        /// </summary>
        DateTime lastCRMICheck;
        /// <summary>
        /// Last seen ConfigMgr.LastUIActivity. CheckCRMIValues compares the stamp against this
        /// value to decide whether settings changed since the previous rebuild.
        /// </summary>
        DateTime lastCRMIModification;
        /// <summary>
        /// Time the licensing digest was last sent. Only its Date is compared, which limits the
        /// digest to one per calendar day.
        /// </summary>
        DateTime lastNotification;
        /// <summary>
        /// Static, so it is shared by every instance. It limits suspect-key alerts raised in
        /// expiry-check mode to one per 24 hours; MinValue lets the first such check alert.
        /// </summary>
        private static DateTime m_lastInvalidMailSent = DateTime.MinValue;

        TimeSpan timeInterval;
        /// <summary>
        /// The Global\ prefix places the named event in the machine-wide kernel namespace, so
        /// processes in other sessions can open the same event.
        /// </summary>
        private const string ewMonEvtName = @"Global\ESMMonEvent";
        /// <summary>
        /// Named event obtained by InitEvent and reset in the constructor. It stays null when
        /// InitEvent could neither open nor create it.
        /// </summary>
        public EventWaitHandle monitorEvent = null;
        
        /// <summary>
        /// Taken with a 1-second timeout at the start of every TimerElapsed pass and released in
        /// that pass's finally block.
        /// </summary>
        private ReaderWriterLock syncLock = new ReaderWriterLock();
        private ReaderWriterLock syncLockMaintenance = new ReaderWriterLock();
        private ComputersSettings.ComputersManager compManager = null;
        /// <summary>
        /// Scan-now requests keyed by the computer id as text, with 'r' or 's' as the value.
        /// FillComputersToScanNow fills it, CheckCRMIValues reads it, and TimerElapsed clears it on
        /// every pass.
        /// </summary>
        System.Collections.Hashtable lstComputerIDsToScanNow;
        System.Collections.Hashtable logCorrespondenceTable;
        System.Collections.Hashtable lstMaintenanceHours = null;

        /// <summary>
        /// True once a syslog start request has been sent. It lets CheckCRMIValues send a stop
        /// request when both UDP and TCP syslog are later turned off.
        /// </summary>
        public bool syslogServerStarted = false;
        /// <summary>
        /// Set when the SNMP listen request is sent. After that, CheckCRMIValues no longer reads
        /// the SNMP settings.
        /// </summary>
        public bool snmpServerStarted = false;
        int syslogTCPPort = 0;
        int snmplogTCPPort = 0;

        /// <summary>
        /// Validator for the current key. Its IsUnlimited and ComputersAllowed values cap how many
        /// enabled computers CheckCRMIValues will schedule.
        /// </summary>
        private LicenseValidator.LicenseValidator licenseValidator = null;
        /// <summary>
        /// Key that last passed every validity test. It lets CheckLicense(false) return early when
        /// a file change left the key unchanged, and it stays null until the first full check
        /// succeeds.
        /// </summary>
        public string currentLicKey = null;
        /// <summary>
        /// Ends the TimerElapsed loop at its next while test, after which the service shows
        /// licenseMessage (if set) and stops.
        /// </summary>
        private bool serviceClosing = false;
        /// <summary>
        /// Public stop switch. TimerElapsed returns as soon as it sees it, both between passes and
        /// between orders, and does not stop the service itself.
        /// </summary>
        public bool stopProcessingOrders = false;
        /// <summary>
        /// Text of the license or computer-limit problem. A non-empty value makes the closing path
        /// show a service notification box before stopping.
        /// </summary>
        private string licenseMessage = "";

        /// <summary>
        /// Ids of maintenance jobs still to run. The list is written to the pending-jobs file
        /// whenever it changes, so a later tick can resume the jobs that are left.
        /// </summary>
        private List<Guid> maintenanceJobsToRunById = null;
        /// <summary>
        /// Set by RunMaintenaceJobs when the main database already holds a "maintenance" lock.
        /// MaintenanceTimerElapsed then returns early, keeping the pending ids for a later tick.
        /// </summary>
        private bool PostponeMaintenance = false;
        /// <summary>
        /// Set after logging a disabled, not-yet-started or interval-not-elapsed skip, so repeats
        /// are not logged. The branch after the Import-Export check clears it on any tick where
        /// Import-Export is enabled and the flag is set.
        /// </summary>
        private bool errorAlreadyLogged = false;


        /// <summary>
        /// Chooses the protocol name for Windows scan orders in ProcessData: VistaProtocols when
        /// true, ScanOrder when false.
        /// </summary>
        private bool currentMachineIsVista = false;

        /// <summary>
        /// Watches the data folder for writes to the licensing file and calls OnLicenseFileChanged
        /// on a thread-pool thread for each Changed event.
        /// </summary>
        private FileSystemWatcher licenseWatcher;
        #endregion

        /// <summary>
        /// Returns the live list rather than a copy; SavePendingMaintenanceJobs serializes it
        /// through this property.
        /// </summary>
        public List<Guid> PendingJobs
        {
            get { return maintenanceJobsToRunById; }
        }

        #region service functions
        /// <summary>
        /// Setup runs in this order: license watcher, maintenance timer (its first tick comes 30 s
        /// later), license validator, pending scan-now items, named event, and last the worker
        /// thread. The thread is started with a null argument, which makes TimerElapsed loop until
        /// the service closes.
        /// </summary>
        public ScanOrderManager(SelmProc srv, ServiceProvider sp)
        {
            orderSchedule = new ArrayList();
            service = srv;

            logCorrespondenceTable = new Hashtable();
            lstMaintenanceHours = new Hashtable();

            licenseWatcher = new FileSystemWatcher();
            licenseWatcher.Path = sp.ConfigurationObject.GlobalConfig.DataFolder;
            licenseWatcher.Filter = "toolcfg_licensing.xml";
            licenseWatcher.Changed += new FileSystemEventHandler(OnLicenseFileChanged);
            licenseWatcher.EnableRaisingEvents = true;

            licenseMessage = "";

            maintenanceJobsToRunById = new List<Guid>();

            LANDETROLog.LogInfo("-> last maintenance time: " + ServiceState.DbOpsStateVars.LastRun.ToLongDateString());
            // 30 × 1000 = 30000 ms between maintenance ticks.
            maintenenceTimer = new System.Timers.Timer(INTERVAL_OF_MAINTENANCE_CHECK * 1000);
            maintenenceTimer.Elapsed += new System.Timers.ElapsedEventHandler(MaintenanceTimerElapsed);
            maintenenceTimer.AutoReset = true;
            maintenenceTimer.Enabled = true;

            // Year 1 means that any LastUIActivity value other than year 1 counts as a change, so
            // the first CheckCRMIValues call builds the whole schedule.
            lastCRMICheck = new DateTime(1, 1, 1);
            lastCRMIModification = new DateTime(1, 1, 1);
            serviceProvider = sp;
            lstComputerIDsToScanNow = new Hashtable();
            compManager = new ComputersSettings.ComputersManager();
            // A fresh Licensing object is read here and published as the service's current
            // license.
            Licensing licensing = new Licensing();
            if (licensing == null)
            {
                LANDETROLog.LogWarning("License key cannot be refreshed");
                licensing = srv.currentLicense;
            }
            else
                srv.currentLicense = licensing;

            // The validator is built without running the validity tests. currentLicKey stays null,
            // so the first licensing file change runs the full CheckLicense path.
            licenseValidator = new LicenseValidator.LicenseValidator(licensing.LicenseKey);

            GlobalConfig gc = new GlobalConfig();
            
            if (serviceProvider == null)
                LANDETROLog.LogInfo("null sp", new object[] { serviceProvider });

            #region check if current machine is vista
            // This flag is always true, so the dispatches in TimerElapsed and CheckCRMIValues
            // always use the VistaProtocols name.
            currentMachineIsVista = true;
            #endregion

            // Picks up scan-now items queued before the service started, so the first rebuild can
            // dispatch them.
            FillComputersToScanNow();

            // Reset leaves the auto-reset event non-signaled, so a waiter only wakes after a later
            // Set.
            monitorEvent = InitEvent(ewMonEvtName);
            if (monitorEvent != null)
                monitorEvent.Reset();

            // A non-null argument to TimerElapsed means a single scan-now pass; null makes it
            // loop. IsBackground is not set, so this is a foreground thread.
            Thread thTimer = new System.Threading.Thread(TimerElapsed);
            thTimer.Start(null);            
        }

        #region Licensing
        /// <summary>
        /// Runs on the watcher's thread. lock(this) takes the same monitor that TimerElapsed holds
        /// around CheckCRMIValues, so a license refresh and a schedule rebuild never run at the
        /// same time. Editors often raise several Changed events for one save; after the first
        /// success, the currentLicKey comparison in CheckLicense absorbs the repeats.
        /// </summary>
        private void OnLicenseFileChanged(object source, FileSystemEventArgs e)
        {
            LANDETROLog.LogInfo("License key has changed");
            lock (this)
            {
                try
                {
                    CheckLicense(false);
                }
                catch (Exception ex)
                {
                    // Exceptions are only logged, so a failed check leaves the previous validator
                    // and key in place.
                    LANDETROLog.LogError("Exception in fchanged {0}, {1}", ex.Message, ex.StackTrace != null ? ex.StackTrace : "");
                }
            }
        }

        /// <summary>
        /// Keeps only the last four characters for logs. For example, a key ending "WXYZ" logs as
        /// "****WXYZ", and a null, empty or four-character key logs as "****", so short keys never
        /// appear whole.
        /// </summary>
        private static string MaskLicenseKey(string key)
        {
            if (string.IsNullOrEmpty(key) || key.Length <= 4)
                return "****";
            return "****" + key.Substring(key.Length - 4);
        }

        /// <summary>
        /// Two modes. With false (file change), it returns true early if the key equals
        /// currentLicKey, raises the suspect-key alert on every call, and publishes LicenseInfo to
        /// the main task after the key passes. With true (expiry check), it skips the early return
        /// and the publish, and limits suspect-key alerts to one per day. In both modes an invalid
        /// or expired key raises an alert, sets licenseMessage, waits 2 seconds, sets
        /// serviceClosing and returns false.
        /// </summary>
        public bool CheckLicense(bool _justCheckIfExpired)
        {
            Licensing licensing = new Licensing();
            if (licensing == null)
            {
                LANDETROLog.LogWarning("Cannot refresh license key");
                licensing = service.currentLicense;
            }
            else
                service.currentLicense = licensing;
            // The early return applies only to file-change calls; an expiry check always
            // re-validates, even for an unchanged key.
            if ((!_justCheckIfExpired) && (currentLicKey == licensing.LicenseKey))
            {
                LANDETROLog.LogInfo("No license key value change");
                return true;
            }

            if (!_justCheckIfExpired)
            {
                // The code 6 alert is sent when the key is flagged suspect but not hacked; a
                // hacked key gets no alert here and is left to the validity tests below.
                if (licensing.SuspectKey && !licensing.HackedKey)
                {
                    LicenseValidator.LicenseValidator lv = new LicenseValidator.LicenseValidator(licensing.LicenseKey);
                    service.AlertOnLicense(6, lv);
                }
            }
            else if ((DateTime.Now - m_lastInvalidMailSent).Days > 0)
            {
                // The timestamp is updated before the suspect test, so the 24-hour window restarts
                // even when no alert is sent.
                m_lastInvalidMailSent = DateTime.Now;
                if (licensing.SuspectKey && !licensing.HackedKey)
                {
                    LicenseValidator.LicenseValidator lv = new LicenseValidator.LicenseValidator(licensing.LicenseKey);
                    service.AlertOnLicense(6, lv);
                }                
            }
            LANDETROLog.LogInfo("License key is {0}", MaskLicenseKey(licensing.LicenseKey));
            // The field is replaced before the tests, so it holds the newest key's validator even
            // when that key is then rejected.
            licenseValidator = new LicenseValidator.LicenseValidator(licensing.LicenseKey);
            if (!licenseValidator.IsValid)
            {
                LANDETROLog.LogError("License key {0} is invalid. Service will stop", MaskLicenseKey(licensing.LicenseKey));
                licenseMessage = "License key is invalid.";
                service.AlertOnLicense(5, licenseValidator);
                // After this pause, serviceClosing is set and the TimerElapsed loop sees it at its
                // next while test; the service is stopped from that thread, not from here.
                System.Threading.Thread.Sleep(2000);
                serviceClosing = true;
                return false;
            }
            if (licenseValidator.IsExpired)
            {
                LANDETROLog.LogError("License key {0} is expired. Service will stop", MaskLicenseKey(licensing.LicenseKey));
                licenseMessage = "License key is expired.";
                service.AlertOnLicense(1, licenseValidator);
                System.Threading.Thread.Sleep(2000);
                serviceClosing = true;
                return false;
            }
            // An evaluation key still passes; it only adds a code 3 alert on each check.
            if (licenseValidator.IsEvaluation)
                service.AlertOnLicense(3, licenseValidator);
            // Updated only after the key passes, so a rejected key is re-checked in full on the
            // next file change.
            currentLicKey = licensing.LicenseKey;
            if (!_justCheckIfExpired)
            {
                // Server and workstation allowances go to the default main task under
                // "SetLicensingInfo", but only in file-change mode.
                LicenseInfo li = new LicenseInfo();
                li.licenseKey = licensing.LicenseKey;
                li.serverNo = licenseValidator.ServersAllowed;
                li.workstationNo = licenseValidator.WorkstationsAllowed;
                serviceProvider.ProcessData("SetLicensingInfo", li, false, global::CollectorProtocols.MainTask.Default.Name, false);
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Wraps the text in a monitor Message tagged with the tracer's job id and target computer,
        /// a SELMPROCESSOR source, the current time and the given type.
        /// </summary>
        private static void SendInfoMessage(Monitorop.MonitorData.JobInfo tracerJobInfo, string messageText, Monitorop.MonitorData.MessageType msgType = Monitorop.MonitorData.MessageType.INFO, bool addNotificationTracer = true)
        {
            Monitorop.MonitorDataManager.AddNotificationObject(new Monitorop.MonitorData.Message()
            {
                JobId = tracerJobInfo.JobId,
                LogName = "N/A",
                MessageText = messageText,
                Machine = tracerJobInfo.TargetComputer,
                Source = Monitorop.MonitorData.MessageSource.SELMPROCESSOR,
                TimeStamp = DateTime.Now,
                Type = msgType
            });
        }

        /// <summary>
        /// The gates run in this order: digest, Import-Export enabled, resume of pending jobs,
        /// start date, weekly time frame, schedule-date reset, interval, full run, optional
        /// rotation. Every early return still passes through the finally block, which reports the
        /// tracer at 100, re-enables the timer and releases the maintenance lock.
        /// </summary>
        public void MaintenanceTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            LANDETROLog.LogInfo("Maintenance called");

            lock (this)
            {
                maintenenceTimer.Enabled = false;
            }


            Monitorop.MonitorData.JobInfo tracerJobInfo = new Monitorop.MonitorData.JobInfo();
            
            try
            {
                // Waits up to 1 second for the writer lock; on a timeout, ReaderWriterLock throws,
                // and the catch below reports the exception.
                syncLockMaintenance.AcquireWriterLock(1000);

                // start new work queue
                tracerJobInfo.JobId = Guid.NewGuid().ToString().GetHashCode().ToString("X");
                tracerJobInfo.Started = true;
                tracerJobInfo.StartTime = DateTime.Now;
                // The tracer job is reported under this fixed name instead of a real computer.
                tracerJobInfo.TargetComputer = "*MTE-SelmProc";
                tracerJobInfo.Progress = 0;

                if (maintenanceJobsToRunById == null)
                    maintenanceJobsToRunById = new List<Guid>();


                LANDETROLog.LogInfo("TTSD {0}", selmcrmi.GlobalConfig.TimeToSendDigests.TimeOfDay.ToString());
                // The digest is due when none was sent today, the hour equals the configured hour
                // and the minute has reached the configured minute. For example, with 08:20
                // configured, the first tick between 08:20 and 08:59 sends it. lastNotification
                // changes only when a non-empty machine list is sent, so an empty list is fetched
                // again on every tick in that hour.
                if ((lastNotification.Date != DateTime.Now.Date) && (DateTime.Now.Hour == selmcrmi.GlobalConfig.TimeToSendDigests.Hour) && (DateTime.Now.Minute >= selmcrmi.GlobalConfig.TimeToSendDigests.Minute))
                {
                    // Items of any other type in the returned list are ignored; only LicenseInfo
                    // entries with a non-empty machineList add to the body.
                    ArrayList ar = (ArrayList)serviceProvider.ProcessData("GetNotification", null, true, "Main", true);
                    string msg = "", sub = "";
                    ResStrings rs = new ResStrings();
                    rs.SetModule("alerter");
                    sub = rs.GetString("IDS_LICENSING_LIMIT_SUBJECT");
                    try
                    {
                        for (int i = 0; i < ar.Count; i++)
                        {
                            if ((ar[i] != null) && (ar[i].GetType() == typeof(LicenseInfo)))
                            {
                                LicenseInfo li = (LicenseInfo)ar[i];
                                if ((li.machineList != null) && (li.machineList.Length > 0))
                                {
                                    // Joins the lists with ", ". For example, "PC1" then "PC2"
                                    // gives "PC1, PC2".
                                    msg += ((msg.Length > 0) ? ", " : "") + li.machineList;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LANDETROLog.LogError("Exception getting machine notifications {0}, {1}", ex.Message, ex.StackTrace);
                    }

                    LANDETROLog.LogInfo("TTSD machine list {0}", msg);
                    if (msg.Length > 0)
                    {
                        // The comma test picks the single-machine or multi-machine template, so a
                        // single machineList that already contains a comma uses the plural
                        // wording.
                        if (msg.IndexOf(',') < 0)
                            msg = String.Format(rs.GetString("IDS_LICENSING_LIMIT_1MACHINE_BODY"), msg);
                        else
                            msg = String.Format(rs.GetString("IDS_LICENSING_LIMIT_XMACHINES_BODY"), msg);
                        // The email alert goes to the EventsManagerAdministrator user's id, with
                        // no groups, and carries the subject and body in CDATA as plain text.
                        StringBuilder xml = new StringBuilder();
                        xml.Append("<alert type=\"email\">\n");
                        UsersSettings.UsersManager users = new UsersSettings.UsersManager();
                        UsersSettings.User esmUser = users.GetUserByName(NSAdvancedSettings.NSUsersAndGroups.O_UsersAndGroups.EventsManagerAdministrator);
                        xml.Append("<users>" + esmUser.Id.ToString() + "</users>\n");
                        xml.Append("<groups></groups>\n");
                        xml.Append("<message_subject><![CDATA[" + sub + "]]></message_subject>\n");
                        xml.Append("<body><![CDATA[" + msg + "]]></body>\n");
                        xml.Append("<send_html_email>false</send_html_email>\n");
                        xml.Append("</alert>");
                        if (xml.Length > 0)
                        {
                            serviceProvider.ProcessData("TextSendAlert", xml.ToString(), false, "Main", false);
                            lastNotification = DateTime.Now;
                        }
                    }
                }

                string logMsg = string.Empty;

                // Settings are reloaded on each tick, so changes made in the UI apply to the next
                // check.
                ImportExportSettings.ImpExpSettingsMgr.ReloadData();
                tracerJobInfo.Progress = 10;

                if (!ImportExportSettings.ImpExpSettingsMgr.ImportExportEnabled)
                {
                    if(!errorAlreadyLogged)
                    {
                        LANDETROLog.LogInfo("Import-Export disabled");
                        errorAlreadyLogged = true;
                    }

                    // The monitor gets this message on every disabled tick, while the log line is
                    // written only once per run of disabled ticks.
                    SendInfoMessage(tracerJobInfo, "Import-Export disabled. Process exit.", Monitorop.MonitorData.MessageType.INFO, true);
                    return;
                }
                else if (errorAlreadyLogged)
                {
                    LANDETROLog.LogInfo("ImportExport enabled");
                    errorAlreadyLogged = false;
                }
                

                // check unfinished maintenance jobs
                if (File.Exists(Config.DataFolder_OperationalDbMaintenance_PendingJobsFile))
                {
                    // Pending ids are read back as an XML list of Guids. This resume runs before
                    // the start-date, time-frame and interval checks, so unfinished jobs continue
                    // on the next tick even outside the allowed window.
                    maintenanceJobsToRunById = ObjectUtils.ObjectFromXMLStr<List<Guid>>(File.ReadAllText(Config.DataFolder_OperationalDbMaintenance_PendingJobsFile));

                    if (maintenanceJobsToRunById != null && maintenanceJobsToRunById.Count > 0)
                    {
                        // resume unfinished jobs
                        RunMaintenaceJobs(tracerJobInfo, false);

                        // If another maintenance is running, the tick ends here and the pending
                        // list stays as it is for a later tick.
                        if (PostponeMaintenance)
                            return;
                    }
                }

                ImportExportSettings.Schedule schedule = ImportExportSettings.ImpExpSettingsMgr.Schedule;

                if (schedule.StartDate > DateTime.Now)
                {
                    logMsg = string.Format("> Start date not reached yet {0}", schedule.StartDate);
                    if(!errorAlreadyLogged)
                    {
                        LANDETROLog.LogInfo(logMsg);
                        errorAlreadyLogged = true;
                    }
                    return;
                }

                // The encoder is indexed by day and hour with Monday as 0. DayOfWeek counts from
                // Sunday = 0, so Monday gives (1 + 6) % 7 = 0 and Sunday gives (0 + 6) % 7 = 6.
                NormalOpTimeEncoder availToRunOp = new NormalOpTimeEncoder(schedule.TimeFrame);
                if (!availToRunOp[((int)DateTime.Now.DayOfWeek + 6) % 7, DateTime.Now.Hour])
                {
                    logMsg = string.Format("Data maintenance not allowed now {0}", DateTime.Now.ToString());
                    LANDETROLog.LogInfo(logMsg);
                    return;
                }

                // A new schedule start date resets LastRun to MinValue, so the interval check
                // below passes at once and the new schedule runs on its first allowed tick.
                if (schedule.StartDate != ServiceState.DbOpsStateVars.UsedScheduleDate)
                {
                    ServiceState.DbOpsStateVars.LastRun = DateTime.MinValue;
                    LANDETROLog.LogInfo("Start dates reset");
                }

                DateTime tlastRun = ServiceState.DbOpsStateVars.LastRun;
                logMsg = string.Format("Current start date {0}, interval {1}, last run {2} ", schedule.StartDate.ToString(), schedule.Interval, tlastRun);
                LANDETROLog.LogInfo(logMsg);

                // Interval is in hours. For example, LastRun at 02:00 with an interval of 24 makes
                // the next run due at 02:00 the following day.
                TimeSpan TimeSpanInterval = new TimeSpan(schedule.Interval, 0, 0);
                DateTime expectedDateOfRun = tlastRun + TimeSpanInterval;

                if (expectedDateOfRun > DateTime.Now)
                {
                    logMsg = string.Format("> Interval not elapsed yet: {0}", expectedDateOfRun);
                    if(!errorAlreadyLogged)
                    {
                        LANDETROLog.LogInfo(logMsg);
                        errorAlreadyLogged = true;
                    }
                    return;
                }

                LANDETROLog.LogInfo("Starting data maintenance...");
                // LastRun and the schedule date are stored before the jobs run, so the next
                // interval is measured from the start of this run.
                ServiceState.DbOpsStateVars.LastRun = DateTime.Now;
                ServiceState.DbOpsStateVars.UsedScheduleDate = schedule.StartDate;

                // true rebuilds the pending list from every configured job before running them.
                RunMaintenaceJobs(tracerJobInfo, true);

                if (PostponeMaintenance)
                    return;

                LANDETROLog.LogInfo("Data maintenance ended");

                string strr = string.Format("Rotation enabled: {0}", Nvps.Database.RotationEnabled.ToString());
                LANDETROLog.LogInfo(strr);
                strr = string.Format("Rotate after maintenance: {0}", Nvps.Database.RotateAfterMaintenance.ToString());
                LANDETROLog.LogInfo(strr);

                // Rotation runs only when both database flags are set; otherwise the tracer stays
                // at its earlier progress until the finally block reports 100.
                if (Nvps.Database.RotationEnabled && Nvps.Database.RotateAfterMaintenance)
                {
                    logMsg = "Start rotation";
                    LANDETROLog.LogInfo(logMsg);

                    // The tracer job is registered with the monitor before the rotation messages
                    // that refer to its id.
                    Monitorop.MonitorDataManager.AddNotificationObject(tracerJobInfo);
                    SendInfoMessage(tracerJobInfo, logMsg, Monitorop.MonitorData.MessageType.INFO, true);
                    DbImportExport.JobRunner.RotateMainDatabase();

                    logMsg = "Rotation ended";
                    
                    tracerJobInfo.Progress = 90;
                    SendInfoMessage(tracerJobInfo, logMsg, Monitorop.MonitorData.MessageType.INFO, true);
                }

                // Reached only when every step finished without an early return or an exception.
                ServiceState.DbOpsStateVars.LastRunState = 1;
            }
            catch (Exception ex)
            {
                // The failure is written through LogInfo, and the monitor message is sent with
                // type ERROR.
                string logMsg = String.Format("ERROR performing data maintenance {0}, {1}", ex.Message, ex.StackTrace != null ? ex.StackTrace : "");
                LANDETROLog.LogInfo(logMsg);
                SendInfoMessage(tracerJobInfo, logMsg, Monitorop.MonitorData.MessageType.ERROR, true);
            }
            finally
            {
                // Runs on every exit path, including the early returns above.
                tracerJobInfo.Progress = 100;
                tracerJobInfo.Started = true;
                Monitorop.MonitorDataManager.AddNotificationObject(tracerJobInfo);
                
                lock (this)
                {
                    maintenenceTimer.Enabled = true;
                }

                syncLockMaintenance.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Walks all configured jobs in order and skips those whose id is not pending. A disabled
        /// job is skipped without being removed from the list. Before each job it reads the main
        /// database's "maintenance" lock count: a count above zero sets PostponeMaintenance and
        /// returns with the list intact. A job reported as failed stops the loop, and ids not yet
        /// removed by the completion callback stay in the list and in the file.
        /// </summary>
        private void RunMaintenaceJobs(Monitorop.MonitorData.JobInfo tracerJobInfo, bool runAllJobs)
        {
            bool abortMaintenance = false;
            string logMsg = string.Empty;

            List<ImportExportSettings.ImpExpJob> allImpExpJobs = ImportExportSettings.ImpExpSettingsMgr.GetJobs();

            if (runAllJobs)
            {
               maintenanceJobsToRunById = new List<Guid>();
               foreach(ImportExportSettings.ImpExpJob job in allImpExpJobs)
               {
                   maintenanceJobsToRunById.Add(job.Id);
               }
            }

            // keep an eye on pending jobs
            SavePendingMaintenanceJobs();

            for (int i = 0; i < allImpExpJobs.Count && !abortMaintenance; i++)
            {
                if (!maintenanceJobsToRunById.Contains(allImpExpJobs[i].Id))
                    continue;

                ImportExportSettings.ImpExpJob job = allImpExpJobs[i];

                tracerJobInfo.Progress = INTERVAL_OF_MAINTENANCE_CHECK;

                // The position counts every configured job, skipped ones included. For example,
                // resuming only the third of five jobs shows "[3 of 5]".
                string s = String.Format("   -- Job [{0} of {1}]", i + 1, allImpExpJobs.Count);
                SendInfoMessage(tracerJobInfo, s, Monitorop.MonitorData.MessageType.INFO, true);

                // Job ids appear in messages as the hex hash of the Guid, not the Guid itself.
                logMsg = string.Format("Maintenance job {0} with id {1} is enabled = {2}", job.Name, job.Id.GetHashCode().ToString("X"), job.Enabled.ToString());
                SendInfoMessage(tracerJobInfo, logMsg, Monitorop.MonitorData.MessageType.INFO, true);
                LANDETROLog.LogInfo(logMsg);

                if (!job.Enabled)
                {
                    LANDETROLog.LogInfo("Job maintenance {0} disabled", job.Id.GetHashCode().ToString("X"));
                    continue;
                }

                DLibCommon.Interfaces.IDBase mainDbase = null;
                try
                {
                    mainDbase = DLibConnector.DLibAPI.GetMainDBase();
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("Failed to get main dbase: {0}", ex.Message);
                }

                // Every current lock name and count is logged before the "maintenance" count is
                // tested.
                foreach (KeyValuePair<string, int> kvp in mainDbase.GetLocks())
                {
                    LANDETROLog.LogInfo("Lock name: {0}  and number: {1}", kvp.Key, kvp.Value.ToString());
                }
                int jobCount = mainDbase.GetLockCount("maintenance");
                LANDETROLog.LogInfo("Lock count: {0}", jobCount.ToString());

                if (jobCount > 0)
                {
                    logMsg = string.Format("Another maintenance job is running. Postpone maintenance!");
                    SendInfoMessage(tracerJobInfo, logMsg, Monitorop.MonitorData.MessageType.INFO, true);
                    PostponeMaintenance = true;
                    return;
                }

                // Cleared when the lock is free, so a postpone from an earlier job or tick does
                // not stop the caller after this run.
                PostponeMaintenance = false;

                Action<string> progressAction = progressText => { SendInfoMessage(tracerJobInfo, progressText, Monitorop.MonitorData.MessageType.INFO, true); };
                // Called by the job runner for each finished job: the id leaves the list and the
                // file is rewritten at once, so the file always holds only the jobs still to run.
                Action<Guid> jobExecutedAction = jobID =>
                {
                    if (maintenanceJobsToRunById.Contains(jobID))
                        maintenanceJobsToRunById.Remove(jobID);

                    SavePendingMaintenanceJobs();
                };

                // RunImportExportJob returning false counts as failure; the loop condition then
                // stops before the next job.
                abortMaintenance = (!DbImportExport.JobRunner.RunImportExportJob(job, false, true, jobExecutedAction, progressAction));

                if (abortMaintenance)
                {
                    logMsg = string.Format("Job maintenance {0} has failed. Aborting the rest of maintenance jobs...", job.Id.GetHashCode().ToString("X"));
                    LANDETROLog.LogError(logMsg);
                    SendInfoMessage(tracerJobInfo, logMsg, Monitorop.MonitorData.MessageType.ERROR, true);
                    abortMaintenance = true;
                }

                logMsg = string.Format("Job maintenance {0} has been terminated", job.Id.GetHashCode().ToString("X"));
                LANDETROLog.LogInfo(logMsg);

                // Progress returns to 35 after each job, and the next job sets it back to 30.
                tracerJobInfo.Progress = 35;
            }

        }

        /// <summary>
        /// Overwrites the pending-jobs file with the whole list as XML. An empty list is written as
        /// well, and the resume check then sees a count of zero.
        /// </summary>
        public void SavePendingMaintenanceJobs()
        {
            File.WriteAllText(Config.DataFolder_OperationalDbMaintenance_PendingJobsFile, ObjectUtils.ObjectToXMLStr(PendingJobs));
        }

        #endregion

        #region InitEvent
        /// <summary>
        /// Three cases. If the event opens with the default rights, that handle is returned. If it
        /// does not exist, it is created with an access rule that lets Everyone wait on and signal
        /// it, but not read or change its permissions. If it exists but access is denied, it is
        /// reopened with permission rights, Everyone is granted modify and synchronize, and it is
        /// opened again normally. The result is null when neither path gets a handle.
        /// </summary>
        private EventWaitHandle InitEvent(string eventName)
        {
            bool doesNotExist = false;
            bool unauthorized = false;

            EventWaitHandle evt = null;
            // Open the event by name.
            try
            {
                // Without a rights argument, OpenExisting asks for Synchronize and Modify, the
                // rights needed to wait on and signal the event.
                evt = EventWaitHandle.OpenExisting(eventName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                LANDETROLog.LogInfo("Named event does not exist.");
                doesNotExist = true;
            }
            catch (UnauthorizedAccessException ex)
            {
                LANDETROLog.LogInfo("Unauthorized access: {0}", ex.Message);
                unauthorized = true;
            }

            if (doesNotExist)
            {
                // The event does not exist.
                // Security for the event. 
                // 1. A SID that represents the Everyone group.
                SecurityIdentifier sid = new SecurityIdentifier(@"S-1-1-0");   // Everyone group
                
                // Security descriptor - deny read and change rights.
                EventWaitHandleSecurity eventSec = new EventWaitHandleSecurity();
                // Deny this group reading and changing permissions.
                EventWaitHandleAccessRule eventRule = new EventWaitHandleAccessRule(sid,
                    EventWaitHandleRights.ReadPermissions
                    | EventWaitHandleRights.ChangePermissions,
                    AccessControlType.Deny);
                eventSec.AddAccessRule(eventRule);

                // Allow this group modify and synchronization.
                eventRule = new EventWaitHandleAccessRule(sid,
                    EventWaitHandleRights.Modify
                    | EventWaitHandleRights.Synchronize,
                    AccessControlType.Allow);
                eventSec.AddAccessRule(eventRule);

                bool created;
                // Starts non-signaled and auto-resets, so each Set releases one waiter. created is
                // false when another process made the event between the failed open and this call;
                // the handle is still returned in that case.
                evt = new EventWaitHandle(false, EventResetMode.AutoReset, eventName, out created, eventSec);

                if (created)
                {
                    LANDETROLog.LogInfo("Created the named event.");
                }
                else
                {
                    LANDETROLog.LogInfo("Unable to create the event.");
                    return evt;
                }
            }
            else if (unauthorized)
            {
                // The event exists but cannot be opened with change
                // permission rights.
                // Try to open the event to synchronize with it.
                try
                {
                    // This open asks only for permission rights, which is enough to edit the ACL
                    // but not to wait on the event.
                    evt = EventWaitHandle.OpenExisting(eventName,
                        EventWaitHandleRights.ReadPermissions
                        | EventWaitHandleRights.ChangePermissions);
                    // If the event was opened successfully, change its 
                    // security by adding a rule to the existing
                    // access control.

                    EventWaitHandleSecurity eventSec = evt.GetAccessControl();
                    SecurityIdentifier sid = new SecurityIdentifier(@"S-1-1-0");

                    // Allow this group modify and synchronization rights.
                    EventWaitHandleAccessRule eventRule = new EventWaitHandleAccessRule(sid,
                        EventWaitHandleRights.Modify
                        | EventWaitHandleRights.Synchronize,
                        AccessControlType.Allow);
                    eventSec.AddAccessRule(eventRule);

                    // The rule is added to the existing ACL rather than replacing it, so earlier
                    // deny rules stay in force.
                    evt.SetAccessControl(eventSec);

                    LANDETROLog.LogInfo("Updated event security.");

                    // Open the event again with the rights needed to wait on and signal it.
                    evt = EventWaitHandle.OpenExisting(eventName);
                }
                catch (UnauthorizedAccessException ex2)
                {
                    LANDETROLog.LogError("Unable to change permissions to the reset event: {0}", ex2.Message);
                }
            }
            // The handle is null if the unauthorized path fails again or the first open hit
            // another error handled above.
            return evt;
        }
        #endregion

        #region Service functions
        /// <summary>
        /// With a null sender it loops until serviceClosing is set, sleeping to the next 5-second
        /// boundary between passes. With a non-null sender it runs one pass after reading the
        /// scan-now queue. Each pass takes the writer lock, rebuilds the schedule when due, and
        /// then issues orders for every group whose nextScan has passed.
        /// </summary>
        public void TimerElapsed(Object sender)
        {
            DateTime currentAttempt = DateTime.Now;
            lastCRMICheck = new DateTime(1, 1, 1);
            while (!serviceClosing)
            {
                try
                {
                    currentAttempt = DateTime.Now;

                    LANDETROLog.LogInfo("Check settings");
                    if (syncLock.IsWriterLockHeld)
                        LANDETROLog.LogInfo("Lock already held. Returning...");
                    try
                    {
                        // On a timeout, ReaderWriterLock throws; the pass sleeps 1 second and
                        // retries. The outer finally still runs on continue and releases only a
                        // lock that is actually held.
                        syncLock.AcquireWriterLock(1000);
                    }
                    catch (Exception wle)
                    {
                        LANDETROLog.LogWarning(wle.Message);
                        System.Threading.Thread.Sleep(1000);
                        continue;
                    }
                    LANDETROLog.LogInfo("Check the lock");
                    if (!syncLock.IsWriterLockHeld)
                    {
                        LANDETROLog.LogInfo("Lock not held");
                        System.Threading.Thread.Sleep(1000);
                        continue;
                    }
                    // Checked after the lock is taken; the return still runs the finally block,
                    // which releases the lock.
                    if (stopProcessingOrders)
                    {
                        LANDETROLog.LogInfo("Service closes and doesn't process orders anymore");
                        return;
                    }
                    // A scan-now pass reads the pending items first, so CheckCRMIValues below sees
                    // them in lstComputerIDsToScanNow.
                    if (sender != null)
                    {
                        FillComputersToScanNow();
                        LANDETROLog.LogInfo("SCAN NOW CALLED");
                    }
                    // Settings are checked at most every INTERVAL_OF_CRMI_CHECK (15) seconds,
                    // even though the loop wakes every 5.
                    timeInterval = currentAttempt - lastCRMICheck;
                    if (timeInterval.TotalSeconds >= INTERVAL_OF_CRMI_CHECK)
                    {
                        // The time is recorded before the check, so a check that throws still
                        // waits the full 15 seconds before the next try.
                        lastCRMICheck = currentAttempt;
                        LANDETROLog.LogInfo("CHECKING CRMI...");
                        // Uses the same monitor as OnLicenseFileChanged, so licenseValidator
                        // cannot be replaced during a rebuild.
                        lock (this)
                        {
                            try
                            {
                                CheckCRMIValues();
                            }
                            catch (Exception ex)
                            {
                                LANDETROLog.LogInfo("Exception checking crmi {0}, {1}", ex.Message, ex.StackTrace != null ? ex.StackTrace : "");
                            }
                        }
                    }

                    LANDETROLog.LogInfo("list of scan now cleared");
                    // The scan-now list is used only inside CheckCRMIValues. It is cleared after
                    // that call on every pass, so requests filled by FillComputersToScanNow that
                    // arrive between config checks are dropped here.
                    lstComputerIDsToScanNow.Clear();

                    // The return runs the finally block before leaving, so the lock is released.
                    if (serviceProvider == null)
                    {
                        LANDETROLog.LogWarning("NULL SP");
                        serviceClosing = true;
                        return;
                    }
                    GroupStats.GroupStatsMgr gsm = new GroupStats.GroupStatsMgr();
                    // Maps group names to their saved next-scan times; the finally block below
                    // writes updated times back.
                    Dictionary<string, DateTime> gitimes = gsm.GetGroupInfos();

                    LANDETROLog.LogInfo("ISSUING ORDERS...");
                    foreach (ScheduleGroup sgroup in orderSchedule)
                    {
                        // A group is due only once the current time is strictly later than its
                        // nextScan.
                        if (DateTime.Now > sgroup.nextScan)
                        {
                            try
                            {
                                ArrayList scanOrders = new ArrayList();

                                #region iterate through all computers belonging to the group
                                bool scanNextMachine = false;

                                bool scanNextW3CMachine = false;
                                bool monitorNextMachine = false;

                                int counter = 0;
                                // The three enumerators advance in step with counter, and each
                                // source is marked done once counter reaches its count. For
                                // example, 3 Windows orders, 1 W3C order and no monitored
                                // computers take 4 passes (counter 0 to 3). W3C orders are
                                // dispatched one at a time, while Windows orders are collected and
                                // sent together after the loop.
                                IEnumerator scanOrderEnum = sgroup.scanOrders.Values.GetEnumerator();
                                scanOrderEnum.Reset();

                                IEnumerator scanW3COrderEnum = sgroup.scanW3COrders.Values.GetEnumerator();
                                scanW3COrderEnum.Reset();

                                IEnumerator monitorComputerEnum = sgroup.computersToMonitor.Values.GetEnumerator();
                                monitorComputerEnum.Reset();

                                while (!scanNextMachine || (!scanNextW3CMachine) || (!monitorNextMachine))
                                {
                                    if (stopProcessingOrders)
                                    {
                                        LANDETROLog.LogInfo("Service closes current orders aborted");

                                        return;
                                    }

                                    #region retrieve next windows order and create the order list
                                    if (counter >= sgroup.scanOrders.Values.Count)
                                        scanNextMachine = true;
                                    else
                                    {
                                        scanOrderEnum.MoveNext();
                                        ScanOrder so = (ScanOrder)scanOrderEnum.Current;

                                        // The stored order is copied, so the fresh job ids and the
                                        // forced ResumeFromTheLastCollectedEvent = true do not
                                        // change the template kept in sgroup.scanOrders.
                                        ScanOrder thisMachine = new ScanOrder();
                                        thisMachine.MachineName = so.MachineName;
                                        thisMachine.RealtimeScanRequired = so.RealtimeScanRequired;
                                        thisMachine.NumberOfEventsToCollect = so.NumberOfEventsToCollect;
                                        thisMachine.ArchiveAll = so.ArchiveAll;
                                        thisMachine.ArchiveToFiles = so.ArchiveToFiles;
                                        thisMachine.DeleteEventAfterCollection = so.DeleteEventAfterCollection;
                                        thisMachine.SaveExtendedTagsIntoGenericFields = so.SaveExtendedTagsIntoGenericFields;
                                        thisMachine.ResumeFromTheLastCollectedEvent = true;
                                        thisMachine.ScanLogs = new ArrayList();
                                        thisMachine.JobIDs = new ArrayList();
                                        for (int i = 0; i < so.ScanLogs.Count; i++)
                                        {
                                            // One monitor job is created per log, and its id is
                                            // added to JobIDs at the same index as the log.
                                            Monitorop.MonitorData.JobInfo jobInfo = new Monitorop.MonitorData.JobInfo();
                                            thisMachine.ScanLogs.Add(so.ScanLogs[i]);
                                            jobInfo.JobId = Guid.NewGuid().ToString().GetHashCode().ToString("X");
                                            thisMachine.JobIDs.Add(jobInfo.JobId);
                                            jobInfo.Progress = 0;
                                            jobInfo.Started = false;
                                            jobInfo.StartTime = DateTime.Now;
                                            jobInfo.TargetComputer = so.MachineName;
                                            jobInfo.TargetLog = ((string)(so.ScanLogs[i]));

                                            Monitorop.MonitorDataManager.AddNotificationObject(jobInfo);
                                        }
                                        LANDETROLog.LogInfo("Start processing win events for {0}, first jobID {1}", thisMachine.MachineName, thisMachine.JobIDs.Count > 0 ? (string)thisMachine.JobIDs[0] : "N/A");
                                        scanOrders.Add(thisMachine);
                                    }
                                    #endregion

                                    #region retrieve next W3C order and create the order list
                                    if (counter >= sgroup.scanW3COrders.Values.Count)
                                        scanNextW3CMachine = true;
                                    else
                                    {
                                        W3celffDP.W3celffScanStart os;

                                        scanW3COrderEnum.MoveNext();
                                        W3celffDP.W3celffScanStart so = (W3celffDP.W3celffScanStart)scanW3COrderEnum.Current;
                                        // Only the computer name is copied, and a new job id is
                                        // made for each scheduled run.
                                        os = new W3celffDP.W3celffScanStart();
                                        os.ComputerName = so.ComputerName;

                                        LANDETROLog.LogInfo("Start processing W3C events for {0}", so.ComputerName);


                                        Monitorop.MonitorData.JobInfo jobInfo = new Monitorop.MonitorData.JobInfo();
                                        jobInfo.JobId = Guid.NewGuid().ToString().GetHashCode().ToString("X");
                                        os.JobId = jobInfo.JobId;
                                        jobInfo.Progress = 0;
                                        jobInfo.Started = false;
                                        jobInfo.StartTime = DateTime.Now;
                                        jobInfo.TargetComputer = so.ComputerName;
                                        jobInfo.TargetLog = "text";
                                        Monitorop.MonitorDataManager.AddNotificationObject(jobInfo);
                                        serviceProvider.ProcessData(typeof(W3celffScanStart).Name, os, false, MainTask.Default.Name, false);
                                    }
                                    #endregion

                                    #region retrieve next machine and create the monitoring queue
                                    if (counter >= sgroup.computersToMonitor.Values.Count)
                                        monitorNextMachine = true;
                                    else
                                    {
                                        monitorComputerEnum.MoveNext();

                                        LANDETROLog.LogInfo("Enqueueing computer {0} for monitoring.", (Guid)monitorComputerEnum.Current);
                                    }
                                    #endregion

                                    counter++;
                                }
                                #endregion

                                // All of the group's Windows orders go out in one ProcessData
                                // call; a group with none sends nothing.
                                if (scanOrders.Count > 0)
                                {
                                    if (!currentMachineIsVista)
                                        serviceProvider.ProcessData(typeof(ScanOrder).Name, scanOrders, false, MainTask.Default.Name, false);
                                    else
                                        serviceProvider.ProcessData(typeof(VistaProtocols).Name, scanOrders, false, MainTask.Default.Name, false);
                                }
                            }
                            finally
                            {
                                /* compute nextScan by adding scanInterval to current value of nextScan */
                                sgroup.nextScan = sgroup.nextScan.AddSeconds(sgroup.scanInterval);
                                // A group missing from the saved times is added under its new
                                // nextScan.
                                if (!gitimes.ContainsKey(sgroup.computerGroup.Name))
                                    gitimes.Add(sgroup.computerGroup.Name, sgroup.nextScan);

                                // nextScan advances from its own previous value, not from now,
                                // which keeps the group on a fixed grid. For example, with an
                                // interval of 3600 and nextScan at 10:00, a pass at 10:07 moves it
                                // to 11:00. A group far behind runs on each 5-second pass until
                                // nextScan passes the current time. Groups with an interval of 5
                                // or less are not saved.
                                if (sgroup.scanInterval > 5)
                                {
                                    gitimes[sgroup.computerGroup.Name] = sgroup.nextScan;
                                    gsm.SetGroupInfos(gitimes);
                                }

                            }

                        }
                    }
                }
                finally
                {
                    // Releases only a lock that is actually held, since the acquire may have timed
                    // out.
                    LANDETROLog.LogInfo("Releasing lock, held {0}", syncLock.IsWriterLockHeld ? "Yes" : "No");
                    if (syncLock.IsWriterLockHeld)
                        syncLock.ReleaseWriterLock();
                }
                // A scan-now pass ends after one round and does not sleep.
                if (sender != null)
                    return;
                // Sleeps to the next 5-second boundary of the clock. For example, at second 12 it
                // sleeps 5 − 2 = 3 seconds to :15; at second 15 it sleeps a full 5 seconds to :20.
                int iStep = 5;
                int iSleep = iStep - DateTime.Now.Second % iStep;
                System.Threading.Thread.Sleep(iSleep * 1000);
            }
            if (serviceClosing)
            {
                if (licenseMessage.Length > 0)
                {
                    // ServiceNotification lets the box appear on the active desktop even though it
                    // is raised by a service.
                    MessageBox.Show(licenseMessage + " Service will stop. Please contact sales at www.vendor.example for a new license.", "EventsManager Processor Service", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                }
                service.Stop();
            }
            return;
        }
        #endregion

        #region CheckCRMIValues
        /// <summary>
        /// Returns at once when LastUIActivity is unchanged and no scan-now requests are pending.
        /// Otherwise it refreshes settings and updates the syslog and SNMP listeners. It then asks
        /// the main task to read settings and scan, and rebuilds orderSchedule group by group.
        /// Computers in the scan-now list get their Windows and W3C orders dispatched right away,
        /// while the rebuilt schedule serves later passes.
        /// </summary>
        private void CheckCRMIValues()
        {
            // i records the last step reached, and the catch below logs it with any exception to
            // show where the rebuild failed.
            long i = 1;
            long cntCompsChecked = 0;
            try
            {
                DateTime crmiModified = ConfigMgr.LastUIActivity;
                if (crmiModified == lastCRMIModification)
                {
                    // Pending scan-now requests force a refresh and rebuild even without a
                    // configuration change, because the rebuild is what dispatches scan-now
                    // orders.
                    if (lstComputerIDsToScanNow.Count > 0)
                    {
                        ConfigMgr.RefreshSettings();
                        crmiModified = ConfigMgr.LastUIActivity;
                        if (crmiModified != lastCRMIModification)
                            LANDETROLog.LogInfo("CRMI CHANGE AND SCAN NOW DETECTED {0}", crmiModified.ToLongTimeString());
                        else
                            LANDETROLog.LogInfo("ONLY COMPUTERS TO SCAN NOW DETECTED");
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    LANDETROLog.LogInfo("CRMI CHANGE DETECTED {0}", crmiModified.ToLongTimeString());
                    ConfigMgr.RefreshSettings();
                }
                i = 2;
                // Recorded after the refresh, so the stamp that triggered this rebuild does not
                // trigger another.
                lastCRMIModification = crmiModified;
                

                ResStrings rss = new ResStrings();
                rss.SetModule("selmcrmi");
                i = 3;
                // The syslog UDP setting is the string "1" when enabled. A running listener is
                // stopped only when both UDP and TCP are off; otherwise the start request is sent
                // again on each rebuild. A stopped listener is started when either is on.
                if (syslogServerStarted)
                {
                    if ((NSAdvancedSettings.NSSyslogSettings.O_SyslogSettings.Enabled != "1")
                        && (!NSAdvancedSettings.NSSyslogSettings.O_SyslogSettings.TCPEnabled))
                    {
                        LANDETROLog.LogInfo("Stopping syslog server");
                        serviceProvider.ProcessData(typeof(SyslogDataProtocols.SyslogStopServer).Name, "x", false, MainTask.Default.Name, true);
                        syslogServerStarted = false;
                    }
                    else
                    {
                        serviceProvider.ProcessData(typeof(SyslogDataProtocols.SyslogStartServer).Name, "x", false, MainTask.Default.Name, false);
                    }
                }
                else if ((NSAdvancedSettings.NSSyslogSettings.O_SyslogSettings.Enabled == "1")
                        || (NSAdvancedSettings.NSSyslogSettings.O_SyslogSettings.TCPEnabled))
                {
                    syslogPort = NSAdvancedSettings.NSSyslogSettings.O_SyslogSettings.Port;
                    syslogTCPPort = NSAdvancedSettings.NSSyslogSettings.O_SyslogSettings.TCPPort;
                    LANDETROLog.LogInfo("Starting syslog server on port udp {0}, {1}", syslogPort, syslogTCPPort);
                    serviceProvider.ProcessData(typeof(SyslogDataProtocols.SyslogStartServer).Name, "x", false, MainTask.Default.Name, false);
                    syslogServerStarted = true;
                }
                if (!snmpServerStarted)
                {
                    // Started when either UDP (string "1") or TCP traps are enabled; once started,
                    // these settings are no longer read.
                    if ((NSAdvancedSettings.NSSnmpTrapsSettings.O_SnmpTrapsSettings.Enabled == "1")
                        || (NSAdvancedSettings.NSSnmpTrapsSettings.O_SnmpTrapsSettings.TcpEnabled))
                    {
                        snmplogPort = NSAdvancedSettings.NSSnmpTrapsSettings.O_SnmpTrapsSettings.Port;
                        snmplogTCPPort = NSAdvancedSettings.NSSnmpTrapsSettings.O_SnmpTrapsSettings.TcpPort;
                        LANDETROLog.LogInfo("Starting snmp server on ports {0}, {1} ", snmplogPort, snmplogTCPPort);
                        serviceProvider.ProcessData("SNMPTrapsStartListening", null, false, MainTask.Default.Name, false);
                        snmpServerStarted = true;
                    }
                }
                
                // Sent on every rebuild so the main task reloads its own settings.
                serviceProvider.ProcessData("ReadSettingsAndScan", null, false, MainTask.Default.Name, false);

                // The schedule is rebuilt from scratch; each group's next scan comes from the
                // saved group times, or from now when none is saved.
                orderSchedule.Clear();
                i = 4;
                selmcrmi.RulesConfig.RulesConfig rulesMan = new selmcrmi.RulesConfig.RulesConfig();
                GroupStats.GroupStatsMgr gsm = new GroupStats.GroupStatsMgr();
                Dictionary<string, DateTime> gitimes = gsm.GetGroupInfos();
                foreach (ComputersSettings.ComputerGroupInfo cgi in compManager.GetComputersGroups())
                {
                    if (!cgi.Enabled)
                    {
                        LANDETROLog.LogInfo("Group {0} is DISABLED", cgi.Name);
                        continue;
                    }

                    i = 5;
                    ScheduleGroup sgroup = new ScheduleGroup();
                    sgroup.scanInterval = cgi.ScanFrequency;
                    // A frequency of 5 or less marks real-time scanning and makes the group due
                    // immediately. For example, 5 gives real time, while 60 resumes from the saved
                    // time for the group's name.
                    if (cgi.ScanFrequency <= 5)
                    {
                        LANDETROLog.LogInfo("Group {0} requires real time scanning", cgi.Name);
                        sgroup.realTimeScanning = true;
                        sgroup.nextScan = DateTime.Now;
                    }
                    else
                    {
                        sgroup.realTimeScanning = false;
                        // Using the saved time keeps a group's cadence across rebuilds and service
                        // restarts.
                        if (gitimes.ContainsKey(cgi.Name))
                        {
                            sgroup.nextScan = gitimes[cgi.Name];
                        }
                        else
                        {
                            sgroup.nextScan = DateTime.Now;
                            LANDETROLog.LogWarning("Cannot retrieve the next scan date time for machine {0}", cgi.Name);
                        }
                    }
                    i = 6;
                    sgroup.computerGroup = cgi;
                    
                    List<ComputersSettings.ComputerInfo> computers = compManager.GetComputers(cgi.Id);

                    i = 7;

                    ProfilesSettings.ProfilesManager profilesManager = new ProfilesSettings.ProfilesManager();

                    i = 8;
                    foreach (ComputersSettings.ComputerInfo pci in computers)
                    {
                        i = 9;
                        // This list is recreated per computer, so each scan-now computer is
                        // dispatched in its own call at the end of this loop.
                        ArrayList vistaComputers = new ArrayList();
                        if (!pci.Enabled)
                        {
                            LANDETROLog.LogInfo("Computer {0} is DISABLED", pci.Name);
                            continue;
                        }

                        // cntCompsChecked counts enabled computers across all groups in this
                        // rebuild. For example, with ComputersAllowed = 10, the 11th enabled
                        // computer sets serviceClosing and returns. Groups finished earlier stay
                        // in orderSchedule, but the current group is not added.
                        if (!licenseValidator.IsUnlimited)
                        {
                            if ((++cntCompsChecked) > licenseValidator.ComputersAllowed)
                            {
                                LANDETROLog.LogWarning("Computer limit ({0})reached; no further computer will be scanned", licenseValidator.ComputersAllowed);
                                licenseMessage = "Number of computers allowed to be scanned (" + licenseValidator.ComputersAllowed + ") exceeded.";
                                serviceClosing = true;
                                return;
                            }
                        }
                        i = 10;
                        LANDETROLog.LogInfo("COMPUTER {0}, real time scanning requested: {1}", pci.Name, sgroup.realTimeScanning);
                        ScanOrder os = new ScanOrder();
                        os.RealtimeScanRequired = sgroup.realTimeScanning;
                        os.DeleteEventAfterCollection = pci.WindowsPurgeEvents;
                        os.MachineName = pci.Name;
                        os.ScanLogs = new ArrayList();
                        os.JobIDs = new ArrayList();
                        os.ArchiveAll = pci.WindowsArchiveAllEvents;
                        os.SaveExtendedTagsIntoGenericFields = pci.WindowsWriteExtTags;

                        List<Guid> logs = pci.WindowsEventsLogs;
                        i = 11;

                        List<String> folders = pci.W3CFolders;
                        i = 12;

                        // With inheritance on, the group's purge, archive-all and extended-tag
                        // settings and its log list replace the computer's own values.
                        if (pci.WindowsEventsInheritSettings)
                        {
                            os.DeleteEventAfterCollection = cgi.WindowsPurgeEvents;
                            os.ArchiveAll = cgi.WindowsArchiveAllEvents;
                            os.SaveExtendedTagsIntoGenericFields = cgi.WindowsWriteExtTags;

                            logs = cgi.WindowsEventsLogs;
                        }
                        i = 13;
                        if (pci.W3CInheritSettings)
                        {
                            folders = cgi.W3CFolders;
                        }

                        // The inherited value is written onto the computer object itself, and the
                        // monitoring test below reads it.
                        if (pci.InheritMonitoring)
                            pci.EnableMonitoring = cgi.EnableMonitoring;

                        i = 14;
                        os.ResumeFromTheLastCollectedEvent = true;

                        string logName = "";
                        foreach (Guid logId in logs)
                        {
                            i = 15;
                            logName = DbStructure.DbStructureInfo.GetLogNameFromId(logId);
                            LANDETROLog.LogInfo("COMPUTER {0}, LOG {1}", pci.Name, logName);

                            // Several log ids that resolve to the same name add one scan entry
                            // only.
                            if (os.ScanLogs.IndexOf(logName) != (-1))
                            {
                                LANDETROLog.LogInfo("COMPUTER {0}, {1} already added", pci.Name, logName);

                                continue;
                            }
                            i = 16;
                            
                                os.ScanLogs.Add(logName);
                                // JobIDs stays index-aligned with ScanLogs, and the scan-now
                                // notifications below rely on that pairing.
                                os.JobIDs.Add(Guid.NewGuid().ToString().GetHashCode().ToString("X"));
                            

                            i = 17;

                        }
                        i = 18;
                        if (folders.Count > 0)
                        {
                            LANDETROLog.LogInfo("W3C list count {0}", folders.Count);
                            // Only the first W3C order for a computer name in a group is kept. A
                            // scan-now computer has it dispatched immediately with the stored job
                            // id.
                            if (!sgroup.scanW3COrders.ContainsKey(pci.Name))
                            {
                                W3celffDP.W3celffScanStart w3Order = new W3celffDP.W3celffScanStart();
                                w3Order.ComputerName = pci.Name;
                                w3Order.JobId = Guid.NewGuid().ToString().GetHashCode().ToString("X");
                                sgroup.scanW3COrders.Add(pci.Name, w3Order);
                                LANDETROLog.LogInfo("W3C ORDER FOR MACHINE {0} SCHEDULED TO RUN AT {1} {2}", pci.Name, sgroup.nextScan.ToShortDateString(), sgroup.nextScan.ToLongTimeString());
                                if (lstComputerIDsToScanNow.ContainsKey(pci.Id.ToString()))
                                {
                                    LANDETROLog.LogInfo("Start processing W3C events for {0}", w3Order.ComputerName);
                                    Monitorop.MonitorData.JobInfo jobInfo = new Monitorop.MonitorData.JobInfo();
                                    jobInfo.JobId = w3Order.JobId;
                                    jobInfo.Progress = 0;
                                    jobInfo.Started = false;
                                    jobInfo.StartTime = DateTime.Now;
                                    jobInfo.TargetComputer = w3Order.ComputerName;
                                    jobInfo.TargetLog = "text";
                                    Monitorop.MonitorDataManager.AddNotificationObject(jobInfo);
                                    LANDETROLog.LogInfo("SCAN NOW : Start processing W3C events for {0}, job id {1}", w3Order.ComputerName, jobInfo.JobId);
                                    serviceProvider.ProcessData(typeof(W3celffScanStart).Name, w3Order, false, MainTask.Default.Name, false);
                                }
                            }
                        }
                        if (pci.EnableMonitoring)
                        {
                            // Monitored computers are keyed by id, so a computer listed twice in
                            // the group is added once.
                            if (!sgroup.computersToMonitor.Contains(pci.Id))
                            {
                                sgroup.computersToMonitor.Add(pci.Id, pci.Id);
                                LANDETROLog.LogInfo("MONITOR ORDER FOR MACHINE {0} SCHEDULED TO RUN AT {1} {2}", pci.Name, sgroup.nextScan.ToShortDateString(), sgroup.nextScan.ToLongTimeString());
                                if (lstComputerIDsToScanNow.ContainsKey(pci.Id.ToString()))
                                {
                                    LANDETROLog.LogInfo("Start running checks on {0}", pci.Name);
                                }
                            }
                        }
                        
                        i = 19;
                        // A Windows order is stored only when at least one log name was collected.
                        if (os.ScanLogs.Count > 0)
                        {
                            sgroup.scanOrders.Add(pci.Name, os);
                            LANDETROLog.LogInfo("EVT ORDER FOR MACHINE {0} SCHEDULED TO RUN AT {1} {2}", pci.Name, sgroup.nextScan.ToShortDateString(), sgroup.nextScan.ToLongTimeString());
                            LANDETROLog.LogInfo("Computer id {0}, current count on list of machines to be scanned now {1}", pci.Id.ToString(), lstComputerIDsToScanNow.Count);
                            if (lstComputerIDsToScanNow.ContainsKey(pci.Id.ToString()))
                            {
                                // The flag is set on the same object stored in sgroup.scanOrders,
                                // so copies made in TimerElapsed carry it too until the next
                                // rebuild.
                                os.RealtimeScanRequired = true;
                                for (int js = 0; js < os.ScanLogs.Count; js++)
                                {
                                    Monitorop.MonitorDataManager.AddNotificationObject(new Monitorop.MonitorData.JobInfo()
                                    {
                                        JobId = (string)os.JobIDs[js],
                                        Progress = 0,
                                        Started = false,
                                        StartTime = DateTime.Now,
                                        TargetComputer = os.MachineName,
                                        TargetLog = (string)os.ScanLogs[js]
                                    });
                                }
                                // A reset request ('r') turns off resuming, so the scan starts
                                // over instead of continuing from the last collected event.
                                if ((char)lstComputerIDsToScanNow[pci.Id.ToString()] == 'r')
                                    os.ResumeFromTheLastCollectedEvent = false;
                                vistaComputers.Add(os);

                                // JobIDs[0] exists here because ScanLogs has at least one entry
                                // and the two lists are filled together.
                                LANDETROLog.LogInfo("SCAN NOW : Start processing win events for {0}, first job id {1}", os.MachineName, os.JobIDs[0]);
                            }
                        }
                        else
                            LANDETROLog.LogInfo("COMPUTER {0} - no logs to scan", pci.Name);
                        i = 20;

                        // Each scan-now computer is sent in its own ProcessData call, apart from
                        // the group's scheduled batch.
                        if (vistaComputers.Count > 0)
                        {
                            if (!currentMachineIsVista)
                                serviceProvider.ProcessData(typeof(ScanOrder).Name, vistaComputers, false, MainTask.Default.Name, false);
                            else
                                serviceProvider.ProcessData(typeof(VistaProtocols).Name, vistaComputers, false, MainTask.Default.Name, false);
                        }
                    }
                    // The group is added even when it has no orders, and TimerElapsed then only
                    // advances its nextScan.
                    orderSchedule.Add(sgroup);
                }
            }
            catch (Exception ex)
            {
                // The step number i shows how far the rebuild got before the exception.
                LANDETROLog.LogError("Unexpected error checking CRMI values {0}, error check {1}, {2}", ex.ToString(), i, ex.StackTrace != null ? ex.StackTrace : "");
            }
        }
        #endregion

        #region Fill Computers to scan now
        /// <summary>
        /// Drains the configuration service's scan-item queue until it returns null. Computer items
        /// are recorded in lstComputerIDsToScanNow as 'r' or 's', and log-folder items are only
        /// logged. An exception stops the drain, and items read before it stay recorded.
        /// </summary>
        private void FillComputersToScanNow()
        {
            try
            {
                LANDETROLog.LogInfo("Reading scan items.");
                CfgLib.ScanItems.ScanItem si;
                // The function returns null when nothing left
                do
                {
                    si = CfgConnector.Connector.Svc.ScanItems_GetItem();
                    // In a do-while, continue jumps to the while test, which ends the loop on
                    // null.
                    if (si == null)
                        continue;
                    switch (si.Type)
                    {
                        case global::CfgLib.ScanItems.ScanItem.ItemType.Computer:
                            if (lstComputerIDsToScanNow.Contains(si.ItemId))
                                continue;
                            // A Reset item is stored as 'r' and any other item as 's'. The value
                            // is read back when the scan orders are made, where 'r' clears
                            // ResumeFromTheLastCollectedEvent.
                            lstComputerIDsToScanNow[si.ItemId.ToString()] = si.Reset ? 'r' : 's';
                            LANDETROLog.LogInfo("Computer ID to scan now {0}, entry {1}", si.ItemId, si.Reset ? "r" : "s");
                            break;
                        // Log-folder items are written to the log and add nothing to the scan-now
                        // list.
                        case global::CfgLib.ScanItems.ScanItem.ItemType.LogFolder:
                            LANDETROLog.LogInfo("Checks folder {0} scheduled for computer {1}", si.ItemId, si.MachineId);
                            break;
                        default:
                            break;
                    }
                } while (si != null);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Exception filling computers to scan now {0}, {1}", ex.Message, ex.StackTrace != null ? ex.StackTrace : "");
            }
        }
        #endregion
    }
}
