/*
 * Adds three pages to the base wizard at positions 1 to 3, covering log formats, log names and
 * conditions, each with an icon header. The formats box is read-only and is filled by
 * DlgSelectLogFormat or by SetMandatoryFormat; leaving its page while it is empty keeps the wizard
 * there. The log names page shows the Windows logs tree only when the formats text is exactly
 * windows, and a plain text box otherwise. The tree's checks are copied into that text box, which
 * is the source SaveGeneral stores. The conditions page asks before going on without conditions
 * and refuses unbalanced brackets.
 */
namespace ScanningProfiles.Wizards
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using CommonUtils;
    using CommonUtils.Reporter;
    using CommonUtils.Wizard;
    using ScanningProfiles.Properties;

    /// <summary>
    /// The new rule wizard: the base's pages with, after the welcome page, the rule's log formats (fixed
    /// when the folder has a mandatory one), its log names (the Windows logs tree, where custom logs
    /// can be added, or typed names for the other formats) and its conditions.
    /// </summary>
    public class NewRuleWizard : NewRuleWizardBase
    {
        private readonly WizardPage pageFormats;
        private readonly WizardPage pageLogNames;
        private readonly WizardPage pageConditions;
        private readonly TextBox txtLogFormats;
        private readonly Button btnSelectFormats;
        private readonly TextBox txtLogNames;
        private readonly LogsCheckTreeView logsCheckTreeView;
        private readonly Button btnAddCustom;
        private readonly QueryRestrictionsEditor queryRestrictionsEditor;

        public NewRuleWizard()
        {
            // NewPage inserts at the given index, so these calls must run in the order 1, 2, 3 for
            // the pages to follow one another.
            pageFormats = NewPage(1, "Log formats\nThe formats of the logs whose events the rule processes.");
            txtLogFormats = new TextBox();
            txtLogFormats.Name = "txtLogFormats";
            txtLogFormats.ReadOnly = true;
            txtLogFormats.SetBounds(20, 90, 330, 20);
            btnSelectFormats = new Button();
            btnSelectFormats.Text = "&Select...";
            btnSelectFormats.SetBounds(360, 89, 80, 23);
            btnSelectFormats.Click += btnSelectFormats_Click;
            pageFormats.Controls.AddRange(new Control[] { txtLogFormats, btnSelectFormats });
            pageFormats.CloseFromNext += pageFormats_CloseFromNext;

            pageLogNames = NewPage(2, "Logs\nThe logs whose events the rule processes.");
            txtLogNames = new TextBox();
            txtLogNames.SetBounds(20, 90, 420, 20);
            logsCheckTreeView = new LogsCheckTreeView();
            logsCheckTreeView.Name = "logsCheckTreeView";
            // The tree and the names text box share the same position; pageLogNames_ShowFromNext
            // makes only one of them visible.
            logsCheckTreeView.SetBounds(20, 90, 330, 190);
            // txtLogNames is the single store of the log names. The tree writes each check change
            // into it, and SaveGeneral reads only the text box, so names checked in the tree reach
            // the rule through this handler.
            logsCheckTreeView.AfterCheck += (s, e) => txtLogNames.Text = selmcrmi.Utils.StringArrayToString(logsCheckTreeView.CheckedLogs);
            btnAddCustom = new Button();
            btnAddCustom.Text = "&Add custom...";
            btnAddCustom.SetBounds(360, 89, 90, 23);
            btnAddCustom.Click += btnAddCustom_Click;
            pageLogNames.Controls.AddRange(new Control[] { txtLogNames, logsCheckTreeView, btnAddCustom });
            pageLogNames.ShowFromNext += pageLogNames_ShowFromNext;

            pageConditions = NewPage(3, "Conditions\nThe events the rule matches: all conditions must hold.");
            queryRestrictionsEditor = new QueryRestrictionsEditor();
            queryRestrictionsEditor.Name = "queryRestrictionsEditor";
            queryRestrictionsEditor.SetBounds(20, 80, 430, 200);
            pageConditions.Controls.Add(queryRestrictionsEditor);
            pageConditions.CloseFromNext += pageConditions_CloseFromNext;
        }

        /// <summary>
        /// A custom log was added on the logs page
        /// </summary>
        public bool CustomLogAdded { get; private set; }

        /// <summary>
        /// The rule takes this format, which the user cannot change
        /// </summary>
        public void SetMandatoryFormat(string format)
        {
            txtLogFormats.Text = format;
            btnSelectFormats.Enabled = false;
        }

        /// <summary>
        /// Only re-enables the button; the text set by SetMandatoryFormat stays until the user
        /// picks other formats.
        /// </summary>
        public void ResetMandatoryFormat()
        {
            btnSelectFormats.Enabled = true;
        }

        protected override void SaveGeneral()
        {
            base.SaveGeneral();
            // Splits the texts back into arrays with the same selmcrmi.Utils helpers that joined
            // them.
            Rule.LogFormats = selmcrmi.Utils.StringToStringArray(txtLogFormats.Text);
            Rule.LogNames = selmcrmi.Utils.StringToStringArray(txtLogNames.Text);
            // The filter's lines are replaced by the editor's conditions, not merged with them.
            Rule.Filter.Lines.Clear();
            Rule.Filter.Lines.AddRange(queryRestrictionsEditor.ConditionsList);
        }

        /// <summary>
        /// Adds the page both to the wizard's page order and to its controls. The header fills the
        /// top 64 pixels, which is why the page controls start lower down.
        /// </summary>
        private WizardPage NewPage(int index, string title)
        {
            WizardPage page = new WizardPage();
            Header header = new Header();
            header.Text = title;
            header.Image = Resources.ieframe48;
            header.SetBounds(0, 0, 497, 64);
            header.TabStop = false;
            page.Controls.Add(header);
            wizard.Pages.Insert(index, page);
            wizard.Controls.Add(page);
            return page;
        }

        private bool IsWindows()
        {
            // An exact, case-sensitive comparison, so a text holding windows together with any
            // other format counts as not Windows, and its log names must be typed.
            return txtLogFormats.Text == "windows";
        }

        private void btnSelectFormats_Click(object sender, EventArgs e)
        {
            DlgSelectLogFormat dlg = new DlgSelectLogFormat();
            // The dialog opens with the current formats checked, and Cancel leaves the text as it
            // was.
            dlg.Formats = selmcrmi.Utils.StringToStringArray(txtLogFormats.Text);
            if (dlg.ShowDialog(this) == DialogResult.OK)
                txtLogFormats.Text = selmcrmi.Utils.StringArrayToString(dlg.Formats);
        }

        private void pageFormats_CloseFromNext(object sender, PageEventArgs e)
        {
            if (txtLogFormats.Text.Length == 0)
            {
                MsgBox.Show(Resources.NoLogsConfigured, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Pointing e.Page back at this page keeps the wizard from moving on.
                e.Page = pageFormats;
            }
        }

        private void pageLogNames_ShowFromNext(object sender, EventArgs e)
        {
            // the Windows logs are picked in the tree, the other formats' names are typed
            logsCheckTreeView.Visible = IsWindows();
            btnAddCustom.Visible = IsWindows();
            txtLogNames.Visible = !IsWindows();
            if (IsWindows())
                logsCheckTreeView.CheckedLogs = selmcrmi.Utils.StringToStringArray(txtLogNames.Text);
        }

        private void btnAddCustom_Click(object sender, EventArgs e)
        {
            // The tree is reloaded only when a log was added, and CustomLogAdded then records that
            // the set of logs changed.
            if (DRuleProperties.AddCustomLog())
            {
                logsCheckTreeView.RefreshTree();
                CustomLogAdded = true;
            }
        }

        private void pageConditions_CloseFromNext(object sender, PageEventArgs e)
        {
            // The question is asked only for an empty list, because of the short-circuit, and only
            // Yes goes on. Yes falls through to the bracket check, which also runs for every
            // non-empty list.
            if (queryRestrictionsEditor.ConditionsList.Count == 0
                && MsgBox.Show(Resources.NoFiltersConfigured, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                e.Page = pageConditions;
            }
            else if (!DRuleProperties.AreBracketsOk(queryRestrictionsEditor.ConditionsList))
            {
                MsgBox.Show(Resources.InvalidBrackets, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Page = pageConditions;
            }
        }
    }
}
