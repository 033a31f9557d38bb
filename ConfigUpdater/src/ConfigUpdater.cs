/*
 * Shows the auto-update history and the missing patches read from files, lets the user open the
 * update options dialog, and starts the updater when the user's rights allow it. The constructor
 * builds the designer controls, then Initialize loads the update configuration and fills both text
 * boxes through UpdateLists. Framework requests can later refresh those lists or start the
 * updater. userRights starts null and is only filled by OnSelect or by the "properties" and
 * "runUpdater" requests, so the rights checks in taskPadItem_Clicked and CanRunUpdate need one of
 * those calls first.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Reflection.Emit;
using System.Runtime;

using CalvaTro;
using CalvaTro.UI;

using selmcrmi.Common;
using CommonUtils;
using CommonUtils.Panels;
using UpdaterLib;
using Updater;

using EventsManagerAudit;
using Logger;

namespace ConfigUpdater
{
    [PagePart]
    public partial class ConfigUpdater : PageControl
    {

        #region Atributes

        /// <summary>
        /// Rights policy taken from the framework's shared object "loginUserRightsPolicy"; read by
        /// the options dialog and by CanRunUpdate.
        /// </summary>
        UserRightsPolicy userRights = null;

        /// <summary>
        /// Loaded once in Initialize; it supplies the product code and settings that
        /// UpdateHistoryList passes to the updater.
        /// </summary>
        AutoUpdateConfiguration updateConfiguration;
        Operations commonOp;

        List<UpdatePackage> updateHistory;

        List<UpdatePackage> updateInfo;
        /// <summary>
        /// Replaced with the result of LoadMissingUpdates on each UpdateMissingPatchesList call.
        /// </summary>
        List<UpdatePackage> updatesMissing;

        UpdaterProcess updater;
        #endregion

        public ConfigUpdater()
        {
            // Must come first, because Initialize positions and fills the controls it creates.
            InitializeComponent();
            contextMenuStrip.Renderer = new CalvaTro.UI.ToolStrips.ContextMenuStripRenderer();
            try
            {
                // A failure while loading the configuration or the lists is only logged, so the
                // page is still created, possibly with empty lists.
                Initialize();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError(ex.Message);
            }
        }

        public override void OnSelect()
        {
            base.Framework.SetStatusBar("", -1, false);
            // The rights are re-read on every selection, so later checks use the policy current at
            // that time.
            userRights = (UserRightsPolicy)Framework.GetSharedObject("loginUserRightsPolicy");
            AuditOperation.LogInfo("AutoUpdate : module selected", "");
            base.OnSelect();
        }

        public override object OnRequest(
          string senderId,
          string method,
          params object[] list
        )
        {
            // Only "select" requests whose first argument is a string are handled; anything else
            // is ignored, and the result is null in every case.
            if (method == "select" && list.Length > 0 && list[0] is string)
            {
                string currentAction = list[0] as string;
                if (currentAction == "show")
                {
                    AuditOperation.LogInfo("AutoUpdater : module selected ", "");
                }
                else if (currentAction.Equals("refresh"))
                {
                    // Re-reads both the history and the missing-updates files into the text boxes.
                    UpdateLists();
                }
                else if (currentAction == "properties")
                {
                    userRights = (UserRightsPolicy)Framework.GetSharedObject("loginUserRightsPolicy");
                }
                else if (currentAction == "runUpdater")
                {
                    AuditOperation.LogInfo("AutoUpdate : run Updater", "");

                    // The page may not have been selected yet, so the rights are fetched here, and
                    // the request goes through the same check and database audit as the link.
                    userRights = (UserRightsPolicy)Framework.GetSharedObject("loginUserRightsPolicy");
                    RunUpdate();
                }
            }

            return null;
        }

        private void taskPadItem_Clicked()
        {
            DConfig dialog = new DConfig();

            // Both low bits of the policy must be set to edit. For example, a policy of 1 gives 1,
            // so the dialog is read-only, while 7 gives 3, so it is editable.
            dialog.IsReadOnly = !((userRights.GetRightPolicy("Options.AutoUpdate") & 3) == 3);

            dialog.ShowDialog();
            // The lists are reloaded, and the framework asked to show its update messages, only
            // when the dialog reports new updates.
            if (dialog.NewUpdates)
            {
                UpdateLists();
                ShowBottomMessages();
            }
        }

        private void mnuEditAudit_Click(object sender, EventArgs e)
        {
        }

        private void qsdMinimizedButton_buttonClick(object sender, EventArgs e)
        {
            Framework.SendRequest("idConfigAudit", "idComputers", "select", false, new object[] { "initWizard" });

        }

        private void headerPanelBorder_ShowQLConsoleClick(object sender, EventArgs e)
        {
            Framework.SendRequest("idConfigAudit", "idComputers", "select", false, new object[] { "initWizard" });
        }

        private void actionQuickLaunch_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Reuses the header handler, so the link and the header button send the same request.
            headerPanelBorder_ShowQLConsoleClick(sender, new EventArgs());
        }

        private void headerPanelBorder_ShowHelpClick(object sender, EventArgs e)
        {
            try
            {
                // An error while loading or opening the help topic is logged, not shown to the
                // user.
                UserManual.LaunchHelp(UserManual.LoadHelpTopics("AutoUpdaterTopicId", false));
            }
            catch (Exception exc)
            {
                LANDETROLog.LogException(exc);
            }
        }

        private void actionLinkHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            headerPanelBorder_ShowHelpClick(sender, new EventArgs());
        }

        private void actionLinkFAQ_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                UserManual.LaunchHelp(UserManual.LoadHelpTopics("FaqLink", true));
            }
            catch (Exception exc)
            {
                LANDETROLog.LogException(exc);
            }


        }

        private void Initialize()
        {
            commonOp = new Operations();
            updater = new UpdaterProcess();

            updateConfiguration = new AutoUpdateConfiguration();
            // The object built on the line above is replaced by the loaded configuration.
            updateConfiguration = commonOp.LoadAutoUpdateConfiguration(Configuration.UpdateConfigFilePath);

            updateInfo = new List<UpdatePackage>();
            updateHistory = new List<UpdatePackage>();

            // Stacks the missing-updates panel directly under the history panel. With the designer
            // values, top 8 plus height 186 puts it at 194.
            pnlMissingUpdates.Top = pnlHistory.Top + pnlHistory.Height;
            pnlMissingUpdates.Left = pnlHistory.Left;

            // The lists are filled now, but the group box stays hidden until "Show details" is
            // clicked.
            UpdateLists();
            lbShowUpdates.Text = "Show details";
            gbLists.Visible = false;
        }

        private void UpdateLists()
        {
            // Both helpers return -1 on an error and 0 when the file is absent or lists nothing.
            // In either case the resource placeholder replaces whatever text the helper left.
            if (UpdateHistoryList() <= 0)
            {
                txUpdHistory.Text = Properties.Resources.NoUpdates;
            }
            if (UpdateMissingPatchesList() <= 0)
            {
                txMissingUpdates.Text = Properties.Resources.NoMissingsPatches;
            }
        }

        private int UpdateMissingPatchesList()
        {
            int lenMissing = 0;
            // Cleared before the file check, so a missing file leaves the box empty until
            // UpdateLists sets the placeholder.
            txMissingUpdates.Text = "";
            if (File.Exists(Configuration.UpdatesMissingFilePath))
            {
                try
                {
                    updateInfo = new List<UpdatePackage>();
                    updateHistory = new List<UpdatePackage>();
                    updatesMissing = new List<UpdatePackage>();

                    updatesMissing = commonOp.LoadMissingUpdates(Configuration.UpdatesMissingFilePath);
                    foreach (UpdatePackage p in updatesMissing)
                    {
                        // A package with a Message gets it as a header line above its details.
                        if (string.IsNullOrEmpty(p.Message))
                        {
                            txMissingUpdates.Text += string.Format("File Name: {0}\r\n  Update Date:\t{1}\r\n  Patch ID:\t{2}\r\n  Description:\t{3} \r\n\r\n", p.FileName, p.UpdateDate.ToLocalTime(), p.PatchID, p.UpdateDescription);

                        }
                        else
                        {
                            txMissingUpdates.Text += string.Format("{0}\r\nFile Name: {1}\r\n  Update Date:\t{2}\r\n  Patch ID:\t{3}\r\n  Description:\t{4} \r\n\r\n", p.Message, p.FileName, p.UpdateDate.ToLocalTime(), p.PatchID, p.UpdateDescription);
                        }
                        lenMissing++;
                    }
                }
                catch (Exception exc)
                {
                    LANDETROLog.LogExceptionAsWarning(exc);
                    // Any partial text built before the exception is overwritten by UpdateLists
                    // with the placeholder.
                    return -1;
                }
            }
            return lenMissing;
        }

        private int UpdateHistoryList()
        {
            int lenHist = 0;
            // The file's existence only gates the load; the entries themselves come from the
            // updater, using the configuration's product code.
            if (File.Exists(Configuration.UpdateHistoryFilePath))
            {
                txUpdHistory.Text = "";
                try
                {
                    updateHistory.Clear();
                    updateHistory = updater.LoadUpdateHistory(updateConfiguration.GetProductCode(), updateConfiguration);

                    List<string> lines = new List<string>();
                    foreach (UpdatePackage p in updateHistory)
                    {
                        // txUpdHistory.Text is still empty here, since it was cleared above and is
                        // only appended after this loop, so each line holds just its own entry.
                        lines.Add(txUpdHistory.Text + string.Format("File Name: {0}\r\n  Install Date:\t{1}\r\n  Patch ID:\t{2}\r\n  Description:\t{3} \r\n\r\n", p.FileName, p.InstallDate.ToLocalTime(), p.PatchID, p.UpdateDescription));
                        lenHist++;
                    }
                    // Reverses the loaded order before display. For example, packages loaded as A,
                    // B, C are shown as C, B, A.
                    lines.Reverse();
                    foreach (string line in lines)
                    {
                        txUpdHistory.Text += line;
                    }
                }
                catch (Exception exc)
                {
                    LANDETROLog.LogExceptionAsWarning(exc);
                    return -1;
                }
            }
            return lenHist;
        }

        public void ShowBottomMessages()
        {
            // Asks the computers page to show the update messages.
            Framework.SendRequest("idConfigUpdater", "idComputers", "select", false, new object[] { "showupdatesmsg" });
        }

        private void lblUpdateNow_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The updater starts only after the user confirms with Yes.
            if (MsgBox.Show(Properties.Resources.UpdateQuestion,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.Yes)
            {
                RunUpdate();
            }
        }

        /// <summary>
        /// Runs the updater if the user's rights allow it, and audits the run
        /// </summary>
        private void RunUpdate()
        {
            // The rights check sits here, so both the link and the "runUpdater" request go through
            // it.
            if (CanRunUpdate())
            {
                DConfig dialg = new DConfig();
                // Runs the dialog's worker without calling ShowDialog, so no options window is
                // shown.
                dialg.RunWorker();

                // The database audit entry is written only when the rights check passes.
                Audit.LogInfoDB(DB_LogOpGroup.Configuration, "Configuration - Options - Update Runned");
            }
        }

        private bool CanRunUpdate()
        {
            // The same two-bit test as the options dialog. Without both bits, a warning is shown
            // and nothing runs.
            if (!((userRights.GetRightPolicy("Options.AutoUpdate") & 3) == 3))
            {
                MsgBox.Show(Properties.Resources.NotEnoughRights, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        private void lbShowUpdates_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Toggles the lists' visibility and sets the link text to match the new state.
            gbLists.Visible = !gbLists.Visible;
            if (gbLists.Visible)
                lbShowUpdates.Text = "Hide details";
            else
                lbShowUpdates.Text = "Show details";
        }

        private void editSecurityOptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The context menu item opens the same options dialog as the task pad item.
            taskPadItem_Clicked();
        }
    }
}
