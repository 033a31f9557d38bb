/*
 * Hosts a Windows service that checks its license, the database server and its dependencies at
 * start-up, then runs two background loops until stopped. The polling loop in DoWork runs pending
 * scan orders through the ScanOrderManager and periodically checks digests, while
 * CheckForUnusualErrors watches for a hang signal from the manager and re-validates the license
 * every two minutes, stopping the service if either fails. OnStart creates the shared
 * serviceProvider, the manager, the sync engine and the check scheduler in a fixed order, and
 * OnStop sets closeDetected so both loops end before it tears these parts down. License warnings
 * are sent as XML e-mail alert commands through the service provider, the installer registers the
 * service, and ScheduleGroup holds per-group scan state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Timers;
using System.Threading;
using System.Collections;
using System.Windows.Forms;


using selmcrmi;
using Logger;
using Logic;
using Monitorop;
using MonitorData = Monitorop.MonitorData;
using CollectorProtocols;
using SyslogDataProtocols;
using DLibCommon;
using DLibConnector;
using Digester;
using Synchronizer;
using UpdaterLib;

using landetro.NSM;
using landetro.NSM2012.Core;

namespace SelmProcessor
{
    /// <summary>
    /// Registers the service when it is installed: the process installer runs it under the
    /// NetworkService account, and the service installer sets its name, description and automatic
    /// start type; both are added to Installers in InitializeComponent.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        /// <summary>
        /// Public Constructor for ProjectInstaller.
        /// </summary>
        public ProjectInstaller()
        {
          InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private System.ServiceProcess.ServiceInstaller SPInstaller;
        private System.ServiceProcess.ServiceProcessInstaller SPProcessInstaller;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private void InitializeComponent()
        {
            this.SPProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.SPInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // SPProcessInstaller
            // 
            this.SPProcessInstaller.Account = System.ServiceProcess.ServiceAccount.NetworkService;
            this.SPProcessInstaller.Password = null;
            this.SPProcessInstaller.Username = null;
            // 
            // SPInstaller
            // 
            this.SPInstaller.Description = "EventsManager Processor Service handles the collection and processing of logs";
            this.SPInstaller.DisplayName = "EventsManager Processor Service";
            this.SPInstaller.ServiceName = "EventsManager Processor Service";
            this.SPInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            this.SPInstaller.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.SPInstaller_AfterInstall);
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.SPProcessInstaller,
            this.SPInstaller});
                    }

        private void SPInstaller_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {
        }
    }
    /// <summary>
    /// The service itself: OnStart gates start-up on license and database checks, starts the worker
    /// threads, and OnStop shuts everything down in reverse dependency order.
    /// </summary>
    public class SelmProc : System.ServiceProcess.ServiceBase
    {
        #region global vars

        /// <summary>
        /// Alert levels passed to AlertOnLicense; ALERT_KEY_NOT_EXPIRED and ALERT_KEY_EXPIRED are
        /// also stored as the last license state so the e-mail repeat rules can compare against
        /// them.
        /// </summary>
        public const int ALERT_KEY_EXPIRED = 1;
        public const int ALERT_KEY_TRIAL_EXPIRED = 2;
        public const int ALERT_KEY_NOT_EXPIRED = 3;
        public const int ALERT_KEY_TRIAL_NOT_EXPIRED = 4;
        public const int ALERT_INVALID_KEY = 5;
        public const int ALERT_SUSPECT_KEY = 6;
        /// <summary>
        /// Minutes between license re-checks in CheckForUnusualErrors.
        /// </summary>
        public const int DB_AND_LICENSE_CHECK_TIME_INTERVAL_IN_MINS = 2;

        private System.ComponentModel.Container components;
        private string serviceName = "EventsManager Processor Service";

        private ServiceProvider serviceProvider;
        private Branding branding;
        protected ResStrings resString;
        protected ScanOrderManager manager;
        /// <summary>
        /// Holds whichever thread OnStart started last; it is reassigned for the second thread, so
        /// only that thread's reference stays here.
        /// </summary>
        protected Thread workerThread;
        protected ThreadStart threadDelegate;
        /// <summary>
        /// Set only by OnStop; both background loops test it at the top of each pass, so they end
        /// after finishing the pass in progress.
        /// </summary>
        protected bool closeDetected = false;
        /// <summary>
        /// Read from the performance settings when the service object is created; in this class it
        /// is only written to the log at the end of OnStart.
        /// </summary>
        public long WORKING_SET_LIMIT = NSESMSettings.NSAdvancedSettings.NSPerformance.O_Performance.MaxWorkingSet;
        protected SyncEngine syncEngine;
        /// <summary>
        /// Handle returned by the native Initialize in OnStart and passed back to Uninitialize in
        /// OnStop; a value of 0 from Initialize makes OnStart stop the service.
        /// </summary>
        protected int hLicense;
        [DllImport("plmodlop.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int Initialize(int p_nDaysTotal);

        [DllImport("plmodlop.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern void Uninitialize(int p_handle);
        
        /// <summary>
        /// Environment.TickCount is milliseconds since system start as a signed int, which wraps to
        /// negative values after about 24.9 days.
        /// </summary>
        private static int GetTickCount() { return Environment.TickCount; }

        /// <summary>
        /// Set in OnStart to the Licensing object read at start-up.
        /// </summary>
        public Licensing currentLicense = null;
        /// <summary>
        /// Default constructor for SelmProc Service.
        /// </summary>
        public SelmProc()
        {
            Process p = Process.GetCurrentProcess();
            // ProcessorAffinity is a bit mask, so it is logged in hexadecimal to show which
            // processors the process may run on.
            LANDETROLog.LogInfo("Current processor affinity {0:X}, optimizing for all the processors..", p.ProcessorAffinity);

            branding = new Branding();
            resString = new ResStrings();

            // log some info
            LANDETROLog.LogInfo(branding.ToString());

            // initializing sp..
            LANDETROLog.LogInfo("Initializing sp..");
            ServiceName = serviceName;
            serviceProvider = new ServiceProvider();
            LANDETROLog.LogInfo("Initializing sp done");

            // initiates the gateway to get monitor data to the monitor manager
            LANDETROLog.LogInfo("Starting monitor service");
            // Started in the constructor, so the monitoring service is up before OnStart runs any
            // license or database check.
            MonitorDataManager.StartWCFMonitoringService(serviceProvider);
        }

        #endregion

        /// <summary>
        /// The main entry point for the process.
        /// </summary>
        private static void Main()
        {
            System.ServiceProcess.ServiceBase[] ServicesToRun;

            ServicesToRun = new System.ServiceProcess.ServiceBase[] { new SelmProc() };

            // Run hands the service to the service control manager and blocks until the service
            // stops.
            System.ServiceProcess.ServiceBase.Run(ServicesToRun);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        /// <summary>
        /// send a message to the monitoring component
        /// 
        ///  parameters:   messageID = the eventlog message id e.g. "SSE_MESSAGE_001"
        ///                importanceLevel = a value out of the monitor message type enumeration
        ///                param = a list of objects which will be used to fill in the data in the messageID
        /// </summary>
        /// <param name="messageID"></param>
        /// <param name="importanceLevel"></param>
        public void SendToMonitor(string messageID, MonitorData.MessageType importanceLevel, params object[] param)
        {
            // Builds a monitor notification: the text comes from the monitor resource module when
            // messageID contains IDS_ anywhere, otherwise messageID is used as the format itself;
            // if formatting throws, a warning is logged and nothing is added to the monitor.
            String messageFormat;
            // Notification object containing the data
            MonitorData.Message data = new MonitorData.Message();

            //some dummy data
            data.JobId = "N/A";
            data.LogName = "N/A";
            data.Machine = "N/A";

            // check if we have a message or a res string id
            if (messageID.Contains("IDS_"))
            {
                // instantiate the resource object 
                resString.SetModule("monitor");
                messageFormat = resString.GetString(messageID);//get the message format from ids
            }
            else messageFormat = messageID;//already to be used for formatting

            try
            {
                // Callers in this class pass null for param, which reaches here as a null array,
                // so the format is used as is and any literal braces in it, such as in a
                // dependency description, are not parsed by string.Format.
                if (param != null)
                {
                    // build the message string from the template string and the object list
                    data.MessageText = string.Format(messageFormat, param);
                }
                else data.MessageText = messageFormat;//no parameters promote the message format

                LANDETROLog.LogInfo("notification message {0} - {1}", data.MessageText, messageFormat);
            }
            catch (Exception ee)
            {
                LANDETROLog.LogWarning("Failed to compose notification message {0}, {1}", ee.Message, ee.StackTrace != null ? ee.StackTrace : "");

                return;
            }

            // Timestamp, type and source are filled in only after the text was built, since a
            // formatting failure returns before this point.
            data.TimeStamp = DateTime.Now;
            data.Type = importanceLevel;
            data.Source = MonitorData.MessageSource.Sender;

            //add the notification object to the monitor manager             
            MonitorDataManager.AddNotificationObject(data);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// the function that checks unusual situation for errors
        /// </summary>
        public void CheckForUnusualErrors()
        {
            LANDETROLog.LogInfo("Check for unusual situations started");

            // Starting far in the past makes the very first pass run the license check at once
            // instead of two minutes after start.
            DateTime lastDBCheck = new DateTime(1980, 1, 1);

            while (!closeDetected)
            {
                // WaitOne blocks for up to one second; a signalled monitorEvent on the manager is
                // taken as a hang, and with the two-second sleep below a quiet pass takes about
                // three seconds.
                if (manager != null && manager.monitorEvent != null && manager.monitorEvent.WaitOne(1000, true))
                {
                    LANDETROLog.LogError("Hang detected. Service will stop");

                    // Stop is followed by break so this loop ends at once instead of waiting for
                    // OnStop to set closeDetected.
                    Stop();

                    break;
                }

                //if 2 mins have passed, do the license check
                if ((DateTime.Now - lastDBCheck).TotalMinutes >= DB_AND_LICENSE_CHECK_TIME_INTERVAL_IN_MINS)
                {
                    if (manager != null)
                    {
                        bool lockTaken = false;
                        ScanOrderManager scanOrderManager = null;

                        try
                        {
                            // Assigning manager to a local inside Enter keeps the locked object,
                            // so Exit in finally releases that same object even if the manager
                            // field changes; lockTaken keeps Exit from running when the lock was
                            // never taken.
                            Monitor.Enter(scanOrderManager = manager, ref lockTaken);

                            //checking the license agreement
                            if (manager.CheckLicense(true) == false)
                            {
                                LANDETROLog.LogInfo("License key invalid or expired. Service will close");

                                Stop();

                                break;
                            }
                        }
                        finally
                        {
                            if (lockTaken) Monitor.Exit(scanOrderManager);
                        }

                        // Updated only when a manager exists, so while manager is still null the
                        // license check is tried again on every pass.
                        lastDBCheck = DateTime.Now;
                    }
                }

                Thread.Sleep(2000);
            }

            LANDETROLog.LogInfo("Error Worker thread terminated");
        }

        /// <summary>
        /// This is the function that gets executed by the thread when SelmProc Service starts.
        /// </summary>
        public void DoWork()
        {
            LANDETROLog.LogInfo("Worker thread started");

            // The digest engine shares the service provider created in the constructor.
            DigestEngine de = new DigestEngine(serviceProvider);
            // Countdown in steps of 2: 10, 8, 6, 4, 2, 0, and on the pass that finds 0 the digest
            // is checked and the count reset, so a check runs on every sixth pass, about every
            // twelve seconds of sleep plus work time.
            int nDigestCheck = 10;

            while (!closeDetected)
            {
                // manager is null until OnStart creates it, which happens after this thread
                // starts, so early passes skip scanning; scans also run only when the
                // configuration service reports pending scan items.
                try
                {
                    //we have something to do, do it
                    if (manager != null && CfgConnector.Connector.Svc.ScanItems_HasItems())
                        manager.TimerElapsed(this);

                    if (nDigestCheck == 0)
                    {
                        de.CheckDigest();
                        nDigestCheck = 10;
                    }
                    else
                        nDigestCheck -= 2;

                    Thread.Sleep(2000);                    
                }
                catch (Exception ex)
                {
                    // An exception is logged and the loop goes on, so one failing pass does not
                    // end the worker thread.
                    LANDETROLog.LogException(ex);
                }               
            }

            LANDETROLog.LogInfo("Worker thread terminated");
        }

        /// <summary>
        /// This function is called when this SelmProc service starts.
        /// It will do all the inits that the SP needs.
        /// </summary>
        /// <param name="args">Start parameters.</param>
        protected override void OnStart(string[] args)
        {
            //***********************************************************************************         
            //							now do a check licence key
            //***********************************************************************************/
            Licensing licence = new Licensing();
            if (licence != null)
            {
                currentLicense = licence;
            }
            bool bLicExpired = false;
            LANDETROLog.LogInfo("License validator {0}", licence.LicenseKey);
            // The validator reads the stored key and supplies the validity, expiry, evaluation and
            // allowed-machine values used in the checks below.
            selmcrmi.LicenseValidator.LicenseValidator lvKey = new selmcrmi.LicenseValidator.LicenseValidator(licence.LicenseKey);
            LANDETROLog.LogInfo("License validator 1");

            LicenseInfo licObj = new LicenseInfo();
            LANDETROLog.LogInfo("License for {0} servers and {1} workstations", lvKey.ServersAllowed, lvKey.WorkstationsAllowed);

            // The cast to uint turns a wrapped, negative tick count into a large value, so only
            // the first minute after system start (under 60000 ms) causes the extra ten-second
            // wait.
            if ((uint)GetTickCount() < 60 * 1000)
            {
                System.Threading.Thread.Sleep(10000);
                LANDETROLog.LogInfo("System reset. Waited a bit.. {0}", GetTickCount());
            }

            // An invalid key and an expired key both stop the service below; only the alert that
            // goes out differs.
            if (lvKey.IsExpired == true ||
                lvKey.IsValid == false)
            {
                bLicExpired = true;
                GlobalConfig config = new GlobalConfig();
                // The alerts below send their e-mail through serviceProvider.ProcessData, so the
                // provider is initialized here first on this path.
                serviceProvider.Initialize(config.DataFolder + "\\opspdependencies.dep");

                // An invalid key gets the invalid-key alert; an expired non-evaluation key gets
                // the expired alert; an expired evaluation key gets no alert here.
                if (lvKey.IsValid == false)
                    AlertOnLicense(ALERT_INVALID_KEY, lvKey);
                else if (!lvKey.IsEvaluation)
                    AlertOnLicense(ALERT_KEY_EXPIRED, lvKey);
            }

            // A suspect key that is not flagged as hacked only triggers an alert; it does not set
            // bLicExpired, so start-up continues.
            if (licence.SuspectKey && !licence.HackedKey)
            {
                AlertOnLicense(ALERT_SUSPECT_KEY, lvKey);
            }

            if (bLicExpired)
            {
                // ServiceNotification lets a service show the message box on the active desktop
                // even though the service has no window of its own.
                MessageBox.Show("The license key is invalid or has expired. Service will stop. Please contact sales at www.landetro.example for a new license.", "EventsManager Processor Service", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);

                LANDETROLog.LogError("License key {0} is invalid or has expired. Service will stop", licence.LicenseKey);

                // Stop is followed by return so none of the later start-up steps run.
                Stop();
                return;
            }

            licObj.licenseKey = licence.LicenseKey;
            licObj.serverNo = lvKey.ServersAllowed;
            licObj.workstationNo = lvKey.WorkstationsAllowed;
            // Example: a key for 5 servers and 20 workstations allows 25 machines; with 27
            // configured the service reports it is exceeded by 2 and stops.
            if (ComputerTypes.ComputersCount > licObj.serverNo + licObj.workstationNo)
            {
                //send a msg to monitor info.
                SendToMonitor("IDS_LICENSE_EXCEEDED", MonitorData.MessageType.Alert, null);

                LANDETROLog.LogError("Licensing limit exceeded");

                MessageBox.Show("License key is exceeded by " + (ComputerTypes.ComputersCount - licObj.serverNo - licObj.workstationNo).ToString() + " machines. Service will stop. Remove exceeding machines from configuration or upgrade the license key.", "EventsManager Processor Service", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);

                LANDETROLog.LogError("License key is exceeded by {0} machines. Service will stop", ComputerTypes.ComputersCount - licObj.serverNo - licObj.workstationNo);

                Stop();

                return;
            }

            // Disabled machines do not count against the server limit: with 7 servers, 1 disabled
            // and 5 allowed, 6 is greater than 5 and the service stops.
            if (ComputerTypes.ServersCount - ServiceState.ComputersInfo.DisabledMachinesCount > licObj.serverNo)
            {
                LANDETROLog.LogError("Licensing limit exceeded. Too many servers configured.");

                MessageBox.Show("License key is exceeded by " + (ComputerTypes.ServersCount - licObj.serverNo).ToString() + " servers. Service will stop. Remove exceeding machines from configuration or upgrade the license key.", "EventsManager Processor Service", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);

                LANDETROLog.LogError("License key is exceeded by {0} servers. Service will stop", ComputerTypes.ComputersCount - licObj.serverNo);

                Stop();

                return;
            }


            if (lvKey != null)
            {
                // The native library is given the evaluation day count and returns a handle; 0
                // means it could not process the license, and the service stops.
                hLicense = Initialize(lvKey.EvaluationDays);
                if (hLicense == 0)
                {
                    LANDETROLog.LogError("Unable to process licensing");

                    MessageBox.Show("The license key could not be processed. Service will stop. Please contact support.", "EventsManager Processor Service", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);

                    LANDETROLog.LogError("License key {0} is invalid or has expired. Service will stop", licence.LicenseKey);

                    Stop();

                    return;
                }

            }
           
            //ping the sql server box, and check dependencies
            try
            {
                LANDETROLog.LogInfo("Pinging database server {0}...", DLibCommon.DLibClient.ServerHost);

                // Ping throws when the server can't be reached, which lands in the catch below and
                // stops the service.
                DLibAPI.Server.Ping();

                LANDETROLog.LogInfo("Ping successfull.");

                string depDesc = string.Empty;
                // When a dependency is missing, depDesc carries the reason, which is sent to the
                // monitor and shown in the message box before stopping.
                if (DLibAPI.GetDependencies(DLibCommon.DLibClient.ServerHost, out depDesc) == false)
                {
                    SendToMonitor(depDesc, MonitorData.MessageType.Error, null);

                    MessageBox.Show(depDesc, "EventsManager Processor Service", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);

                    Stop();

                    return;
                }
            }
            catch (Exception eee)
            {
                LANDETROLog.LogError("Unable to ping the configured database server {0}, the service will now stop", DLibCommon.DLibClient.ServerHost);
                LANDETROLog.LogException(eee);

                Stop();

                return;
            }

            //init timers component
            serviceProvider.Initialize(new GlobalConfig().DataFolder + "\\opspdependencies.dep");

            LANDETROLog.LogInfo("Starting poll..");

            threadDelegate = new ThreadStart(DoWork);
            workerThread = new Thread(threadDelegate);
            // The polling thread starts before the manager exists; DoWork tests manager for null,
            // so it only scans once the next line has run.
            workerThread.Start();


            //init the scan orders manager
            manager = new ScanOrderManager(this, serviceProvider);
            manager.currentLicKey = licence.LicenseKey;
            // Passes the validated key and the allowed server and workstation counts on to the
            // provider.
            serviceProvider.ProcessData("SetLicensingInfo", licObj, false, "Main", false);

            LANDETROLog.LogInfo("Starting functional check thread...");

            //start a thread for functionality
            threadDelegate = new ThreadStart(CheckForUnusualErrors);
            // The watchdog thread starts after the manager is created, so its hang and license
            // checks have a manager to work with from the first pass.
            workerThread = new Thread(threadDelegate);
            workerThread.Start();


            // The null test means the sync engine is created and started at most once per service
            // instance.
            if (syncEngine == null)
            {
                syncEngine = new SyncEngine(serviceProvider);
                syncEngine.StartSyncEngine();
                LANDETROLog.LogInfo("Synchronizer started");
            }

            // Initial scan overview debug write to log 
            // The actual overiview collected with every five minute scanoredr stats aquisition
            long sourcesScanned = 0;
            long eventsProcessed = 0;
            long noiseEvents = 0;
            long criticalEvents = 0;
            // Called only so the current totals are written to the log; the returned values are
            // not used here.
            GetScanOverview(out sourcesScanned, out eventsProcessed, out noiseEvents, out criticalEvents);

            LANDETROLog.LogInfo("Startig checks scheduler");
            CheckScheduler.Instance.Start();

            LANDETROLog.LogInfo("Service initialization done, working set threshold {0}", WORKING_SET_LIMIT);
        }

        /// <summary>
        /// This function is called when this SelmProc Service stops.
        /// </summary>
        protected override void OnStop()
        {
            LANDETROLog.LogInfo("CLOSE DETECTED");

            // being consistent with the Config Server service
            this.closeDetected = true;

            LANDETROLog.LogInfo("stop checks scheduler");
            CheckScheduler.Instance.Stop();
            if (manager != null)
            {
                LANDETROLog.LogInfo("Closing timers..");

                // Tells the manager to stop taking up scan orders before its timers and listeners
                // are closed.
                manager.stopProcessingOrders = true;

                //shut down the maintenance timer
                manager.maintenenceTimer.Enabled = false;
                // Disabling and closing the maintenance timer before the save stops new elapsed
                // events from being raised while pending jobs are written.
                manager.maintenenceTimer.Close();

                manager.SavePendingMaintenanceJobs();

                // The syslog and SNMP listeners are stopped only if the manager reports they were
                // started.
                if (manager.syslogServerStarted)
                {
                    LANDETROLog.LogInfo("Closing syslog server...");

                    serviceProvider.ProcessData(typeof(SyslogStopServer).Name, "x", false, "Main-Close", false);//first param is going to be ignored
                }

                if (manager.snmpServerStarted)
                {
                    LANDETROLog.LogInfo("Closing snmmp server...");

                    serviceProvider.ProcessData("SNMPTrapsStopListening", null, false, "Main-Close", false);
                }

                LANDETROLog.LogInfo("Closing sql audit server...");

                serviceProvider.ProcessData("StopScan", null, false, "Main-Close", false);
            }

            LANDETROLog.LogInfo("Uninitializing sp..");
            // serviceProvider is created in the constructor, so it is present even when OnStart
            // stopped early.
            if (serviceProvider != null)
                serviceProvider.UnInitialize(null);

            LANDETROLog.LogInfo("Stopping logic processor.");
            LogicProcessor.StopProcessing();//stop the engine scheduller

            LANDETROLog.LogInfo("Setting last service activity date..");
            // Records the time of shutdown in the configuration as the last service activity.
            ConfigMgr.LastServiceActivity = DateTime.Now;

            //stop the monitor remoting server
            LANDETROLog.LogInfo("Stopping remoting server");
            // Stops the monitoring service that the constructor started.
            MonitorDataManager.StopWCFMonitoringService();//stop the monitor

            if (syncEngine != null)
            {
                LANDETROLog.LogInfo("Stopping sync engine");
                syncEngine.StopSyncEngine();
                LANDETROLog.LogInfo("Synchronizer stopped");
            }

            // Releases the handle obtained from the native Initialize in OnStart.
            Uninitialize(hLicense);
            LANDETROLog.LogInfo("Close done");
        }

        /// <summary>
        /// Alert on license - acts when the license is no more valid
        /// and
        /// send email about an expired license once a day, repeated weekly
        /// send email once a day about an expiring license during its last 5 days.
        /// </summary>
        public void AlertOnLicense(int level, selmcrmi.LicenseValidator.LicenseValidator licenseValidator)
        {
            // Chooses a subject and body for the given alert level, applies once-a-day and weekly
            // repeat rules kept in ServiceState.NagwareStateVars, and when a body results, sends
            // it as an HTML e-mail alert to the administrator user; any exception is logged and
            // swallowed.
            string emailSubject = "";
            string emailBody = "";
            StringBuilder sbAlertCmd;
            
            long sourcesScanned = 0;
            long eventsProcessed = 0;
            long noiseEvents = 0;
            long criticalEvents = 0;

            try
            {
                ResStrings res = new ResStrings();
                // This local shadows the currentLicense field, so the suspect-key text uses a
                // freshly created Licensing object.
                Licensing currentLicense = new Licensing();
                res.SetModule("alerter");
                sbAlertCmd = new StringBuilder();

                switch (level)
                {
                    case ALERT_SUSPECT_KEY:
                        {
                            emailSubject = "LANDETRO EventsManager - invalid license detected";
                            emailBody = System.IO.File.ReadAllText(Config.GeneralFolder + "\\LicenceSuspectMail.html");
                            // The template gets the days left of a 30-day grace period: a key last
                            // valid 12 days ago gives 30 - 12 = 18.
                            emailBody = string.Format(emailBody, 30 - (int)(DateTime.UtcNow - currentLicense.LastValidDate).Days);

                            break;
                        }
                    case ALERT_INVALID_KEY:
                        {
                            // An invalid-key alert has no repeat limit and is sent every time this
                            // level is passed in.
                            emailSubject = res.GetString("IDS_NAGWARE_INVALID_LIC_EMAIL_SUBJECT");
                            emailBody = res.GetString("IDS_NAGWARE_INVALID_LIC_EMAIL_BODY");

                            break;
                        }
                    case ALERT_KEY_NOT_EXPIRED:
                        {
                            // Only the last five days count: with 30 evaluation days and 27
                            // passed, 3 days remain and a warning is prepared.
                            if (licenseValidator.EvaluationDays - licenseValidator.DaysPassed <= 5)
                            {
                                // Comparing dates only limits this warning to one e-mail per
                                // calendar day.
                                if (ServiceState.NagwareStateVars.LastNagwareEmailDate.Date < DateTime.Now.Date)
                                {
                                    string emailSubjectBeginning = res.GetString("IDS_NAGWARE_BEFORE_EMAIL_SUBJECT");
                                    string emailBodyBeginning = res.GetString("IDS_NAGWARE_BEFORE_EMAIL_BODY");

                                    emailSubject = string.Format(emailSubjectBeginning, licenseValidator.EvaluationDays - licenseValidator.DaysPassed);

                                    GetScanOverview(out sourcesScanned, out eventsProcessed, out noiseEvents, out criticalEvents);
                                    emailBody = string.Format(emailBodyBeginning, licenseValidator.EvaluationDays - licenseValidator.DaysPassed, sourcesScanned, eventsProcessed, criticalEvents, noiseEvents);

                                    // Recording the date and state here drives both the daily
                                    // limit and the first expired-key e-mail below.
                                    ServiceState.NagwareStateVars.LastNagwareEmailDate = DateTime.Now;
                                    ServiceState.NagwareStateVars.LastLicenseState = ALERT_KEY_NOT_EXPIRED;
                                }
                                else
                                {
                                    LANDETROLog.LogInfo("Key Not Expired email already sent on {0} at {1}", ServiceState.NagwareStateVars.LastNagwareEmailDate.ToLongDateString(), ServiceState.NagwareStateVars.LastNagwareEmailDate.ToShortTimeString());

                                    return;
                                }
                            }

                            // With more than five days left, emailBody stays empty and nothing is
                            // sent.
                            break;
                        }
                    case ALERT_KEY_EXPIRED:
                        {
                            // Time since the evaluation ended: 35 days passed with 30 evaluation
                            // days gives 5 days, or 120 hours, so the date 5 days ago is the date
                            // the key expired.
                            TimeSpan timeUsing = new TimeSpan ((licenseValidator.DaysPassed - licenseValidator.EvaluationDays) * 24, 0, 0);

                            if (ServiceState.NagwareStateVars.LastNagwareEmailDate.Date < DateTime.Now.Date)
                            {
                                // Measured from midnight of the last e-mail day, so an e-mail sent
                                // any time on one day and a check at 10:00 seven days later gives
                                // Days = 7.
                                TimeSpan tsLastLicenseDelay = DateTime.Now - ServiceState.NagwareStateVars.LastNagwareEmailDate.Date;

                                LANDETROLog.LogInfo("Key Expired mail sent on {0} at {1}, days {2}, {3}", ServiceState.NagwareStateVars.LastNagwareEmailDate.ToLongDateString(), ServiceState.NagwareStateVars.LastNagwareEmailDate.ToShortTimeString(), tsLastLicenseDelay.Days.ToString(), tsLastLicenseDelay.Days % 7);

                                // Sent on the first expiry after a not-expired warning, then only
                                // when the days since the last e-mail are a multiple of 7; any
                                // other stored state leaves the body empty, so nothing is sent.
                                if (ServiceState.NagwareStateVars.LastLicenseState == ALERT_KEY_NOT_EXPIRED ||
                                    ((ServiceState.NagwareStateVars.LastLicenseState == ALERT_KEY_EXPIRED) && ((tsLastLicenseDelay.Days % 7) == 0)))
                                {
                                    string emailSubjectBeginning = res.GetString("IDS_NAGWARE_AFTER_EMAIL_SUBJECT");
                                    string emailBodyBeginning = res.GetString("IDS_NAGWARE_AFTER_EMAIL_BODY");

                                    emailSubject = string.Format(emailSubjectBeginning, (DateTime.Now - timeUsing).ToLongDateString());
                                    GetScanOverview(out sourcesScanned, out eventsProcessed, out noiseEvents, out criticalEvents);
                                    emailBody = string.Format(emailBodyBeginning, ((DateTime.Now.Date - timeUsing).ToLongDateString()), sourcesScanned, eventsProcessed, criticalEvents, noiseEvents);

                                    ServiceState.NagwareStateVars.LastNagwareEmailDate = DateTime.Now;
                                    ServiceState.NagwareStateVars.LastLicenseState = ALERT_KEY_EXPIRED;
                                }
                            }
                            else
                            {
                                LANDETROLog.LogInfo("Key Expired email already sent on {0} at {1}", ServiceState.NagwareStateVars.LastNagwareEmailDate.ToLongDateString(), ServiceState.NagwareStateVars.LastNagwareEmailDate.ToShortTimeString());

                                return;
                            }

                            break;
                        }
                    // The trial levels and any other value return without sending anything.
                    default:
                        return;
                }

                
                // An empty body means no e-mail is due, so no alert command is built.
                if (emailBody.Length > 0)
                {
                    sbAlertCmd.Append("<alert type=\"email\">\n");

                    selmcrmi.UsersSettings.UsersManager um = new selmcrmi.UsersSettings.UsersManager();
                    // The single recipient is the user named as administrator in the users and
                    // groups settings; no groups are added.
                    selmcrmi.UsersSettings.User selectedUser = um.GetUserByName (NSESMSettings.NSAdvancedSettings.NSUsersAndGroups.O_UsersAndGroups.EventsManagerAdministrator);
                    sbAlertCmd.Append("<users>" + selectedUser.Id.ToString() + "</users>\n");
                    sbAlertCmd.Append("<groups></groups>\n");

                    // CDATA sections keep markup in the subject and HTML body from being parsed as
                    // part of the alert XML.
                    sbAlertCmd.Append("<message_subject><![CDATA[" + emailSubject + "]]></message_subject>\n");
                    sbAlertCmd.Append("<body><![CDATA[" + emailBody + "]]></body>\n");
                    sbAlertCmd.Append("<send_html_email>true</send_html_email>\n");

                    sbAlertCmd.Append("</alert>");

                    // After the appends above the builder is never empty, so the command is always
                    // handed to the provider as a TextSendAlert.
                    if (sbAlertCmd.Length > 0)
                        serviceProvider.ProcessData("TextSendAlert", sbAlertCmd.ToString(), false, "Main", false);
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Exception on AoL {0}, {1}", ex.Message, ex.StackTrace != null ? ex.StackTrace : "");
            }
        }

        /// <summary>
        /// Gets scan overview - sources scanned, events processed, noise events and critical events
        /// </summary>
        public void GetScanOverview(out long sourcesScanned, out long eventsProcessed, out long noiseEvents, out long criticalEvents)
        {
            //initializations
            sourcesScanned = 0;
            // The outputs are zeroed first so a caller still gets zeros when reading the
            // statistics fails.
            eventsProcessed = 0;
            noiseEvents = 0;
            criticalEvents = 0;
            try
            {
                XMLStatisticsWriter xmlSerializer = new XMLStatisticsWriter(false);
                List<MonitorData.MachineStats> scanOverview = xmlSerializer.DeseralizeLogStats();
                //sum up all stats
                for (int i = 0; i < scanOverview.Count; i++)
                {
                    // Each deserialized MachineStats entry counts as one scanned source, and its
                    // message counts are added to the totals.
                    sourcesScanned++;
                    eventsProcessed += scanOverview[i].ScannedMessages;
                    noiseEvents += scanOverview[i].NoiseMessages;
                    criticalEvents += scanOverview[i].CriticalSecMessages;
                }
                LANDETROLog.LogInfo("Scan overview: sources scanned:{0}, events processed:{1}, noise events: {2}, critical events: {3}",
                               sourcesScanned, eventsProcessed, noiseEvents, criticalEvents);
            }
            catch (System.Exception ex)
            {
                // Only the message is logged; the outputs keep whatever was summed before the
                // failure.
                LANDETROLog.LogError("ERROR: error getting scan overview: {0}", ex.Message);
            }
        }        
    }

    /// <summary>
    /// the scheduling group
    /// </summary>
    public class ScheduleGroup
    {
        /// <summary>
        /// Polling interval of the group; the constructor sets -1 until a real interval is
        /// assigned.
        /// </summary>
        public int scanInterval;
        public bool realTimeScanning;
        /// <summary>
        /// Left at DateTime.MinValue by the constructor until a schedule sets it.
        /// </summary>
        public DateTime nextScan;
        public Hashtable scanOrders;			//XMLScanSource is the content, machine ID is the key
        public Hashtable scanW3COrders;			//XMLScanSource is the content, machine ID is the key
        public bool groupReset;
        public selmcrmi.ComputersSettings.ComputerGroupInfo computerGroup;  //used on polling only, belongs to the logic machine
        public Hashtable computersToMonitor;			//ComputerManagementSettings is the key, machine ID is the key
        public ScheduleGroup()
        {
            this.groupReset = false;
            // -1 marks the interval as not yet set; the hashtables are created empty so callers
            // can add orders and computers without null checks, while computerGroup stays null
            // until assigned.
            this.scanInterval = -1;
            this.scanOrders = new Hashtable();
            this.scanW3COrders = new Hashtable();
            this.computersToMonitor = new Hashtable();
            this.realTimeScanning = false;
        }
    }
}
