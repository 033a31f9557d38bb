/*
 * Hosts the application's pages and status bar, and shows one bottom note bar for notices. The
 * controller passed to the constructor backs every check here. The update check asks the
 * controller's services manager for the update service, subscribes to its build callback, and
 * compares the reported build with the running build and the highest installed cumulative patch.
 * The data library check runs a dependency query against the server. Both checks report through
 * the controller's ShowBottomNoteBar, and the note's click action is kept in a field until the
 * next accepted note replaces it. On closing, other modules can veto through a request before
 * pages are unloaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CalvaTro.Data;
using CalvaTro.Services;
using UpdaterLib;
using Updater;
using DLibCommon;
using selmcrmi;
using Logger;
using DLibConnector;
using CalvaTro.UI_Controls;
using CalvaTro.UI.ToolStrips;


namespace CalvaTro.UI
{
	/// <summary>
	/// Main form of the application (MDI).
	/// </summary>
	internal class FrmMain : Form
	{
       
        /// <summary>
        /// Set by CheckForNewerBuilds and read later by the build callback and by
        /// DownloadNewerBuild, so both depend on that call having run first.
        /// </summary>
        private IProductInformation productInformation;
        
        /// <summary>
        /// Supplied by the constructor and used for services, strings, notes, requests, page
        /// unloading and initialization.
        /// </summary>
        Controller frameworkController;
        /// <summary>
        /// Installed patches loaded in the build callback; replaced on every callback that reports
        /// no error.
        /// </summary>
        List<UpdatePackage> updateHistory;

        //Event handlers
        EventHandler bottomNoteEventHandler;
        
        
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip mainMenuStrip;
        internal PagesControl pagesControl;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private BottomNote bottomNote;
        /// <summary>
        /// Second status text area, written by SetStatusEx when the section is 1.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelEx;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelSaveImage;

		public FrmMain(Controller controler)
		{
			// Controls are built before the controller is stored; nothing in InitializeComponent
			// reads the controller.
			InitializeComponent();
			frameworkController = controler;
		}
		
		#region Event handlers
		
		/// <summary>
		/// Form Load event.
		/// </summary>
        private void FrmMain_Load(object sender, EventArgs e)
        {
            mainMenuStrip.Renderer = new MenuStripRenderer();

            // The pages control passes selection on to its active page if it has one.
            pagesControl.OnSelect();
        }

        public void SelectPage(string pageId)
        {
            this.pagesControl.SelectPage(pageId);
        }

			/// <summary>
		/// Sets the text for main status area.
		/// </summary>
		/// <param name="text">Text to display.</param>
		public void SetStatus(string text, int progress, bool marquee)
		{
			// Any call shows the status strip; a progress of -1 hides the bar and a null text
			// hides the main label.
			statusStrip.Visible = true;
			toolStripProgressBar.Visible = (progress != -1);

			toolStripStatusLabel.Visible = (text != null);

			if (marquee)
				toolStripProgressBar.Style = ProgressBarStyle.Marquee;
			else
				toolStripProgressBar.Style = ProgressBarStyle.Continuous;

			// Out-of-range values are skipped, not clamped: with a range of 0 to 100, 150 leaves
			// the bar at its previous value while its style still changes.
			if (progress != -1 &&
				progress >= toolStripProgressBar.Minimum &&
				progress <= toolStripProgressBar.Maximum)
			{
				toolStripProgressBar.Value = progress;
			}

			// A null text keeps the last text in the now hidden label.
			if (text != null)
				toolStripStatusLabel.Text = text;
		}


        /// <summary>
        /// Splits the strip into two fixed-width labels; section 0 writes the main label, 1 the
        /// extra label, and any other value only redoes the layout.
        /// </summary>
        public void SetStatusEx(string text, byte section)
        {
            toolStripStatusLabel.Visible = true;
            toolStripStatusLabel.AutoSize = false;
            // Each label gets half of the form width minus the progress bar and 50 pixels, by
            // integer division: a 1000-wide form with a 100-wide bar gives (1000 - 100 - 50) / 2 =
            // 425 each.
            toolStripStatusLabel.Width = (this.Width - toolStripProgressBar.Width - 50) / 2;
            toolStripStatusLabel.BorderSides = (ToolStripStatusLabelBorderSides.Right);
            toolStripStatusLabelEx.Visible = true;
            toolStripStatusLabelEx.AutoSize = false;
            toolStripStatusLabelEx.Width = (this.Width - toolStripProgressBar.Width - 50) / 2;
            
            
            statusStrip.Visible = true;

            switch (section)
            {
                default:
                    break;
                case 0:
                    toolStripStatusLabel.Text = text;
                    break;
                case 1:
                    toolStripStatusLabelEx.Text = text;
                    break;
            }
        }

       
        public void SetStatusSaveImage(bool visible)
        {
            toolStripStatusLabelSaveImage.Visible = visible;
        }
        #endregion
        /// <summary>
        /// Checks only when a data library server is set; a failed dependency query shows an error
        /// note whose click action runs the query again to show its message.
        /// </summary>
        public void CheckDLibDatabaseCompatibility()
        {
            string errorMessage = string.Empty;

            if (DLibConnector.DLibAPI.Server != null)
            {
                if (!DLibConnector.DLibAPI.GetDependencies(DLibClient.ServerHost, out errorMessage))
                {
                    frameworkController.ShowBottomNoteBar(Properties.Resources.DLibIncopatibility, BottomNoteType.Error, DLibIncompatibilityExtraMessage);
                }
            }
        }

        
		/// <summary>
		/// Each call adds another subscription, and the callback removes one each time it runs; the
		/// product info is stored first so the callback can read it.
		/// </summary>
		public void CheckForNewerBuilds(IProductInformation productInfo)
		{
            productInformation = productInfo;
			CheckForUpdatesService checkForUpdatesService = (CheckForUpdatesService)frameworkController.ServicesManager.GetService(typeof(CheckForUpdatesService));
			checkForUpdatesService.BuildData += checkForUpdatesService_BuildData;
            checkForUpdatesService.GetBuildNumberAsync(productInfo.AutocheckId, productInfo.LanguageId, true);
        }
     
		/// <summary>
		/// Runs when the service reports a build number. An error skips every comparison, but the
		/// handler is still unsubscribed at the end.
		/// </summary>
		private void checkForUpdatesService_BuildData(int buildNumber, Exception error)
		{
            //maximum build number of installed patches
            string lastUpdate = "";
            if (error == null)
			{
                Operations op = new Operations();
                Branding branding = new Branding();
                UpdaterProcess up = new UpdaterProcess();
                AutoUpdateConfiguration autoUpdateConfiguration = new AutoUpdateConfiguration();
                // The loaded update configuration is passed with the product signature to read the
                // install history.
                autoUpdateConfiguration = op.LoadAutoUpdateConfiguration(Configuration.UpdateConfigFilePath);

                //list of installed patches
                updateHistory = new List<UpdatePackage>();

                LANDETROLog.LogInfo("Get all installed patches!");
                updateHistory = up.LoadUpdateHistory(branding.GetProperty("ProductSignature"), autoUpdateConfiguration);
                //calculat the maximum build number of the allready installed patches
                lastUpdate = GetLastUpdate(updateHistory);

                LANDETROLog.LogInfo("Compare buildNumber {0} to productInformation build number {1}", buildNumber, productInformation.BuildNumber);
                // A notice needs the reported build to exceed both the running build and the
                // highest installed cumulative patch: running 100, patch "120", reported 110 shows
                // nothing, because 110 > 120 fails.
                if (buildNumber > productInformation.BuildNumber)
                {
                   LANDETROLog.LogInfo("Compare buildNumber {0} to max installed patch build number {1}", buildNumber, lastUpdate);
               
                    // Compared as a number against the patch ID (no cumulative patch, or one that is
                    // not a number, leaves only the check above). Build 10000 against patch "9999"
                    // shows the notice; against "10000" it does not.
                    long lastBuild;
                    if (!long.TryParse(lastUpdate, out lastBuild) || buildNumber > lastBuild)
                    {
                    
                        // A localized string from the controller wins; a null or empty one falls
                        // back to the built-in resource.
                        string text = frameworkController.LoadString("DownloadNewerBuild");
                        if (string.IsNullOrEmpty(text))
                        {
                            text = Properties.Resources.DownloadNewerBuild;
                        }
                        
                        // Clicking the note opens the download location through
                        // DownloadNewerBuild.
                        frameworkController.ShowBottomNoteBar(text, BottomNoteType.Information, DownloadNewerBuild);
                    }
                }
			}

            // The service is fetched again here instead of being kept from CheckForNewerBuilds.
            CheckForUpdatesService checkForUpdatesService = (CheckForUpdatesService)frameworkController.ServicesManager.GetService(typeof(CheckForUpdatesService));
            checkForUpdatesService.BuildData -= checkForUpdatesService_BuildData;
        }

        //functie pentru determinarea build number-ului maxim al update-urilor installate
        private string GetLastUpdate(List<UpdatePackage> updateHistory)
        {
            // Only cumulative patches count, and the highest PatchID in number order (a longer string
            // of digits first) wins.
            // Returns an empty string if no patch is cumulative. An exception, such as a null list
            // or a null PatchID, is logged, and the value found so far is returned.
            LANDETROLog.LogInfo("Get the max build number of the installed patches");
            string lastUpdate = "";
            try
            {
                foreach (UpdatePackage u in updateHistory)
                {
                    if (u.CumulativePatch)
                    {
                        // Checking length first puts plain digit strings in number order: "999"
                        // loses to "1000", and between equal lengths the string compare decides.
                        if (u.PatchID.Length > lastUpdate.Length || u.PatchID.Length == lastUpdate.Length && u.PatchID.CompareTo(lastUpdate) >= 0)
                            lastUpdate = u.PatchID;
                    }
                }
                if (lastUpdate == "")
                {
                    LANDETROLog.LogInfo("You have no cumulative patch installed!");
                }
                LANDETROLog.LogInfo("The max build number of the installed patches is: {0}", lastUpdate);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Getting the max build number for installed patches failed! {0}", ex.Message);
            }
            return lastUpdate;
        }

        /// <summary>
        /// Click action for the incompatibility note. It repeats the dependency query to get its
        /// message and shows it in a warning box titled with the branding's long product name. If
        /// the server is gone or the query now passes, nothing is shown.
        /// </summary>
        private void DLibIncompatibilityExtraMessage(object sender, EventArgs e)
        {
            string errorMessage = string.Empty;
        
            if (DLibConnector.DLibAPI.Server != null)
            {
                if (!DLibConnector.DLibAPI.GetDependencies(DLibClient.ServerHost, out errorMessage))
                {
                    MessageBox.Show(errorMessage, new Branding().GetProperty("ProductNameLong"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
        }

        private void DownloadNewerBuild(object sender, EventArgs e)
		{
            // Opens the stored product's download location through the shell; productInformation
            // must have been set by CheckForNewerBuilds.
            Process.Start(productInformation.DownloadLocation);            
      	}

        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // send a request to all modules that listens to "idSecurityScanner" and wait for response
            object key = frameworkController.SendRequest("FrmMain", "idSecurityScanner", "CanClose", false, false);

            // Only a boolean false cancels; a null reply or any other type lets closing go ahead.
            if (key != null && key is Boolean)
            {
                if (!((bool)key))
                {
                    LANDETROLog.LogInfo("Cancel close");
                    e.Cancel = true;
                    return;
                }
            }
            

            LANDETROLog.LogInfo("Unloading pages...");

            // Pages unload only once no module has vetoed the close.
            frameworkController.UnloadPages();

            LANDETROLog.LogInfo("Unloading done.");
        }

        /// <summary>
        /// Initialization runs after the form is first shown, and is skipped when the controller
        /// has no initializer.
        /// </summary>
        private void FrmMain_Shown(object sender, EventArgs e)
        {
            if (frameworkController.AppInitializer != null)
                frameworkController.AppInitializer.RunInitialization(frameworkController);
        }

        #region Bottom note bar
        internal void ShowBottomNoteBar(string text, BottomNoteType type, EventHandler handler)
        {
            // Empty text hides the bar but keeps its current type, so a hidden error still blocks
            // later weaker notes until HideBottomNoteBar or the close button resets the type.
            if (text.Length == 0)
            {
                bottomNote.Visible = false;
                return;
            }

            // don't overwrite important notes with weaker ones
            if (bottomNote.Type == BottomNoteType.Error && type != BottomNoteType.Error)
                return;
            // A warning blocks information notes; a note of the same or a higher level replaces
            // the current one, so an error replaces a warning.
            if (bottomNote.Type == BottomNoteType.Warning && type != BottomNoteType.Error && type != BottomNoteType.Warning)
                return;

            bottomNote.Visible = true;
            bottomNote.NoteText = text;
            bottomNote.Type = type;
            
            // The handler belongs only to the current note; a note without one makes the bar
            // unclickable and drops the previous action.
            if (handler != null)
            {
                bottomNoteEventHandler = handler;
                
                bottomNote.IsClickable = true;
            }
            else
            {
                bottomNoteEventHandler = null;

                bottomNote.IsClickable = false;
            }
        }

        /// <summary>
        /// Resetting the type to Information lets any later note show again.
        /// </summary>
        internal void HideBottomNoteBar()
        {
            bottomNote.Visible = false;
            bottomNote.Type = BottomNoteType.Information;
        }

        /// <summary>
        /// A hidden bar reports empty text and Information, whatever it last held.
        /// </summary>
        internal void GetBottomNoteBarInfo(out bool Visible, out string Text, out BottomNoteType Type)
        {
            Text = "";
            Type = BottomNoteType.Information;
            
            Visible = bottomNote.Visible;
            
            if (Visible)
            {
                Text = bottomNote.NoteText;
                Type = bottomNote.Type;
            }
        }

        private void bottomNote_Close(object sender, EventArgs e)
        {
            bottomNote.Visible = false;
            bottomNote.Type = BottomNoteType.Information;
        }

        /// <summary>
        /// Forwards the bar's click to the action stored by the last note that ShowBottomNoteBar
        /// accepted.
        /// </summary>
        private void bottomNote_Click(object sender, EventArgs e)
        {
            if (bottomNoteEventHandler != null)
                bottomNoteEventHandler(sender, e);
        }
        #endregion

        private void toolbarCTP_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

		#region Windows Forms Designer generated code

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are disposed only on an explicit dispose, not on the finalizer
			// path.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelSaveImage = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabelEx = new System.Windows.Forms.ToolStripStatusLabel();
            this.pagesControl = new CalvaTro.UI.PagesControl();
            this.bottomNote = new CalvaTro.UI_Controls.BottomNote();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenuStrip
            // 
            resources.ApplyResources(this.mainMenuStrip, "mainMenuStrip");
            this.mainMenuStrip.Name = "mainMenuStrip";
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelSaveImage,
            this.toolStripStatusLabel,
            this.toolStripProgressBar,
            this.toolStripStatusLabelEx});
            this.statusStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Name = "statusStrip";
            // 
            // toolStripStatusLabelSaveImage
            // 
            this.toolStripStatusLabelSaveImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripStatusLabelSaveImage.Image = CalvaTro.Properties.Resources._13_16x16_16m;
            this.toolStripStatusLabelSaveImage.Name = "toolStripStatusLabelSaveImage";
            resources.ApplyResources(this.toolStripStatusLabelSaveImage, "toolStripStatusLabelSaveImage");
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            resources.ApplyResources(this.toolStripStatusLabel, "toolStripStatusLabel");
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            resources.ApplyResources(this.toolStripProgressBar, "toolStripProgressBar");
            this.toolStripProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.toolStripProgressBar.Value = 60;
            // 
            // toolStripStatusLabelEx
            // 
            this.toolStripStatusLabelEx.Name = "toolStripStatusLabelEx";
            resources.ApplyResources(this.toolStripStatusLabelEx, "toolStripStatusLabelEx");
            // 
            // pagesControl
            // 
            this.pagesControl.BackColor = System.Drawing.Color.White;
            this.pagesControl.Caption = null;
            resources.ApplyResources(this.pagesControl, "pagesControl");
            this.pagesControl.Framework = null;
            this.pagesControl.Icon = null;
            this.pagesControl.ID = null;
            this.pagesControl.MainPageCaption = null;
            this.pagesControl.MainPageId = null;
            this.pagesControl.Name = "pagesControl";
            this.pagesControl.SplitterPosition = -1;
            this.pagesControl.ToolTipText = "";
            // 
            // bottomNote
            // 
            this.bottomNote.BackColor = System.Drawing.SystemColors.Info;
            this.bottomNote.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.bottomNote.Cursor = System.Windows.Forms.Cursors.Arrow;
            resources.ApplyResources(this.bottomNote, "bottomNote");
            this.bottomNote.IsClickable = false;
            this.bottomNote.Name = "bottomNote";
            this.bottomNote.Type = BottomNoteType.Information;
            this.bottomNote.ClickAction += new System.EventHandler(this.bottomNote_Click);
            this.bottomNote.Close += new System.EventHandler(this.bottomNote_Close);
            // 
            // FrmMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pagesControl);
            this.Controls.Add(this.mainMenuStrip);
            this.Controls.Add(this.bottomNote);
            this.Controls.Add(this.statusStrip);
            this.DoubleBuffered = true;
            this.MainMenuStrip = this.mainMenuStrip;
            this.Name = "FrmMain";
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.Shown += new System.EventHandler(this.FrmMain_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain_FormClosing);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
