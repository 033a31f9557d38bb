namespace CalvaTro
{
    using System;
    using Logger;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Threading;
    using System.Runtime.InteropServices;

    using CalvaTro.Exceptions;
    using CalvaTro.UI;
    using System.Resources;
    using System.Diagnostics;
    using System.Xml;
    using selmcrmi.UsersSettings;

    /// <summary>
    /// This class handles the lifetime of an application.
    /// </summary>
    public class FormApplication<TProductInfo>
        where TProductInfo : IProductInformation, new()
    {
        #region declarations

        private TProductInfo productInformation;
        private Controller frameworkController;
        private bool checkForNewerBuilds;
        private Size minMainFormSize;
        private Size mainFormSize;
        private Icon mainFormIcon;
        private ResourceManager resourceManager;
        private FrmMain mainForm;
        private Form splashScreen;

        /// <summary>
        /// Static so the mutex stays referenced, and this process keeps ownership, for as long as
        /// the process runs.
        /// </summary>
        private static Mutex onlyOneInstance;

        Exception initializationError;
        IAppInitializer applicationInitializer;

        #endregion

        /// <summary>
        /// Same as passing true: a second copy brings the running one forward before throwing.
        /// </summary>
        public FormApplication()
        {
            this.Initialize(true);
        }

        /// <summary>
        /// Initializes a new instance of the FormApplication class.
        /// </summary>
        /// <param name="bringExistingInstanceToFront"></param>
        public FormApplication(bool bringExistingInstanceToFront)
        {
            this.Initialize(bringExistingInstanceToFront);
        }

        /// <summary>
        /// Runs before any window exists. The exception mode and the text rendering default must
        /// both be set before the first control is created, or Windows Forms throws. The controller
        /// is built before the instance check, so a rejected second copy still constructs it.
        /// </summary>
        private void Initialize(bool bringExistingInstanceToFront)
        {
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

            // we must enable visual styles before any Control is loaded
            Application.EnableVisualStyles();
            // in order to embed the GDI plus channel into the host process.
            Application.SetCompatibleTextRenderingDefault(false);

            // instantiate product information data
            this.productInformation = new TProductInfo();
            
            // create an instance of the framework controller
            this.frameworkController = new Controller(this.productInformation);

            // Another process holds the mutex. The caller gets InstanceAlreadyRunningException
            // after the existing window has optionally been raised.
            if (!StartMutex(bringExistingInstanceToFront))
            {
                throw new InstanceAlreadyRunningException();
            }
        }

        /// <summary>
        /// UI-thread exceptions are only logged, and the message loop keeps running afterwards.
        /// </summary>
        void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            LANDETROLog.LogException(e.Exception);
        }

        /// <summary>
        /// Starts running the application.
        /// </summary>
        public void Run()
        {
            // The form must exist before the worker starts, because the controller receives it and
            // the menu is built through its menu strip. It must also exist before the splash
            // screen, which uses it as owner.
            this.CreateMainForm();

            // Add the FrmMain_Load event handler. This will be called when the main for is loaded.
            FrmMain.Load += FrmMain_Load;

            // The splash stays up through initialization. The Load handler hides it once
            // Application.Run shows the main form.
            this.ShowSplashScreen();

            // Go for the initialization in background thread;
            var thread = new Thread(InitializeThread);

            // Cleared before the worker starts so only this run's failure is reported.
            this.initializationError = null;

            // A background thread does not keep the process alive if startup is abandoned.
            thread.IsBackground = true;
            thread.Start();

            // Joining here would deadlock, because the worker Invokes onto this thread to build
            // the menu, so messages must keep being pumped. Polling every 100 ms also keeps the
            // splash screen painted.
            while (thread.IsAlive)
            {
                Thread.Sleep(100);
                Application.DoEvents();
            }

            // An exception on the worker thread cannot reach this thread by itself. The worker
            // stores it, and it is thrown again here before the message loop starts.
            if (this.initializationError != null)
            {
                throw this.initializationError;
            }

            // Check compatibility here, after the plugins are loaded and the active module is set.
            if (this.FrmMain != null)
            {
                this.FrmMain.CheckDLibDatabaseCompatibility();
            }

            // Blocks until the main form closes.
            Application.Run(this.MainForm);
        }

        #region startup mutex

        /// <summary>
        /// Machine-wide single-instance check keyed by process name. The Global\ prefix shares the
        /// name across all sessions, so one copy runs per machine. A renamed executable gets its
        /// own mutex.
        /// </summary>
        private bool StartMutex(bool bringExistingInstanceToFront)
        {
            var ms = new MutexSecurity();

            // S-1-1-0 is the Everyone SID. Full control lets copies started by other users or at
            // another elevation open the mutex.
            var fullControlAllowEveryone = new MutexAccessRule(new SecurityIdentifier("S-1-1-0"), MutexRights.FullControl, AccessControlType.Allow);

            ms.AddAccessRule(fullControlAllowEveryone);

            bool createdNew;

            // When createdNew is true this thread already owns the mutex, and an owner may acquire
            // it again, so the zero-timeout wait succeeds. If another process created it, initial
            // ownership is not granted, and the wait fails at once while that process holds it.
            onlyOneInstance = new Mutex(true, @"Global\" + Process.GetCurrentProcess().ProcessName, out createdNew, ms);
            if (onlyOneInstance.WaitOne(0, false))
            {
                GC.KeepAlive(onlyOneInstance);
                return true;
            }

            if (bringExistingInstanceToFront)
            {
                this.BringMainAppWindowToFront();
            }

            return false;
        }

        /// <summary>
        /// Brings the main app window to the front.
        /// </summary>
        /// <returns>True if the main app window was found; otherwise false.</returns>
        public bool BringMainAppWindowToFront()
        {
            // Matches only a top-level window whose title equals the product name exactly.
            IntPtr hWnd = ApiUtils.FindWindow(null, this.productInformation.Name);
            if (hWnd != IntPtr.Zero)
            {
                ApiUtils.WINDOWPLACEMENT wPlacementInfo = new ApiUtils.WINDOWPLACEMENT();
                // Win32 requires length to be set to the struct size before GetWindowPlacement
                // fills it.
                wPlacementInfo.length = Marshal.SizeOf(wPlacementInfo);
                ApiUtils.GetWindowPlacement(hWnd, ref wPlacementInfo);

                // Any state other than normal, minimized included, is restored first so the window
                // is visible when brought forward.
                if (wPlacementInfo.showCmd != ApiUtils.SW_NORMAL)
                {
                    wPlacementInfo.showCmd = ApiUtils.SW_RESTORE;
                    ApiUtils.SetWindowPlacement(hWnd, ref wPlacementInfo);
                }

                ApiUtils.SetForegroundWindow(hWnd);

                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Handles FrmMain_Load event.
        /// </summary>
        private void FrmMain_Load(object sender, EventArgs e)
        {
            // Preloading runs on the UI thread during Load, so the splash is hidden only after it
            // finishes.
            this.CacheLibraries();
            this.HideSplashScreen();
        }

        /// <summary>
        /// Worker entry point. The failure is kept for Run instead of escaping the thread, where it
        /// would end the process.
        /// </summary>
        void InitializeThread()
        {
            try
            {
                this.Initialize();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Application failed to initialize.");
                this.initializationError = ex;
            }
        }

        /// <summary>
        /// Preloads the dlls specified in the framework 
        /// config file.
        /// </summary>
        private void CacheLibraries()
        {
            LANDETROLog.LogInfo(">>");
            try
            {
                // A missing file means nothing is preloaded, and this is not an error.
                string configFile = productInformation.DataPath + "\\toolcfg_frameworkConfig.xml";

                if (File.Exists(configFile))
                {
                    XmlDocument configFileContent = new XmlDocument();
                    // External DTDs and entities are not fetched while loading.
                    configFileContent.XmlResolver = null;
                    configFileContent.Load(configFile);

                    // Selects every dll element under any Preload element. Its text goes to
                    // InitLibCahe as written.
                    XmlNodeList dllsList = configFileContent.SelectNodes("//Preload/dll");

                    foreach (XmlNode dll in dllsList)
                    {
                        ApiUtils.InitLibCahe(dll.InnerText);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The first failure ends the remaining preloads. It is only logged, and startup
                // carries on.
                LANDETROLog.LogInfo("Exception in CacheLibraries: " + ex.Message);
            }
            LANDETROLog.LogInfo("<<");
        }

        private string GetEsmAdministratorName()
        {
            return NSESMSettings.NSAdvancedSettings.NSUsersAndGroups.O_UsersAndGroups.EventsManagerAdministrator;
        }

        /// <summary>
        /// Instantiate the MainForm.
        /// </summary>
        private void CreateMainForm()
        {
            //main form is instantiated here to provide close than possible form load time
            FrmMain mainFormInstance = new FrmMain(this.frameworkController);

            UsersManager userManager = new UsersManager();
            // If no user matches the signed-in id, the title falls back to the product name alone.
            User user = userManager.GetUserById(selmcrmi.Authentication.AuthenticationSettings.UserId);

            if (!this.MainFormSize.IsEmpty)
            {
                mainFormInstance.Size = this.MainFormSize;
            }

            if (!this.MinMainFormSize.IsEmpty)
            {
                mainFormInstance.MinimumSize = this.MinMainFormSize;
            }

            mainFormInstance.Icon = this.mainFormIcon;

            if (user != null)
            {
                // A user named "admin" and a product named "Console" give "admin - Console".
                mainFormInstance.Text = string.Format("{0} - {1}", user.Name, productInformation.Name);
            }
            else
            {
                mainFormInstance.Text = productInformation.Name;
            }

            //calling this from constructor cause the app to crash
            this.FrmMain = mainFormInstance;

            // The flag is read only here, so CheckForNewerBuilds has to be set before Run.
            if (this.checkForNewerBuilds)
            {
                mainFormInstance.CheckForNewerBuilds(this.productInformation);
            }
        }

        /// <summary>
        /// Initializes the framework controller and the main menu.
        /// </summary>
        private void Initialize()
        {
            // Runs on the worker thread. A false result becomes FailedToInitializeException, which
            // Run throws on the UI thread. ResourceManager and ApplicationInitializer must be set
            // before Run.
            if (!this.frameworkController.Initialize(FrmMain, resourceManager, this.applicationInitializer))
            {
                throw new FailedToInitializeException();
            }
            // The menu must be initialized in the same thread belong to it (main form thread).
            FrmMain.MainMenuStrip.Invoke(new MenuInitialize(InitializeMenu));
        }

        delegate void MenuInitialize();
        /// <summary>
        /// Invoked synchronously from the worker. It completes only because Run keeps pumping
        /// messages while it waits.
        /// </summary>
        void InitializeMenu()
        {
            LANDETROLog.LogInfo("Loading main menu...");
            this.frameworkController.BuildMainMenu();
        }

        /// <summary>
        /// Gets a value that indicates if the current user has admin privileges.
        /// </summary>
        public bool HasAdminPrivileges
        {
            // Under UAC a non-elevated process gets false even when the user belongs to
            // Administrators.
            get
            {
                using (System.Security.Principal.WindowsIdentity user = System.Security.Principal.WindowsIdentity.GetCurrent())
                {
                    System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(user);

                    return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates if the application should check for the newer builds.
        /// </summary>
        public bool CheckForNewerBuilds
        {
            get
            {
                return checkForNewerBuilds;
            }
            set
            {
                checkForNewerBuilds = value;
            }
        }

        /// <summary>
        /// Shows the splash screen.
        /// </summary>
        public void ShowSplashScreen()
        {
            // Without a splash screen nothing is shown. Refresh paints it immediately, since no
            // message loop runs yet.
            if (SplashScreen != null)
            {
                // Owned by the main form so it stays above it.
                SplashScreen.Owner = this.FrmMain;
                SplashScreen.ShowInTaskbar = false;
                SplashScreen.StartPosition = FormStartPosition.CenterScreen;
                SplashScreen.Show();
                SplashScreen.Refresh();
            }
        }

        /// <summary>
        /// Hide the splash screen.
        /// </summary>
        public void HideSplashScreen()
        {
            if (SplashScreen != null)
            {
                // Hidden, not closed, so the form object is kept.
                SplashScreen.Hide();
            }
        }

        #region properties

        /// <summary>
        /// Gets or sets the main form.
        /// </summary>
        private FrmMain FrmMain
        {
            get { return this.mainForm; }
            set { this.mainForm = value; }
        }

        /// <summary>
        /// Gets the main form.
        /// </summary>
        public Form MainForm
        {
            get
            {
                return this.mainForm;
            }
        }

        /// <summary>
        /// Gets or sets the splash screen.
        /// </summary>
        public Form SplashScreen
        {
            get
            {
                return this.splashScreen;
            }
            set
            {
                this.splashScreen = value;
            }
        }

        /// <summary>
        /// Gets or sets the minimum size for the main form.
        /// </summary>
        public Size MinMainFormSize
        {
            get
            {
                return this.minMainFormSize;
            }
            set
            {
                this.minMainFormSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the size for the main form.
        /// </summary>
        public Size MainFormSize
        {
            get
            {
                return this.mainFormSize;
            }
            set
            {
                this.mainFormSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the main form icon.
        /// </summary>
        public Icon MainFormIcon
        {
            get
            {
                return this.mainFormIcon;
            }
            set
            {
                this.mainFormIcon = value;
            }
        }

        /// <summary>
        /// Gets or sets the resource manager.
        /// </summary>
        public ResourceManager ResourceManager
        {
            get
            {
                return this.resourceManager;
            }
            set
            {
                this.resourceManager = value;
            }
        }

        /// <summary>
        /// Gets or sets the application initializer.
        /// </summary>
        public IAppInitializer ApplicationInitializer
        {
            // Write-only. It must be set before Run, because the worker hands it to the
            // controller.
            set
            {
                this.applicationInitializer = value;
            }
        }

        public IFramework Framework
        {
            get { return this.frameworkController; }
        }


        #endregion
    }
}
