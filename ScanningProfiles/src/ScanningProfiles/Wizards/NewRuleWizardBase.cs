/*
 * A dialog that collects a new rule's name, description, classification, normal-operating-time
 * match and action handling across four wizard pages, then writes them into a Rule object when the
 * dialog closes with OK. Each page's CloseFromNext handler validates its input and keeps the user
 * on that page by setting e.Page. Each ShowFromNext handler fills in default selections. The
 * action-profile combo is filled the first time the actions page is shown, and it ends with an
 * item whose ID is Guid.Empty; choosing that item opens a dialog that creates and stores a new
 * profile. The Rule is created in the constructor, filled by the Save methods, and read through
 * the Rule property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;
using landetro.NSM2012.Core;
using EventsManagerAudit;
using selmcrmi.ProfilesSettings;
using selmcrmi.RulesConfig;

namespace ScanningProfiles.Wizards
{
    public class NewRuleWizardBase : Form
    {
        /// <summary>
        /// Passed to the edit dialog in EditActionProfile; nothing else here reads it.
        /// </summary>
        public CalvaTro.IFramework Framework;

        /// <summary>
        /// The rule being built; created once in the constructor and filled in place by the Save
        /// methods, never replaced.
        /// </summary>
        private Rule crmiRule;
        private System.ComponentModel.IContainer components;
        private CommonUtils.Wizard.InfoPage infoPageWelcome;
        protected CommonUtils.Wizard.Wizard wizard;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.TextBox edName;
        private System.Windows.Forms.Label lblName;
        private CommonUtils.Wizard.Header headerOccurancePage;
        private System.Windows.Forms.ComboBox cbClasifications;
        private System.Windows.Forms.ComboBox cbNormalOpTime;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label lblClassification;
        private System.Windows.Forms.RadioButton rbUseDefaults;
        private System.Windows.Forms.Button btnEditActions;
        private System.Windows.Forms.RadioButton rbUseActionProfile;
        private System.Windows.Forms.RadioButton rbIgnoreEvent;
        private System.Windows.Forms.Label label7;
        private CommonUtils.Wizard.Header header1;
        private CommonUtils.Wizard.InfoPage infoPageFinish;
        private System.Windows.Forms.Label label6;
        protected CommonUtils.Wizard.WizardPage wizardPageActions;
        protected CommonUtils.Wizard.WizardPage wizardPageWelcome;
        protected CommonUtils.Wizard.WizardPage wizardPageEventOccurance;
        protected CommonUtils.Wizard.WizardPage wizardPageFinish;
        private CommonUtils.ActionsCombo cbActionProfile;
        public System.Windows.Forms.TextBox edDescription;
        /// <summary>
        /// Starts true, so Save writes nothing into the rule unless a caller sets IsReadOnly to
        /// false before the dialog closes.
        /// </summary>
        private bool isReadOnly = true;


        public NewRuleWizardBase()
        {
            InitializeComponent();
            crmiRule = new Rule();
            // Enter advances to the next page and Escape triggers the wizard's cancel button.
            AcceptButton = wizard.btnNext;
            CancelButton = wizard.btnCancel;
        }

        public Rule Rule
        {
            get
            {
                return crmiRule;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                isReadOnly = value;
            }
        }
        /// <summary>
        /// The name is trimmed in place, so the trimmed text is what SaveWelcomePage later stores.
        /// A name that is blank after trimming, or that already exists in the folder held by
        /// Rule.FolderId, shows a message, refocuses the box and returns false.
        /// </summary>
        protected bool ValidateWelcomePage()
        {
            this.edName.Text = this.edName.Text.Trim();
            if (this.edName.Text.Length == 0)
            {
                MsgBox.Show(ScanningProfiles.Properties.Resources.InvalidRuleName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.edName.Focus();
                return false;
            }

            if (RulesConfig.DoesRuleExistInFolder(this.edName.Text, Guid.Empty, Rule.FolderId))
            {
                MsgBox.Show(ScanningProfiles.Properties.Resources.RuleExists, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.edName.Focus();
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Only the "use action profile" choice needs a selection; the defaults and ignore choices
        /// always pass.
        /// </summary>
        protected bool ValidateActionsPage()
        {
            if (rbUseActionProfile.Checked && this.cbActionProfile.SelectedIndex == -1)
            {
                MsgBox.Show(ScanningProfiles.Properties.Resources.InvalidProfileSelection, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.cbActionProfile.Focus();
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Appends every stored profile and then the "new profile" item with ID Guid.Empty. Items
        /// added here go through AddActionProfile, which only inserts before a trailing Guid.Empty
        /// item, so they are appended while that item does not exist yet.
        /// </summary>
        private void FillActionsProfilesList()
        {
            if (DesignMode)
            {
                return;
            }

            List<ActionProfile> profiles = ProfilesManager.GetActionProfiles();

            foreach (ActionProfile profile in profiles)
            {
                AddActionProfile(profile);
            }

            // This item must stay last: AddActionProfile inserts before it and UpdateActionsPage
            // disables editing when it is selected.
            ActionsCombo.Item item = new ActionsCombo.Item();
            item.Text = "<" + ScanningProfiles.Properties.Resources.NewActionProfile + ">";
            item.ID = Guid.Empty;
            this.cbActionProfile.Items.Add(item);
        }

        /// <summary>
        /// Edit is disabled for the last (new-profile) item. Example: three profiles plus the new
        /// item give Count 4, so index 3 disables the button and indexes 0 to 2 enable it.
        /// </summary>
        protected void UpdateActionsPage()
        {
            if (DesignMode)
            {
                return;
            }

            cbActionProfile.Enabled = rbUseActionProfile.Checked;
            btnEditActions.Enabled = rbUseActionProfile.Checked &&
                                     cbActionProfile.SelectedIndex != -1 &&
                                     cbActionProfile.SelectedIndex != cbActionProfile.Items.Count - 1;
        }

        /// <summary>
        /// Returns the index the item ends up at, so callers can select it. Example: with Count 4
        /// and the new item at index 3, the profile goes to index 3 and the new item moves to 4.
        /// </summary>
        private int AddActionProfile(ActionProfile actionProfile)
        {
            ActionsCombo.Item item = new ActionsCombo.Item();
            UpdateActionProfile(item, actionProfile);
            if (cbActionProfile.Items.Count > 0 && cbActionProfile.Items[cbActionProfile.Items.Count - 1].ID == Guid.Empty)
            {
                //insert the new item before the last one
                int index = cbActionProfile.Items.Count - 1;
                cbActionProfile.Items.Insert(index, item);
                return index;
            }
            return this.cbActionProfile.Items.Add(item);
        }

        /// <summary>
        /// Copies only the name, ID and action flags that the combo shows; recipient lists, file
        /// path and check folders stay in the profile.
        /// </summary>
        private void UpdateActionProfile(ActionsCombo.Item item, ActionProfile actionProfile)
        {
            item.Text = actionProfile.Name;
            item.ID = actionProfile.Id;
            item.Archive = actionProfile.Archive;
            item.SendEmail = actionProfile.SendEmailNotification;
            item.SendNetMessage = actionProfile.SendNetMessage;
            item.SendSMS = actionProfile.SendSMSNotification;
            item.RunFile = actionProfile.RunFile;
            item.SendSNMP = actionProfile.SendSNMPTrapsAlert;
            item.ScanComp = actionProfile.ScanComputer;
            item.RunChecks = actionProfile.RunChecksOnComputer;
        }

        /// <summary>
        /// Loads the profile again by the selected item's ID instead of using the combo item. On OK
        /// the dialog's values are stored, the same combo item is refreshed in place, and an audit
        /// entry is written.
        /// </summary>
        private void EditActionProfile()
        {
            DEditActionProfile dlg = new DEditActionProfile();
            ActionProfile actionProfile = ProfilesManager.GetActionProfileById(this.cbActionProfile.Items[this.cbActionProfile.SelectedIndex].ID);
            dlg.Initialize(actionProfile);
            dlg.Framework = Framework;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                SaveActionsProfile(ref actionProfile, dlg);
                ProfilesManager.UpdateActionProfile(actionProfile);
                UpdateActionProfile(this.cbActionProfile.Items[this.cbActionProfile.SelectedIndex], actionProfile);

                Audit.LogInfoDB(5, string.Format(ScanningProfiles.Properties.Resources.AuditUpdateActionProfile, actionProfile.Name));
            }
        }

        /// <summary>
        /// The profile is reloaded by name after it is added, and the reloaded copy supplies the ID
        /// put into the combo item. Setting SelectedIndex raises SelectedIndexChanged again. The
        /// new item's ID is not Guid.Empty and -1 fails the handler's index check, so this does not
        /// recurse. Cancelling clears the selection so the new-profile item is not left selected.
        /// </summary>
        private void NewActionProfile()
        {
            DEditActionProfile dlg = new DEditActionProfile();
            dlg.Initialize(null);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                ActionProfile actionProfile = new ActionProfile();
                SaveActionsProfile(ref actionProfile, dlg);
                ProfilesManager.AddActionProfile(actionProfile);
                actionProfile = ProfilesManager.GetActionProfileByName(actionProfile.Name);

                this.cbActionProfile.SelectedIndex = AddActionProfile(actionProfile);

                Audit.LogInfoDB(3, string.Format(ScanningProfiles.Properties.Resources.AuditCreateActionProfile, actionProfile.Name));
            }
            else
            {
                this.cbActionProfile.SelectedIndex = -1;
            }
            UpdateActionsPage();
        }

        /// <summary>
        /// Unlike UpdateActionProfile, this copies every field from the dialog, including recipient
        /// groups and users, the file path and the check folders.
        /// </summary>
        private void SaveActionsProfile(ref ActionProfile profile, DEditActionProfile dlgEditActionProfile)
        {
            profile.Name = dlgEditActionProfile.ProfileName;
            profile.Archive = dlgEditActionProfile.actionsControl.Archive;
            profile.SendEmailNotification = dlgEditActionProfile.actionsControl.SendEmail;
            profile.EmailNotificationGroups = dlgEditActionProfile.actionsControl.EmailGroups;
            profile.EmailNotificationUsers = dlgEditActionProfile.actionsControl.EmailUsers;
            profile.SendNetMessage = dlgEditActionProfile.actionsControl.SendNetMessage;
            profile.NetMessageGroups = dlgEditActionProfile.actionsControl.NetMessageGroups;
            profile.NetMessageUsers = dlgEditActionProfile.actionsControl.NetMessageUsers;
            profile.SendSMSNotification = dlgEditActionProfile.actionsControl.SendSMSMessage;
            profile.SmsMessageGroups = dlgEditActionProfile.actionsControl.SmsGroups;
            profile.SmsMessageUsers = dlgEditActionProfile.actionsControl.SmsUsers;
            profile.RunFile = dlgEditActionProfile.actionsControl.RunFile;
            profile.RunFilePath = dlgEditActionProfile.actionsControl.FileToExecute;
            profile.SendSNMPTrapsAlert = dlgEditActionProfile.actionsControl.SendSNMPMessage;
            profile.ScanComputer = dlgEditActionProfile.actionsControl.ScanComputer;
            profile.RunChecksOnComputer = dlgEditActionProfile.actionsControl.RunChecksOnComputer;
            profile.ChecksFoldersIds = dlgEditActionProfile.actionsControl.ChecksFolders;
        }

        /// <summary>
        /// Indexes must follow the order of the cbClasifications resource items. -1 (nothing
        /// selected) or any index above 4 maps to Undefined.
        /// </summary>
        private Rule.Classifications ConvertIndexToClassification(int index)
        {
            switch (index)
            {
                case 0: return Rule.Classifications.Info;
                case 1: return Rule.Classifications.Critical;
                case 2: return Rule.Classifications.Error;
                case 3: return Rule.Classifications.Warning;
                case 4: return Rule.Classifications.Unknown;
                default: return Rule.Classifications.Undefined;
            }
        }

        /// <summary>
        /// Shows the not-enough-rights message when read-only and returns false, so Save skips
        /// every page.
        /// </summary>
        private bool CanSave()
        {
            if (isReadOnly)
            {
                MsgBox.Show(ScanningProfiles.Properties.Resources.NotEnoughRights, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            return !isReadOnly;
        }
        
        /// <summary>
        /// SaveGeneral runs before the page savers, and it reads Rule.FolderId to get the priority.
        /// </summary>
        protected virtual void Save()
        {
            if (CanSave())
            {
                SaveWelcomePage();
                SaveGeneral();
                SaveOccurencePage();
                SaveActionsPage();
            }
        }
        
        protected void SaveWelcomePage()
        {
            this.crmiRule.Name = this.edName.Text;
            this.crmiRule.Description = this.edDescription.Text;
        }

        /// <summary>
        /// An index of -1 leaves NOTTypeMatch unchanged. Reaching the page with Next sets index 0,
        /// which maps to Any.
        /// </summary>
        protected void SaveOccurencePage()
        {
            crmiRule.Classification = ConvertIndexToClassification(cbClasifications.SelectedIndex);
            switch (this.cbNormalOpTime.SelectedIndex)
            {
                case 0 : crmiRule.NOTTypeMatch = Rule.NOTTypes.Any;
                    break;
                case 1 : crmiRule.NOTTypeMatch = Rule.NOTTypes.OnlyInNOT;
                    break;
                case 2: crmiRule.NOTTypeMatch = Rule.NOTTypes.OnlyOutsideNOT;
                    break;
            }
        }

        /// <summary>
        /// The radio buttons decide the action type. The selected profile's ID is stored whenever a
        /// profile is selected, even when the type is Ignore or UseDefaults.
        /// </summary>
        protected void SaveActionsPage()
        {
            if (this.rbIgnoreEvent.Checked)
            {
                crmiRule.ActionType = Rule.ActionTypes.Ignore;
            }
            else if (this.rbUseDefaults.Checked)
            {
                crmiRule.ActionType = Rule.ActionTypes.UseDefaults;
            }
            else
            {
                crmiRule.ActionType = Rule.ActionTypes.UseActionProfile;
            }

            if (this.cbActionProfile.SelectedIndex != -1)
            {
                crmiRule.ActionProfileId = this.cbActionProfile.Items[this.cbActionProfile.SelectedIndex].ID;
            }
        }

        /// <summary>
        /// New rules start enabled, with the priority value RulesConfig returns for the folder, and
        /// with threshold checking off (interval 60, 10 occurrences).
        /// </summary>
        protected virtual void SaveGeneral()
        {
            Rule.Enabled = true;
            Rule.Priority = RulesConfig.GetMaxRulePriorityForFolder(Rule.FolderId);
            Rule.ThresholdEnabled = false;
            Rule.ThresholdInterval = 60;
            Rule.ThresholdOccurences = 10;
        }
        #region Event handlers
        /// <summary>
        /// Pointing e.Page back at the welcome page keeps the wizard on it after a failed
        /// validation.
        /// </summary>
        private void wizardPageWelcome_CloseFromNext(object sender, CommonUtils.Wizard.PageEventArgs e)
        {
            if (DesignMode)
            {
                return;
            }
            if (!ValidateWelcomePage())
            {
                e.Page = this.wizardPageWelcome;
            }
        }

        /// <summary>
        /// Makes the initial name unique in the rule's folder. Example: if "Rule" and "Rule (1)"
        /// exist, the loop tries "Rule (1)" and then "Rule (2)", and keeps "Rule (2)". Each try is
        /// built from the original text, so suffixes never stack.
        /// </summary>
        private void NewRuleWizardBase_Load(object sender, EventArgs e)
        {
            if (DesignMode)
            {
                return;
            }
            this.wizard.BackEnabled = true;
            this.wizard.NextEnabled = true;
            this.wizard.CancelEnabled = true;

            this.ActiveControl = this.edName;

            string newName = this.edName.Text;
            int i = 0;

            while (RulesConfig.DoesRuleExistInFolder(newName, Guid.Empty, Rule.FolderId))
            {
                i++;
                newName = string.Format("{0} ({1})", this.edName.Text, i);
            }
            this.edName.Text = newName; 
        }

        /// <summary>
        /// Only empty selections are filled, so choices made before going Back and then Next again
        /// are kept. Classification index 0 is Info.
        /// </summary>
        private void wizardPageEventOccurance_ShowFromNext(object sender, EventArgs e)
        {
            if (this.cbNormalOpTime.SelectedIndex == -1)
            {
                this.cbNormalOpTime.SelectedIndex = 0;
            }
            if (this.cbClasifications.SelectedIndex == -1)
            {
                this.cbClasifications.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The list is filled only while it is empty, so it is filled once. Index 0 is preselected
        /// only when Count &gt; 1, meaning at least one real profile exists. With only the
        /// new-profile item, selecting it would open the creation dialog immediately.
        /// </summary>
        private void wizardPageActions_ShowFromNext(object sender, EventArgs e)
        {
            if (this.cbActionProfile.Items.Count == 0)
            {
                FillActionsProfilesList();
            }

            if (this.cbActionProfile.SelectedIndex == -1 && this.cbActionProfile.Items.Count > 1)
            {
                this.cbActionProfile.SelectedIndex = 0;
            }
            UpdateActionsPage();
        }

        /// <summary>
        /// Back and Cancel are switched on again when the finish page is reached.
        /// </summary>
        private void wizardPageFinish_ShowFromNext(object sender, EventArgs e)
        {
            if (DesignMode)
            {
                return;
            }
            this.wizard.BackEnabled = true;
            this.wizard.CancelEnabled = true;
        }

        /// <summary>
        /// Shared CheckedChanged handler for all three action radio buttons.
        /// </summary>
        private void ActionsPage_SelectionChange(object sender, EventArgs e)
        {
            UpdateActionsPage();
        }

        /// <summary>
        /// The index check keeps EditActionProfile from reading Items[-1].
        /// </summary>
        private void btnEditActions_Click(object sender, EventArgs e)
        {
            if (this.cbActionProfile.SelectedIndex != -1)
            {
                EditActionProfile();
            }
        }

        /// <summary>
        /// Choosing the Guid.Empty item starts profile creation. NewActionProfile then replaces or
        /// clears the selection.
        /// </summary>
        private void cbActionProfile_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.cbActionProfile.SelectedIndex != -1 &&
                this.cbActionProfile.Items[this.cbActionProfile.SelectedIndex].ID == Guid.Empty)
            {
                NewActionProfile();
            }
            UpdateActionsPage();
        }

        private void wizardPageActions_CloseFromNext(object sender, CommonUtils.Wizard.PageEventArgs e)
        {
            if (!ValidateActionsPage())
            {
                e.Page = this.wizardPageActions;
            }
        }

        /// <summary>
        /// Save runs only after the form has closed with OK; any other result discards the entered
        /// values.
        /// </summary>
        private void NewRuleWizardBase_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                Save();
            }
        }
        #endregion

        /// <summary>
        /// Releases the designer's component container before the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Pages run in the order they are added to Pages: welcome, occurrence, actions, finish.
        /// rbUseDefaults starts checked, so the action profile combo and Edit button begin
        /// disabled.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewRuleWizardBase));
            this.wizard = new CommonUtils.Wizard.Wizard();
            this.wizardPageWelcome = new CommonUtils.Wizard.WizardPage();
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblName = new System.Windows.Forms.Label();
            this.edDescription = new System.Windows.Forms.TextBox();
            this.edName = new System.Windows.Forms.TextBox();
            this.infoPageWelcome = new CommonUtils.Wizard.InfoPage();
            this.wizardPageEventOccurance = new CommonUtils.Wizard.WizardPage();
            this.headerOccurancePage = new CommonUtils.Wizard.Header();
            this.cbClasifications = new System.Windows.Forms.ComboBox();
            this.cbNormalOpTime = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.lblClassification = new System.Windows.Forms.Label();
            this.wizardPageActions = new CommonUtils.Wizard.WizardPage();
            this.cbActionProfile = new CommonUtils.ActionsCombo();
            this.rbUseDefaults = new System.Windows.Forms.RadioButton();
            this.btnEditActions = new System.Windows.Forms.Button();
            this.rbUseActionProfile = new System.Windows.Forms.RadioButton();
            this.rbIgnoreEvent = new System.Windows.Forms.RadioButton();
            this.label7 = new System.Windows.Forms.Label();
            this.header1 = new CommonUtils.Wizard.Header();
            this.wizardPageFinish = new CommonUtils.Wizard.WizardPage();
            this.label6 = new System.Windows.Forms.Label();
            this.infoPageFinish = new CommonUtils.Wizard.InfoPage();
            this.wizard.SuspendLayout();
            this.wizardPageWelcome.SuspendLayout();
            this.wizardPageEventOccurance.SuspendLayout();
            this.wizardPageActions.SuspendLayout();
            this.wizardPageFinish.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizard
            // 
            this.wizard.Controls.Add(this.wizardPageFinish);
            this.wizard.Controls.Add(this.wizardPageActions);
            this.wizard.Controls.Add(this.wizardPageEventOccurance);
            this.wizard.Controls.Add(this.wizardPageWelcome);
            resources.ApplyResources(this.wizard, "wizard");
            this.wizard.IsDisableButtons = false;
            this.wizard.Name = "wizard";
            this.wizard.Pages.AddRange(new CommonUtils.Wizard.WizardPage[] {
            this.wizardPageWelcome,
            this.wizardPageEventOccurance,
            this.wizardPageActions,
            this.wizardPageFinish});
            // 
            // wizardPageWelcome
            // 
            this.wizardPageWelcome.Controls.Add(this.lblDescription);
            this.wizardPageWelcome.Controls.Add(this.lblName);
            this.wizardPageWelcome.Controls.Add(this.edDescription);
            this.wizardPageWelcome.Controls.Add(this.edName);
            this.wizardPageWelcome.Controls.Add(this.infoPageWelcome);
            resources.ApplyResources(this.wizardPageWelcome, "wizardPageWelcome");
            this.wizardPageWelcome.IsFinishPage = false;
            this.wizardPageWelcome.Name = "wizardPageWelcome";
            this.wizardPageWelcome.CloseFromNext += new CommonUtils.Wizard.PageEventHandler(this.wizardPageWelcome_CloseFromNext);
            // 
            // lblDescription
            // 
            this.lblDescription.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.Name = "lblDescription";
            // 
            // lblName
            // 
            this.lblName.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.lblName, "lblName");
            this.lblName.Name = "lblName";
            // 
            // edDescription
            // 
            resources.ApplyResources(this.edDescription, "edDescription");
            this.edDescription.Name = "edDescription";
            // 
            // edName
            // 
            resources.ApplyResources(this.edName, "edName");
            this.edName.Name = "edName";
            // 
            // infoPageWelcome
            // 
            this.infoPageWelcome.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.infoPageWelcome, "infoPageWelcome");
            this.infoPageWelcome.Image = ((System.Drawing.Image)(resources.GetObject("infoPageWelcome.Image")));
            this.infoPageWelcome.Name = "infoPageWelcome";
            this.infoPageWelcome.TabStop = false;
            // 
            // wizardPageEventOccurance
            // 
            this.wizardPageEventOccurance.Controls.Add(this.headerOccurancePage);
            this.wizardPageEventOccurance.Controls.Add(this.cbClasifications);
            this.wizardPageEventOccurance.Controls.Add(this.cbNormalOpTime);
            this.wizardPageEventOccurance.Controls.Add(this.label9);
            this.wizardPageEventOccurance.Controls.Add(this.lblClassification);
            resources.ApplyResources(this.wizardPageEventOccurance, "wizardPageEventOccurance");
            this.wizardPageEventOccurance.IsFinishPage = false;
            this.wizardPageEventOccurance.Name = "wizardPageEventOccurance";
            this.wizardPageEventOccurance.ShowFromNext += new System.EventHandler(this.wizardPageEventOccurance_ShowFromNext);
            // 
            // headerOccurancePage
            // 
            this.headerOccurancePage.BackColor = System.Drawing.SystemColors.Control;
            this.headerOccurancePage.CausesValidation = false;
            resources.ApplyResources(this.headerOccurancePage, "headerOccurancePage");
            this.headerOccurancePage.Image = ScanningProfiles.Properties.Resources.ieframe48;
            this.headerOccurancePage.Name = "headerOccurancePage";
            this.headerOccurancePage.TabStop = false;
            // 
            // cbClasifications
            // 
            this.cbClasifications.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbClasifications, "cbClasifications");
            this.cbClasifications.Items.AddRange(new object[] {
            resources.GetString("cbClasifications.Items"),
            resources.GetString("cbClasifications.Items1"),
            resources.GetString("cbClasifications.Items2"),
            resources.GetString("cbClasifications.Items3"),
            resources.GetString("cbClasifications.Items4")});
            this.cbClasifications.Name = "cbClasifications";
            // 
            // cbNormalOpTime
            // 
            this.cbNormalOpTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbNormalOpTime.FormattingEnabled = true;
            this.cbNormalOpTime.Items.AddRange(new object[] {
            resources.GetString("cbNormalOpTime.Items"),
            resources.GetString("cbNormalOpTime.Items1"),
            resources.GetString("cbNormalOpTime.Items2")});
            resources.ApplyResources(this.cbNormalOpTime, "cbNormalOpTime");
            this.cbNormalOpTime.Name = "cbNormalOpTime";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // lblClassification
            // 
            resources.ApplyResources(this.lblClassification, "lblClassification");
            this.lblClassification.Name = "lblClassification";
            // 
            // wizardPageActions
            // 
            this.wizardPageActions.Controls.Add(this.cbActionProfile);
            this.wizardPageActions.Controls.Add(this.rbUseDefaults);
            this.wizardPageActions.Controls.Add(this.btnEditActions);
            this.wizardPageActions.Controls.Add(this.rbUseActionProfile);
            this.wizardPageActions.Controls.Add(this.rbIgnoreEvent);
            this.wizardPageActions.Controls.Add(this.label7);
            this.wizardPageActions.Controls.Add(this.header1);
            resources.ApplyResources(this.wizardPageActions, "wizardPageActions");
            this.wizardPageActions.IsFinishPage = false;
            this.wizardPageActions.Name = "wizardPageActions";
            this.wizardPageActions.CloseFromNext += new CommonUtils.Wizard.PageEventHandler(this.wizardPageActions_CloseFromNext);
            this.wizardPageActions.ShowFromNext += new System.EventHandler(this.wizardPageActions_ShowFromNext);
            // 
            // cbActionProfile
            // 
            this.cbActionProfile.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbActionProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbActionProfile.FormattingEnabled = true;
            resources.ApplyResources(this.cbActionProfile, "cbActionProfile");
            this.cbActionProfile.Name = "cbActionProfile";
            this.cbActionProfile.SelectedIndexChanged += new System.EventHandler(this.cbActionProfile_SelectedIndexChanged);
            // 
            // rbUseDefaults
            // 
            resources.ApplyResources(this.rbUseDefaults, "rbUseDefaults");
            this.rbUseDefaults.Checked = true;
            this.rbUseDefaults.Name = "rbUseDefaults";
            this.rbUseDefaults.TabStop = true;
            this.rbUseDefaults.UseVisualStyleBackColor = true;
            this.rbUseDefaults.CheckedChanged += new System.EventHandler(this.ActionsPage_SelectionChange);
            // 
            // btnEditActions
            // 
            resources.ApplyResources(this.btnEditActions, "btnEditActions");
            this.btnEditActions.Name = "btnEditActions";
            this.btnEditActions.UseVisualStyleBackColor = true;
            this.btnEditActions.Click += new System.EventHandler(this.btnEditActions_Click);
            // 
            // rbUseActionProfile
            // 
            resources.ApplyResources(this.rbUseActionProfile, "rbUseActionProfile");
            this.rbUseActionProfile.Name = "rbUseActionProfile";
            this.rbUseActionProfile.UseVisualStyleBackColor = true;
            this.rbUseActionProfile.CheckedChanged += new System.EventHandler(this.ActionsPage_SelectionChange);
            // 
            // rbIgnoreEvent
            // 
            resources.ApplyResources(this.rbIgnoreEvent, "rbIgnoreEvent");
            this.rbIgnoreEvent.Name = "rbIgnoreEvent";
            this.rbIgnoreEvent.UseVisualStyleBackColor = true;
            this.rbIgnoreEvent.CheckedChanged += new System.EventHandler(this.ActionsPage_SelectionChange);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // header1
            // 
            this.header1.BackColor = System.Drawing.SystemColors.Control;
            this.header1.CausesValidation = false;
            resources.ApplyResources(this.header1, "header1");
            this.header1.Image = ScanningProfiles.Properties.Resources.ieframe48;
            this.header1.Name = "header1";
            this.header1.TabStop = false;
            // 
            // wizardPageFinish
            // 
            this.wizardPageFinish.Controls.Add(this.label6);
            this.wizardPageFinish.Controls.Add(this.infoPageFinish);
            resources.ApplyResources(this.wizardPageFinish, "wizardPageFinish");
            this.wizardPageFinish.IsFinishPage = false;
            this.wizardPageFinish.Name = "wizardPageFinish";
            this.wizardPageFinish.ShowFromNext += new System.EventHandler(this.wizardPageFinish_ShowFromNext);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.BackColor = System.Drawing.SystemColors.Window;
            this.label6.Name = "label6";
            // 
            // infoPageFinish
            // 
            this.infoPageFinish.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.infoPageFinish, "infoPageFinish");
            this.infoPageFinish.Image = ((System.Drawing.Image)(resources.GetObject("infoPageFinish.Image")));
            this.infoPageFinish.Name = "infoPageFinish";
            // 
            // NewRuleWizardBase
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.wizard);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewRuleWizardBase";
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.NewRuleWizardBase_FormClosed);
            this.Load += new System.EventHandler(this.NewRuleWizardBase_Load);
            this.wizard.ResumeLayout(false);
            this.wizardPageWelcome.ResumeLayout(false);
            this.wizardPageWelcome.PerformLayout();
            this.wizardPageEventOccurance.ResumeLayout(false);
            this.wizardPageEventOccurance.PerformLayout();
            this.wizardPageActions.ResumeLayout(false);
            this.wizardPageActions.PerformLayout();
            this.wizardPageFinish.ResumeLayout(false);
            this.wizardPageFinish.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
