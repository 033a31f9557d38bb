/*
 * Loads the auto-update settings from a configuration file into the page's check boxes, radio
 * buttons, interval combo and proxy fields, and writes them back when the host page saves.
 * DConfig_Load fills the controls from one AutoUpdateConfiguration object and then clears IsDirty.
 * The change handlers mark the page dirty and enable or disable the dependent controls.
 * DConfig_ValidateData, the page's validation handler, checks the proxy port, and DConfig_SaveData
 * copies the control values into that same object and saves it. The "Update Now" button starts an
 * external viewer process on a BackgroundWorker and sets NewUpdates once it ends without error.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using selmcrmi;
using selmcrmi.UsersSettings;
using CalvaTro;
using CommonUtils;
using CommonUtils.PropertyPage;
using UpdaterLib;
using System.IO;
using System.Reflection;
using System.Linq;
using Logger;

namespace ConfigUpdater
{
    public partial class DConfig : PropertyPageBase
    {
        /// <summary>
        /// Set to true only by bwRunUpdater_RunWorkerCompleted after a run with no error; nothing
        /// in this class sets it back to false.
        /// </summary>
        public bool NewUpdates = false;
        /// <summary>
        /// Shared by Load, the interval handler and SaveData; it stays null until DConfig_Load has
        /// run.
        /// </summary>
        private AutoUpdateConfiguration updateConfiguration;
        private Operations commonOp;
       

        public DConfig ()
        {
            InitializeComponent ();
        }
        
        private void DConfig_Load(object sender, EventArgs e)
        {   
            commonOp = new Operations ();
            updateConfiguration = new AutoUpdateConfiguration ();
            // The loaded object replaces the instance created just above.
            updateConfiguration = commonOp.LoadAutoUpdateConfiguration (Configuration.UpdateConfigFilePath);
            
            // Only these two intervals are mapped; any other value leaves the combo at whatever
            // selection it already had.
            switch (updateConfiguration.Interval)
            {
                case AutoUpdateConfiguration.UpdateInterval.once_a_day:
                    this.cbUpdatePeriod.SelectedIndex = 0;
                    break;
                case AutoUpdateConfiguration.UpdateInterval.once_a_week:
                    this.cbUpdatePeriod.SelectedIndex = 1;
                    break;
            }
            
            this.ckCheckForUpdates.Checked = updateConfiguration.CheckUpdatesAutomatically;
            if (!this.ckCheckForUpdates.Checked)
            {
                this.pnlControls.Enabled = false;
            }
            
            this.rbUpdAutomatically.Checked = updateConfiguration.InstallUpdatesAutomatically;
            // Both radio buttons come from one flag, so after loading exactly one of them is
            // checked.
            this.rbUpdNotify.Checked = !(updateConfiguration.InstallUpdatesAutomatically) ;
            this.ckSendAlerts.Checked = updateConfiguration.SendAlertsToAdministrator;
            this.ckShowMsgs.Checked = updateConfiguration.ShowMessagesInTheApplication;
            this.cbUpdatePeriod.Enabled = updateConfiguration.CheckUpdatesAutomatically;

            
            this.checkBoxUseProxy.Checked = updateConfiguration.UseProxy;
            this.groupBoxSettings.Enabled = updateConfiguration.UseProxy;
            // A chained assignment: the one flag sets the check box and also enables both
            // credential text boxes.
            this.checkBoxProxyAuth.Checked = this.textBoxUserName.Enabled = this.textBoxPassword.Enabled = updateConfiguration.ProxyAuthentication;
            
            // Host and port are copied only when a proxy is in use; otherwise the text boxes keep
            // their designer text.
            if (updateConfiguration.UseProxy)
            {
                this.textBoxAddress.Text = updateConfiguration.ProxyHost;
                this.textBoxPort.Text = updateConfiguration.ProxyPort.ToString();        
            }
            
            if (updateConfiguration.ProxyAuthentication)
            {
                // Credentials are stored encrypted and decrypted only for display; SaveData
                // encrypts them again before writing.
                this.textBoxUserName.Text = EncryptionModule.Encrypter.Decrypt( updateConfiguration.ProxyUserName);
                this.textBoxPassword.Text = EncryptionModule.Encrypter.Decrypt ( updateConfiguration.ProxyPassword);          
            }
            
            this.btUpdate.Text = "Update Now";
            
            // The designer also wires this handler, so from here on it runs twice per change; both
            // runs assign the same interval.
            this.cbUpdatePeriod.SelectedIndexChanged += new EventHandler (cbUpdatePeriod_SelectedIndexChanged);
            
            // Setting the controls above fires their CheckedChanged and TextChanged handlers,
            // which set IsDirty; this reset keeps a freshly loaded page clean.
            this.IsDirty = false;
        }

        private void DConfig_SaveData(bool isNew, PropertyPageBase sender)
        {
            updateConfiguration.InstallUpdatesAutomatically = this.rbUpdAutomatically.Checked;
            // OnlyNotify is written separately from InstallUpdatesAutomatically, using the other
            // radio button of the same pair.
            updateConfiguration.OnlyNotify = this.rbUpdNotify.Checked;
            updateConfiguration.ShowMessagesInTheApplication = this.ckShowMsgs.Checked;
            updateConfiguration.SendAlertsToAdministrator = this.ckSendAlerts.Checked;
            updateConfiguration.CheckUpdatesAutomatically = this.ckCheckForUpdates.Checked ;
            updateConfiguration.UseProxy = this.checkBoxUseProxy.Checked;
            updateConfiguration.ProxyAuthentication = this.checkBoxProxyAuth.Checked;
         
            // The notification fields are filled only when three conditions hold: alerts are on,
            // the administrator has a non-blank email address, and at least one mail server exists
            // with a non-empty key. Otherwise the values already in the file are kept.
            if( updateConfiguration.SendAlertsToAdministrator)
            {
                //get administrator's email
                UsersManager um = new UsersManager ();
                User user = um.GetUserByName (NSESMSettings.NSAdvancedSettings.NSUsersAndGroups.O_UsersAndGroups.EventsManagerAdministrator);
                                
                if( this.IsAccountConfigured (user) && NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers.O_Servers._DObj.Objs.Keys.Count>0 && !string.IsNullOrEmpty( NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers.O_Servers._DObj.Objs.Keys.First()))
                {
                    // Only the first server key is used, so which server is chosen depends on the
                    // order of that collection.
                    NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers.C_Server c_server=new NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers.C_Server(NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers.O_Servers._DObj.Objs.Keys.First());
                    updateConfiguration.UpdatesNotificationServerName = c_server.Name;
                    updateConfiguration.UpdatesNotificationServerPort = c_server.Port.ToString();
                    updateConfiguration.UpdatesNotificationEmailFrom = c_server.SenderEmail;
                    updateConfiguration.UpdatesNotificationSenderName = c_server.SenderDisplayName;
                    updateConfiguration.UpdatesNotificationEmailTo = user.EmailAddress;
                }
           
            }
                        
            // When the proxy is off, host, port and credentials are left untouched, so their
            // earlier values stay in the file.
            if (this.checkBoxUseProxy.Checked)
            {
                updateConfiguration.ProxyHost = this.textBoxAddress.Text;
                int port;
                
                // If parsing fails, the previous port is kept; for example, empty text leaves the
                // old value in place.
                if (Int32.TryParse (this.textBoxPort.Text, out port ))
                {
                    updateConfiguration.ProxyPort = port; 
                }
                
                if (updateConfiguration.ProxyAuthentication)
                {
                    // The user name is trimmed before encryption, but the password is stored
                    // exactly as typed.
                    updateConfiguration.ProxyUserName = EncryptionModule.Encrypter.Encrypt( this.textBoxUserName.Text.Trim() );
                    updateConfiguration.ProxyPassword = EncryptionModule.Encrypter.Encrypt (this.textBoxPassword.Text );  
                }
            }

            // The file is written before the audit entries, so an exception thrown here skips all
            // three log lines.
            commonOp.SaveAutoUpdateConfiguration (Configuration.UpdateConfigFilePath, updateConfiguration);
            
            if( this.ckCheckForUpdates.Checked)
            {
                    EventsManagerAudit.Audit.LogInfoDB (EventsManagerAudit.DB_LogOpGroup.Configuration, "Configuration - Options - AutoUpdate: on" );
            }
            else
            {
                    EventsManagerAudit.Audit.LogInfoDB (EventsManagerAudit.DB_LogOpGroup.Configuration, "Configuration - Options - AutoUpdate: off" );
            }
            
            EventsManagerAudit.Audit.LogInfoDB (EventsManagerAudit.DB_LogOpGroup.Configuration, "Configuration - Options - Update settings changed" );
        }
        
        /// <summary>
        /// Returns true only for a non-null user whose email address contains a non-whitespace
        /// character.
        /// </summary>
        private bool IsAccountConfigured( User user)
        {
            if( user!=null)
            {
                if ( user.EmailAddress.Trim().Length == 0 )
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            
            return false;
        }
        
        private bool DConfig_ValidateData()
        {
            return IsProxyPortValid();
        }
        
        /// <summary>
        /// Trims the port text in place, so the trimmed value is also what SaveData later parses.
        /// The port is checked only while the proxy check box is ticked.
        /// </summary>
        private bool IsProxyPortValid ()
        {
            this.textBoxPort.Text = this.textBoxPort.Text.Trim ();
                        
            if( this.checkBoxUseProxy.Checked == true)
            {
                try
                {
                    // Empty or non-numeric text throws a FormatException, and "99999999999" throws
                    // an OverflowException; the catch below handles both. "0" parses and is
                    // rejected by the check that follows.
                    int port = Convert.ToInt32 ( this.textBoxPort.Text);
                    
                    if( port <= 0 )
                    {
                        MsgBox.Show(Properties.Resources.InvalidPort , MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        this.textBoxPort.Focus ();

                        return false;
                    }
                }
                catch( Exception ex)
                {
                    MsgBox.Show(Properties.Resources.InvalidPort , MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    LANDETROLog.LogError ( @"Cannot validate port number: {0}" , ex.Message);
                    
                    this.textBoxPort.Focus ();

                    return false;
                }
            }
            
            return true;
        }
        
        /// <summary>
        /// IsReadOnly comes from PropertyPageBase; a read-only page shows the rights message
        /// instead of starting the updater.
        /// </summary>
        private bool CanRunUpdate ()
        {
            if( this.IsReadOnly )
            {
                MsgBox.Show(Properties.Resources.NotEnoughRights , MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Shared by the check boxes, radio buttons and text boxes that only need to mark the page
        /// dirty.
        /// </summary>
        private void OnChange(object sender, EventArgs e)
        {
            this.IsDirty = true;
        }

        /// <summary>
        /// Enables or disables the panel and the interval combo together with the check box.
        /// </summary>
        private void ckCheckForUpdates_CheckedChanged(object sender, EventArgs e)
        {
            this.IsDirty = true;
            
            if (ckCheckForUpdates.Checked)
            {
                this.pnlControls.Enabled = true;
            }
            else
            {
                this.pnlControls.Enabled = false ;
            }
            this.cbUpdatePeriod.Enabled = this.ckCheckForUpdates.Checked;
        }
        
        private void cbUpdatePeriod_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.IsDirty = true;
            
            // An index of -1, meaning nothing is selected, falls to the default and gives a daily
            // interval.
            switch (this.cbUpdatePeriod.SelectedIndex)
            {
                    case 0:
                        updateConfiguration.Interval = AutoUpdateConfiguration.UpdateInterval.once_a_day;
                        break;
                     case 1:
                        updateConfiguration.Interval = AutoUpdateConfiguration.UpdateInterval.once_a_week;
                        break;
                     default:
                        updateConfiguration.Interval = AutoUpdateConfiguration.UpdateInterval.once_a_day;
                        break;
            }
        }
        
        private void btUpdate_Click(object sender, EventArgs e)
        {
            // The question is asked first; because && short-circuits, the rights check runs only
            // after the user answers Yes.
            if ( (MsgBox.Show(Properties.Resources.UpdateQuestion , MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) && this.CanRunUpdate ()  )
            {
                this.RunWorker ();
                
                // This is logged once RunWorker returns, even when the worker was already busy and
                // no new run started.
                EventsManagerAudit.Audit.LogInfoDB (EventsManagerAudit.DB_LogOpGroup.Configuration, "Configuration - Options - Update Runned" );
            }
        }
        
        /// <summary>
        /// Public so it can be called from outside the page. The IsBusy guard prevents a second
        /// concurrent run, and the button stays disabled until RunWorkerCompleted restores it.
        /// </summary>
        public void RunWorker ()
        {
            EventsManagerAudit.AuditOperation.LogInfo("AutoUpdate : run Updater","" );
            
            if( !bwRunUpdater.IsBusy )
            {
                btUpdate.Text = "Updating...";
                btUpdate.Enabled = false;
                this.bwRunUpdater.RunWorkerAsync ();
            }
        }
        
        /// <summary>
        /// Runs on a worker thread and blocks until the viewer exits. Any exception, for example a
        /// missing executable, reaches RunWorkerCompleted through e.Error.
        /// </summary>
        private void bwRunUpdater_DoWork(object sender, DoWorkEventArgs e)
        {
            using (Process p = new Process ())
            {
                // Both executables are expected in the same directory as this assembly.
                string assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                
                p.StartInfo.FileName = assemblyDirectory + @"\ProcessOutputViewer.exe" ;
                // The viewer receives a window title, the path of Updater.exe and the updater's
                // own arguments /InstallNow /DisplayProgress, each quoted.
                p.StartInfo.Arguments = "/title:\"Auto Update\" /process:\"" + assemblyDirectory + @"\Updater.exe " +  "\" /arguments:\"/InstallNow /DisplayProgress\"";
                p.Start ();
                p.WaitForExit ();
            }
        }

        /// <summary>
        /// This runs back on the thread that started the worker. When DoWork threw, for example
        /// because the viewer could not start, its error is shown and NewUpdates is left unset.
        /// </summary>
        private void bwRunUpdater_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The button is restored before the error check, so it is re-enabled whether or not
            // the run failed.
            this.btUpdate.Text = "Update Now";
            this.btUpdate.Enabled = true;
                        
            if (e.Error != null)
            {
                MsgBox.Show(e.Error.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            this.NewUpdates = true;
        }

        /// <summary>
        /// Enables the proxy group only while the check box is ticked.
        /// </summary>
        private void checkBoxUseProxy_CheckedChanged(object sender, EventArgs e)
        {
            this.IsDirty = true;
            
            if (this.checkBoxUseProxy.Checked)
            {
                this.groupBoxSettings.Enabled = true;
            }
            else
            {
                this.groupBoxSettings.Enabled = false;
            }
        }

        /// <summary>
        /// Enables the user name and password boxes only while proxy authentication is ticked.
        /// </summary>
        private void checkBoxProxyAuth_CheckedChanged(object sender, EventArgs e)
        {
            this.IsDirty = true;
            
            if (this.checkBoxProxyAuth.Checked)
            {
                this.textBoxUserName.Enabled = true;
                this.textBoxPassword.Enabled = true;
            }
            else
            {
                this.textBoxUserName.Enabled = false;
                this.textBoxPassword.Enabled = false;
            }
        }

        /// <summary>
        /// Characters below 32, such as backspace and Ctrl+V, are let through. Any other character
        /// outside '0' to '9' is dropped with a beep. Text pasted from the context menu bypasses
        /// this handler, so IsProxyPortValid still checks the value.
        /// </summary>
        private void textBoxPort_KeyPress(object sender, KeyPressEventArgs e)
        {
            if( e.KeyChar > 31 )
            {
                if (e.KeyChar<'0' || e.KeyChar > '9')
                {
                    e.Handled = true;
                    MsgBox.MessageBeep (int.MaxValue);
                }
            }
        }
    }
}
