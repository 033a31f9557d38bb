/*
 * Lets the user edit a rule's log formats, log names and filter conditions on tabs added to a
 * DRulePropertiesBase dialog. Load fills the tabs from Rule, ValidateData gates saving, and
 * SaveData writes the text boxes and condition list back to Rule. When the formats text is exactly
 * "windows", a log tree and a custom-log button are shown, and checking logs rewrites the names
 * box. A format fixed through SetMandatoryFormat keeps the formats text and disables its picker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using selmcrmi;
using CommonUtils;
using CommonUtils.PropertyPage;
using selmcrmi.DbStructure;
using CommonUtils.Reporter;
using Filtering;
using EventsManagerAudit;
using Logger;

namespace ScanningProfiles
{
    using ScanningProfiles.PropertyPages;

    public partial class DRuleProperties : DRulePropertiesBase
    {
        const int extendedLogsType = 8;

        public DRuleProperties(): base()
        {
            InitializeComponent();
        }

        public bool HasMandatoryFormat { get; set; }
        /// <summary>
        /// LoadLogsPage skips overwriting the formats text while HasMandatoryFormat is true, so a
        /// format set before the page loads survives loading.
        /// </summary>
        public void SetMandatoryFormat(string format)
        {
            HasMandatoryFormat = true;
            this.txtLogFormats.Text = format;
            this.bntSelectLogFormats.Enabled = false;
        }

        /// <summary>
        /// The picker is re-enabled, but the formats text stays as it was set.
        /// </summary>
        public void ResetMandatoryFormat()
        {
            HasMandatoryFormat = false;
            this.bntSelectLogFormats.Enabled = true;
        }

        private bool customLogAdded = false;
        public bool CustomLogAdded 
        {
            get
            {
                return customLogAdded;
            }
            set
            {
                customLogAdded = value;
            }
        }


        #region DWindowsRuleProperties events

        /// <summary>
        /// Filling the text boxes raises TextChanged, which makes ValueChanged set IsDirty. For an
        /// existing rule the flag is therefore cleared afterwards, while a new rule keeps its dirty
        /// state.
        /// </summary>
        private void DWindowsRuleProperties_Load(object sender, EventArgs e)
        {
            LoadTabPages();
            LoadConditionsPage();
            LoadLogsPage();

            if (!IsNew)
            {
                IsDirty = false;
            }
            CustomLogAdded = false;
        }

        /// <summary>
        /// This also runs again from AfterLoading, so CheckedLogs is applied to a populated tree.
        /// In windows mode the names box is read-only because its text comes from the checked logs.
        /// </summary>
        private void LoadLogsPage()
        {
            if (!HasMandatoryFormat)
            {
                txtLogFormats.Text = selmcrmi.Utils.StringArrayToString(Rule.LogFormats);
            }
            txtLogNames.Text = selmcrmi.Utils.StringArrayToString(Rule.LogNames);

            this.logsCheckTreeView.Enabled = IsWindows();
            this.logsCheckTreeView.Visible = IsWindows();
            this.btnAddCustom.Enabled = IsWindows();
            this.btnAddCustom.Visible = IsWindows();
            this.txtLogNames.ReadOnly = IsWindows();

            if (IsWindows())
            {
                this.logsCheckTreeView.CheckedLogs = Rule.LogNames;
            }
        }

        /// <summary>
        /// The editor's list is refilled from the lines of a clone of the rule's filter.
        /// Rule.Filter.Lines is only replaced in SaveConditionsPage.
        /// </summary>
        private void LoadConditionsPage()
        {
            queryRestrictionsEditor.ConditionsList.Clear();
            queryRestrictionsEditor.ConditionsList.AddRange(Rule.Filter.Clone().Lines);
            queryRestrictionsEditor.RefreshConditions();
        }

        /// <summary>
        /// The tab order is fixed here as General, Logs, Conditions, Action, Threshold, whatever
        /// order the designer used.
        /// </summary>
        private void LoadTabPages()
        {
            tabProperties.TabPages.Clear();

            tabProperties.TabPages.Add(tabPageGeneral);
            tabProperties.TabPages.Add(this.tabPageLogs);
            tabProperties.TabPages.Add(this.tabPageConditions);
            tabProperties.TabPages.Add(tabPageAction);
            tabProperties.TabPages.Add(tabPageThreshold);
        }

        /// <summary>
        /// An exception is logged and not rethrown. If SaveLogsPage throws, SaveConditionsPage does
        /// not run.
        /// </summary>
        private void DWindowsRuleProperties_SaveData(bool isNew, PropertyPageBase sender)
        {
            try
            {
                SaveLogsPage();
                SaveConditionsPage();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
        }

        private void SaveLogsPage()
        {
            Rule.LogFormats = selmcrmi.Utils.StringToStringArray(txtLogFormats.Text);
            Rule.LogNames = selmcrmi.Utils.StringToStringArray(txtLogNames.Text);
        }

        private void SaveConditionsPage()
        {
            Rule.Filter.Lines.Clear();
            Rule.Filter.Lines.AddRange(queryRestrictionsEditor.ConditionsList);
        }

        /// <summary>
        /// The checks short-circuit: base IsValid runs first, then logs, then conditions, so only
        /// the first failing check shows its message.
        /// </summary>
        private bool DWindowsRuleProperties_ValidateData()
        {
            if (IsValid
                && ValidateLogsPage()
                && ValidateConditionsPage())
            {
                return true;
            }
            return false;
        }

        private bool ValidateLogsPage()
        {
            // Only the formats are required; an empty names box passes.
            if (string.IsNullOrEmpty(txtLogFormats.Text))
            {
                MsgBox.Show(Properties.Resources.NoLogsConfigured, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Keeps a running balance of opened minus closed brackets. It fails if the balance drops
        /// below zero at any line or is not zero at the end. For example, line counts
        /// (2,0),(0,1),(0,1) give 2,1,0 and pass, while (0,1),(1,0) reach -1 at the first line and
        /// fail even though the total is zero. An empty list passes.
        /// </summary>
        internal static bool AreBracketsOk(List<FilterLine> lines)
        {
            bool ok = true;
            int count = 0;
            foreach (FilterLine L in lines)
            {
                count += (L.OpenedBracketsCount - L.ClosedBracketsCount);
                if (count < 0)
                {
                    ok = false;
                    break;
                }
            }

            if (count != 0)
            {
                ok = false;
            }
            return ok;
        }

        public bool ValidateConditionsPage()
        {
            // With no conditions the user gets a Yes/No warning. Answering Yes falls through to
            // the bracket check, which passes on an empty list, so an empty filter is accepted.
            if (queryRestrictionsEditor.ConditionsList.Count == 0
                && MsgBox.Show(Properties.Resources.NoFiltersConfigured, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) !=
                   DialogResult.Yes)
            {
                return false;
            }
            else if (!AreBracketsOk(queryRestrictionsEditor.ConditionsList))
            {
                MsgBox.Show(Properties.Resources.InvalidBrackets, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        #endregion

        #region Logs Page events

        private bool IsWindows()
        {
            // The comparison is exact and case-sensitive.
            return txtLogFormats.Text == "windows";
        }

        private bool NoLogIsSelected()
        {
            if (!IsWindows())
            {
                return false;
            }
            return logsCheckTreeView.CheckedLogsIds.Count == 0;
        }

        private int GetSelectedCount()
        {
            return logsCheckTreeView.CheckedLogsIds.Count;
        }

        /// <summary>
        /// Rewriting txtLogNames also fires ValueChanged through TextChanged, which marks the page
        /// dirty.
        /// </summary>
        private void logsCheckTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            logsCheckTreeView.Tag = true;
            txtLogNames.Text = selmcrmi.Utils.StringArrayToString( logsCheckTreeView.CheckedLogs);
            this.PropertiesChange(sender, null);
        }

        private void logsCheckTreeView_AfterLoading(object sender, EventArgs e)
        {
            // The tree's checks can only be set once its nodes exist, hence the reload here.
            LoadLogsPage();
        }

        /// <summary>
        /// This is the shared handler for the formats text, the names text and the conditions
        /// editor. Visibility is recomputed because a formats change can switch windows mode on or
        /// off.
        /// </summary>
        private void ValueChanged(object sender, EventArgs e)
        {
            IsDirty = true;

            this.logsCheckTreeView.Enabled = IsWindows();
            this.logsCheckTreeView.Visible = IsWindows();

            this.btnAddCustom.Enabled = IsWindows();
            this.btnAddCustom.Visible = IsWindows();
        }

        private void lvEventTypes_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            ValueChanged(sender, null);
        }

        /// <summary>
        /// The tree is refreshed so the new log appears. CustomLogAdded tells the caller a log was
        /// registered and is reset on each Load.
        /// </summary>
        private void btnAddCustom_Click(object sender, EventArgs e)
        {
            if (AddCustomLog())
            {
                logsCheckTreeView.RefreshTree();

                CustomLogAdded = true;
            }
        }

        /// <summary>
        /// Asks a custom log's name and registers the log; false when the user cancels. The new
        /// rule wizard adds custom logs through it too.
        /// </summary>
        internal static bool AddCustomLog()
        {
            ConfigCustomLogs.DNewCustomLog dlg = new ConfigCustomLogs.DNewCustomLog();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                LogTableInfo l = new LogTableInfo();
                l.DisplayString = "";
                l.LogName = dlg.LogName;
                l.Type = LogType.ltOperationalLogs;
                l.TableName = "CUSTOM_LOGS";
                // The new index is one past the larger maximum of the operational and extended
                // types. For example, maxima of 12 and 20 give 21, so it sits above both ranges.
                l.Index = Math.Max(DbStructureInfo.GetMaxIndexForType(l.Type), DbStructureInfo.GetMaxIndexForType(LogType.ltExtendedLogs)) + 1;

                // The log is registered in the structure info, then a custom filter is added, then
                // an audit entry is written.
                DbStructureInfo.AddLogTableInfo(l);
                CustomLogsFilters.AddCustomLogFilter(l.LogName);

                EventsManagerAudit.Audit.LogInfoDB(AuditType.atAddCustomLog, 
                    System.String.Format(ScanningProfiles.Properties.Resources.AuditCreateCustomLog, l.LogName)
                    );
                dlg.Dispose();
                return true;
            }
            dlg.Dispose();
            return false;
        }

        #endregion Logs page

        #region controls events
        private void cbBoxEvRefAdmin_SelectedIndexChanged(object sender, EventArgs e)
        {
            IsDirty = true;
        }

        /// <summary>
        /// A failure to launch help is only logged.
        /// </summary>
        private void lnkTellMeMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                selmcrmi.Common.UserManual.LaunchHelp(selmcrmi.Common.UserManual.LoadHelpTopics("EventsRefersAdminId", false));
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
        }

        /// <summary>
        /// The dialog is seeded with the current formats. Only OK writes them back and marks the
        /// page dirty, and the text change also runs ValueChanged.
        /// </summary>
        private void bntSelectLogFormats_Click(object sender, EventArgs e)
        {
            DlgSelectLogFormat dlg = new DlgSelectLogFormat();
            dlg.Formats = selmcrmi.Utils.StringToStringArray(txtLogFormats.Text);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                txtLogFormats.Text = selmcrmi.Utils.StringArrayToString(dlg.Formats);
                IsDirty = true;
            }
            // The dialog is disposed whether or not it was confirmed.
            dlg.Dispose();
        }

        #endregion
    }
}
