/*
 * Edits a Rule in a dialog with three tabs: general (name, description, NOT matching,
 * classification), actions (ignore, default, or a chosen action profile) and threshold (off,
 * per-event or per-rule counts over an interval). On Load, the action profile combo is filled from
 * ProfilesManager, the Rule's fields are copied into the controls, and enabled states are set to
 * match. Validation and saving then run through the ValidateData and SaveData events wired in
 * InitializeComponent. Most edits go through PropertiesChange, which sets IsDirty, marks the
 * sending control's Tag true and refreshes the dialog. Saving reads those Tag flags to decide
 * whether to write NOT and classification back. Threshold numbers for the two modes live in
 * separate fields, so switching modes restores each mode's last values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CommonUtils;
using CommonUtils.PropertyPage;
using EventsManagerAudit;
using ScanningProfiles;
using ScanningProfiles.PropertyPages;
using ScanningProfiles.Properties;
using selmcrmi.ProfilesSettings;
using selmcrmi.RulesConfig;

namespace ScanningProfiles.PropertyPages
{
    /// <summary>
    /// LoadData and UpdateDialog are virtual, so derived dialogs can extend them. The private
    /// loaders, savers and validators here cover only the general, action and threshold tabs.
    /// </summary>
    public class DRulePropertiesBase : PropertyPageBase
    {
        #region Private Fields

        /// <summary>
        /// True only while CbModeThreshold_SelectedIndexChanged writes one mode's numbers into the
        /// two text boxes. It stops the shared TextChanged handler from saving a half-written pair.
        /// Without it, writing the occurrences box first would store the other mode's interval,
        /// still in its box, into the new mode's field.
        /// </summary>
        private bool thresholdIndexChanged;
        /// <summary>
        /// Last known interval for the per-event mode (combo index 1). It starts at 60 and is
        /// replaced by the Rule's value when the Rule is loaded in this mode, or by parsed text
        /// typed while this mode is selected.
        /// </summary>
        private int thresholdIntervalEvent = 60; // event threshold option
        /// <summary>
        /// Last known interval for the per-rule mode (combo index 2). It starts at 60 and is
        /// updated the same way as the per-event pair.
        /// </summary>
        private int thresholdIntervalRule = 60; // rule threshold option
        /// <summary>
        /// Occurrence count paired with thresholdIntervalEvent. It defaults to 10; the per-rule
        /// pair below defaults to 100.
        /// </summary>
        private int thresholdOccurenceEvent = 10;
        private int thresholdOccurenceRule = 100;
        /// <summary>
        /// Stays -1 until LoadThresholdPage runs, then holds 0, 1 or 2: the combo index the Rule
        /// was loaded with. It is read only there, to pick which per-mode pair to seed from the
        /// Rule.
        /// </summary>
        private int thresholdOption = -1;

        #endregion Private Fields

        #region Public Constructors

        public DRulePropertiesBase()
        {
            InitializeComponent();
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Typed view of the base DataObject. The getter yields null when DataObject is not a Rule,
        /// and the loaders, savers and validators use it without a null check, so a Rule must be
        /// assigned before the dialog loads.
        /// </summary>
        public Rule Rule
        {
            get
            {
                return DataObject as Rule;
            }
            set
            {
                DataObject = value;
            }
        }

        #endregion Public Properties

        #region Protected Properties

        /// <summary>
        /// Holds the result of the last DRulePropertiesBase_ValidateData run; it is false until
        /// that runs.
        /// </summary>
        protected bool IsValid { get; set; }

        #endregion Protected Properties

        #region Protected Methods

        /// <summary>
        /// Runs after FillActionsProfilesList, because LoadActionsPage searches the combo items for
        /// the Rule's profile.
        /// </summary>
        protected virtual void LoadData()
        {
            LoadGeneralPage();
            LoadActionsPage();
            LoadThresholdPage();
        }

        /// <summary>
        /// Shared change handler for most controls. Assigning values during loading also fires it
        /// and sets Tags, which is why each loader resets its controls' Tags to false afterwards
        /// and the Load handler clears IsDirty last.
        /// </summary>
        protected void PropertiesChange(object sender, EventArgs e)
        {
            IsDirty = true;

            // The profile dialogs pass a null sender, which marks the page dirty without tagging
            // any control.
            if (sender != null && sender is Control)
                (sender as Control).Tag = true;

            UpdateDialog();
        }

        /// <summary>
        /// Besides enabling controls, UpdateThresholdPage rewrites both threshold text boxes from
        /// the per-mode fields each time this runs.
        /// </summary>
        protected virtual void UpdateDialog()
        {
            UpdateActionsPage();
            UpdateThresholdPage();
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Keeps the Guid.Empty placeholder item last by inserting new profiles before it. Example:
        /// with items [A, B, placeholder], Count is 3, so X is inserted at index 2, giving [A, B,
        /// X, placeholder], and 2 is returned. While FillActionsProfilesList is running the
        /// placeholder is not added yet, so items are appended.
        /// </summary>
        private int AddActionProfile(ActionProfile actionProfile)
        {
            ActionsCombo.Item item = new ActionsCombo.Item();
            UpdateActionProfile(item, actionProfile);

            if (cbActions.Items.Count > 0 &&
                cbActions.Items[cbActions.Items.Count - 1].ID == Guid.Empty)
            {
                int index = cbActions.Items.Count - 1;
                cbActions.Items.Insert(index, item);
                return index;
            }
            else
                return cbActions.Items.Add(item);
        }

        private void BtnEditAction_Click(object sender, EventArgs e)
        {
            if (cbActions.SelectedIndex != -1)
                EditActionProfile();
        }

        /// <summary>
        /// Choosing the placeholder opens NewActionProfile. That either selects the newly added
        /// item, which re-enters this handler with a real profile, or sets the index to -1, which
        /// re-enters it and only refreshes the page.
        /// </summary>
        private void CbActions_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbActions.SelectedIndex != -1)
            {
                if (cbActions.Items[cbActions.SelectedIndex].ID == Guid.Empty)
                    NewActionProfile();

                PropertiesChange(sender, e);
            }

            UpdateActionsPage();
        }

        /// <summary>
        /// Index 0 turns the threshold off. Indexes 1 and 2 copy that mode's stored pair into the
        /// boxes and the note title.
        /// </summary>
        private void CbModeThreshold_SelectedIndexChanged(object sender, EventArgs e)
        {
            thresholdIndexChanged = true;

            switch (cbModeThreshold.SelectedIndex)
            {
                case 0:
                    noteControl.Visible = false;
                    break;

                case 1:
                    noteControl.Visible = true;
                    edThresholdOccurences.Text = thresholdOccurenceEvent.ToString();
                    edThresholdInterval.Text = thresholdIntervalEvent.ToString();
                    noteControl.Title = String.Format(Resources.Mode1Desciption, thresholdOccurenceEvent.ToString(),
                        thresholdIntervalEvent.ToString());
                    break;

                case 2:
                    noteControl.Visible = true;
                    edThresholdOccurences.Text = thresholdOccurenceRule.ToString();
                    edThresholdInterval.Text = thresholdIntervalRule.ToString();
                    noteControl.Title = String.Format(Resources.Mode2Desciption, thresholdOccurenceRule.ToString(),
                        thresholdIntervalRule.ToString());
                    break;
            }

            // Cleared only after PropertiesChange, because it calls UpdateDialog, and
            // UpdateThresholdPage writes the boxes again while the guard must still hold.
            PropertiesChange(sender, e);
            thresholdIndexChanged = false;
        }

        /// <summary>
        /// The positions must follow the order of the cbClasifications items loaded from resources.
        /// An unlisted value gives -1, which leaves the combo unselected.
        /// </summary>
        private int ConvertClassificationToIndex(Rule.Classifications classification)
        {
            switch (classification)
            {
                case Rule.Classifications.Error:
                    return 0;

                case Rule.Classifications.Warning:
                    return 1;

                case Rule.Classifications.Info:
                    return 2;

                case Rule.Classifications.Critical:
                    return 3;

                case Rule.Classifications.SuccessAudit:
                    return 4;

                default:
                    return -1;
            }
        }

        /// <summary>
        /// Any index outside 0 to 2 falls back to NotNot. SaveGeneralPage never passes -1.
        /// </summary>
        private Rule.NOTTypes ConvertIdxToNot(int index)
        {
            switch (index)
            {
                case 0:
                    return Rule.NOTTypes.NotNot;

                case 1:
                    return Rule.NOTTypes.NotOn;

                case 2:
                    return Rule.NOTTypes.NotOff;

                default:
                    return Rule.NOTTypes.NotNot;
            }
        }

        /// <summary>
        /// Inverse of ConvertClassificationToIndex. An unknown index gives the enum's default
        /// value, but SaveGeneralPage only calls this with a selected index.
        /// </summary>
        private Rule.Classifications ConvertIndexToClassification(int index)
        {
            switch (index)
            {
                case 0:
                    return Rule.Classifications.Error;

                case 1:
                    return Rule.Classifications.Warning;

                case 2:
                    return Rule.Classifications.Info;

                case 3:
                    return Rule.Classifications.Critical;

                case 4:
                    return Rule.Classifications.SuccessAudit;

                default:
                    return default(Rule.Classifications);
            }
        }

        /// <summary>
        /// Positions follow the cbNOT resource items. An unlisted value gives -1, which leaves the
        /// combo unselected.
        /// </summary>
        private int ConvertNotToIdx(Rule.NOTTypes not)
        {
            switch (not)
            {
                case Rule.NOTTypes.NotNot:
                    return 0;

                case Rule.NOTTypes.NotOn:
                    return 1;

                case Rule.NOTTypes.NotOff:
                    return 2;

                default:
                    return -1;
            }
        }

        /// <summary>
        /// Order matters: the combo is filled before LoadData so the Rule's profile can be found,
        /// and UpdateDialog sets enabled states from the loaded values. IsDirty is cleared last
        /// because the assignments above raise change events.
        /// </summary>
        private void DRulePropertiesBase_Load(object sender, EventArgs e)
        {
            if (DesignMode)
                return;

            FillActionsProfilesList();
            LoadData();
            UpdateDialog();

            IsDirty = false;

            edName.SelectAll();
            Text = Rule.Name + " " + Resources.Properties;
        }

        /// <summary>
        /// isNew and sender are ignored. SaveThresholdPage uses int.Parse, so this relies on
        /// ValidateData having passed first.
        /// </summary>
        private void DRulePropertiesBase_SaveData(bool isNew, PropertyPageBase sender)
        {
            SaveGeneralPage();
            SaveActionsPage();
            SaveThresholdPage();
        }

        /// <summary>
        /// The checks short-circuit from left to right. The first failure shows its own message,
        /// switches to its tab and stops the rest.
        /// </summary>
        private bool DRulePropertiesBase_ValidateData()
        {
            if (ValidateName() && ValidateGeneralPage()
                && ValidateActionsPage() && ValidateThresholdPage())
            {
                IsValid = true;
                return true;
            }

            IsValid = false;
            return false;
        }

        /// <summary>
        /// Fetches the selected profile by its ID and opens it in the dialog. On OK it copies the
        /// edits onto the profile, stores it through ProfilesManager, refreshes the combo item's
        /// text and flags, marks the page dirty and writes an audit entry. The dialog is disposed
        /// whether or not OK was pressed.
        /// </summary>
        private void EditActionProfile()
        {
            DEditActionProfile dlgEditActionProfile = new DEditActionProfile();
            ActionProfile actionProfile = ProfilesManager.GetActionProfileById(cbActions.Items[cbActions.SelectedIndex].ID);
            dlgEditActionProfile.Initialize(actionProfile);
            if (dlgEditActionProfile.ShowDialog() == DialogResult.OK)
            {
                SaveActionsProfile(ref actionProfile, dlgEditActionProfile);
                ProfilesManager.UpdateActionProfile(actionProfile);
                UpdateActionProfile(cbActions.Items[cbActions.SelectedIndex], actionProfile);

                PropertiesChange(null, null);

                Audit.LogInfoDB(5, String.Format(Resources.AuditUpdateActionProfile, actionProfile.Name));
                Refresh();
            }
            dlgEditActionProfile.Dispose();
        }

        /// <summary>
        /// Shared TextChanged handler for both threshold boxes. Text that does not parse becomes
        /// -1, which leaves the stored field unchanged. Example: in mode 1 with occurrences "5" and
        /// interval "120", the event pair becomes 5 and 120 and the note shows them; clearing the
        /// interval box keeps 120. Mode 0 updates nothing but still marks the page dirty, and Tags
        /// are not set here.
        /// </summary>
        private void EdThresholdInterval_TextChanged(object sender, EventArgs e)
        {
            int interval = -1;
            int occurences = -1;

            try
            {
                interval = int.Parse(edThresholdInterval.Text);
            }
            catch (Exception)
            {
                interval = -1;
            }

            try
            {
                occurences = int.Parse(edThresholdOccurences.Text);
            }
            catch (Exception)
            {
                occurences = -1;
            }

            switch (cbModeThreshold.SelectedIndex)
            {
                case 1:
                    if (!thresholdIndexChanged)
                    {
                        if (interval != -1)
                            thresholdIntervalEvent = interval;

                        if (occurences != -1)
                            thresholdOccurenceEvent = occurences;

                        noteControl.Visible = true;
                        noteControl.Title = String.Format(Resources.Mode1Desciption,
                            thresholdOccurenceEvent.ToString(), thresholdIntervalEvent.ToString());
                    }
                    break;

                case 2:
                    if (!thresholdIndexChanged)
                    {
                        if (interval != -1)
                            thresholdIntervalRule = interval;

                        if (occurences != -1)
                            thresholdOccurenceRule = occurences;

                        noteControl.Visible = true;
                        noteControl.Title = String.Format(Resources.Mode2Desciption,
                            thresholdOccurenceRule.ToString(), thresholdIntervalRule.ToString());
                    }
                    break;
            }

            IsDirty = true;
        }

        /// <summary>
        /// Shared KeyDown filter for both threshold boxes. Navigation, Backspace and Delete pass
        /// through.
        /// </summary>
        private void EdThresholdOccurences_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Home || e.KeyCode == Keys.End || e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
                return;

            // A key that is neither a numpad digit nor a top-row digit is suppressed.
            if (e.KeyCode < Keys.NumPad0 || e.KeyCode > Keys.NumPad9)
                if (e.KeyCode < Keys.D0 || e.KeyCode > Keys.D9)
                    e.SuppressKeyPress = true;

            // Shift with a top-row digit produces a symbol, not a digit, so it is suppressed too.
            if (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9 && e.Shift == true)
                e.SuppressKeyPress = true;
        }

        /// <summary>
        /// Rebuilds the combo: one item per stored profile, then the placeholder with Guid.Empty
        /// last. The bare block only scopes the placeholder's variable.
        /// </summary>
        private void FillActionsProfilesList()
        {
            cbActions.Items.Clear();

            System.Collections.Generic.List<ActionProfile> actionProfiles = ProfilesManager.GetActionProfiles();

            foreach (ActionProfile profile in actionProfiles)
                AddActionProfile(profile);

            {
                ActionsCombo.Item item = new ActionsCombo.Item();
                item.Text = "<" + Resources.NewActionProfile + ">";
                item.ID = Guid.Empty;
                cbActions.Items.Add(item);
            }
        }

        /// <summary>
        /// When neither the ignore nor the default button is checked, the result is Profile.
        /// </summary>
        private Rule.ActionTypes GetActionType()
        {
            if (rbIgnoreEvent.Checked)
                return Rule.ActionTypes.None;

            if (rbUseDefault.Checked)
                return Rule.ActionTypes.Default;

            return Rule.ActionTypes.Profile;
        }

        /// <summary>
        /// True when any threshold control's Tag is true, meaning PropertiesChange was called with
        /// that control as sender.
        /// </summary>
        private bool IsThresholdCheck()
        {
            return ((cbModeThreshold.Tag != null && (bool)cbModeThreshold.Tag) ||
                (edThresholdOccurences.Tag != null && (bool)edThresholdOccurences.Tag) ||
                (edThresholdInterval.Tag != null && (bool)edThresholdInterval.Tag));
        }

        /// <summary>
        /// The index is reset to -1 before SetActionProfile so a selection left from earlier cannot
        /// survive. The Tags are reset afterwards because setting Checked and SelectedIndex fires
        /// handlers that set them.
        /// </summary>
        private void LoadActionsPage()
        {
            rbIgnoreEvent.Checked = Rule.ActionType == Rule.ActionTypes.None;
            rbUseDefault.Checked = Rule.ActionType == Rule.ActionTypes.Default;
            rbUseProfile.Checked = Rule.ActionType == Rule.ActionTypes.Profile;

            cbActions.SelectedIndex = -1;
            SetActionProfile();

            rbIgnoreEvent.Tag = false;
            rbUseDefault.Tag = false;
            rbUseProfile.Tag = false;
            cbActions.Tag = false;
        }

        private void LoadGeneralPage()
        {
            edName.Text = Rule.Name;
            edDescription.Text = Rule.Description;
            cbNOT.SelectedIndex = ConvertNotToIdx(Rule.NOTTypeMatch);
            cbClasifications.SelectedIndex = ConvertClassificationToIndex(Rule.Classification);

            cbNOT.Tag = false;
            cbClasifications.Tag = false;
        }

        /// <summary>
        /// Setting SelectedIndex from -1 fires CbModeThreshold_SelectedIndexChanged, which writes
        /// the default pair. The box writes here then fire TextChanged. The seeding below runs
        /// last, so the stored pair ends up equal to the Rule's values. When the threshold is
        /// disabled the boxes are left alone and UpdateThresholdPage later shows the event pair.
        /// </summary>
        private void LoadThresholdPage()
        {
            if (!Rule.ThresholdEnabled)
            {
                cbModeThreshold.SelectedIndex = 0;
                noteControl.Visible = false;
                thresholdOption = 0;
            }
            else
            {
                if (Rule.ThresholdMode == 0)
                {
                    cbModeThreshold.SelectedIndex = 1;
                    noteControl.Title = String.Format(Resources.Mode1Desciption, Rule.ThresholdOccurences.ToString(),
                        Rule.ThresholdInterval.ToString());
                    thresholdOption = 1;
                }
                else
                {
                    cbModeThreshold.SelectedIndex = 2;
                    noteControl.Title = String.Format(Resources.Mode2Desciption, Rule.ThresholdOccurences.ToString(),
                                   Rule.ThresholdInterval.ToString());
                    thresholdOption = 2;
                }
                edThresholdInterval.Text = Rule.ThresholdInterval.ToString();
                edThresholdOccurences.Text = Rule.ThresholdOccurences.ToString();
            }

            //numbers for when switching between options
            if (thresholdOption == 1)
            {
                thresholdIntervalEvent = Rule.ThresholdInterval;
                thresholdOccurenceEvent = Rule.ThresholdOccurences;
            }
            if (thresholdOption == 2)
            {
                thresholdIntervalRule = Rule.ThresholdInterval;
                thresholdOccurenceRule = Rule.ThresholdOccurences;
            }

            cbModeThreshold.Tag = false;
            edThresholdOccurences.Tag = false;
            edThresholdInterval.Tag = false;
        }

        /// <summary>
        /// The new profile is looked up again by name after being added, so the combo item carries
        /// the Id assigned by ProfilesManager. Its index comes from AddActionProfile, which places
        /// it before the placeholder. On cancel the index is set to -1 so the placeholder does not
        /// stay selected.
        /// </summary>
        private void NewActionProfile()
        {
            DEditActionProfile dlgEditActionProfile = new DEditActionProfile();
            dlgEditActionProfile.Initialize(null);
            if (dlgEditActionProfile.ShowDialog() == DialogResult.OK)
            {
                ActionProfile actionProfile = new ActionProfile();
                SaveActionsProfile(ref actionProfile, dlgEditActionProfile);
                ProfilesManager.AddActionProfile(actionProfile);
                actionProfile = ProfilesManager.GetActionProfileByName(actionProfile.Name);
                cbActions.SelectedIndex = AddActionProfile(actionProfile);

                PropertiesChange(null, null);

                Audit.LogInfoDB(3, String.Format(Resources.AuditCreateActionProfile, actionProfile.Name));
            }
            else
                cbActions.SelectedIndex = -1;
            dlgEditActionProfile.Dispose();
        }

        /// <summary>
        /// With no selection, the Rule keeps its previous ActionProfileId. The Id is written
        /// whatever the action type is.
        /// </summary>
        private void SaveActionsPage()
        {
            Rule.ActionType = GetActionType();

            if (cbActions.SelectedIndex != -1)
                Rule.ActionProfileId = cbActions.Items[cbActions.SelectedIndex].ID;
        }

        /// <summary>
        /// Copies the name and every actionsControl setting onto the profile, one field at a time.
        /// UpdateActionProfile copies only the subset the combo displays.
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
        /// Name and description are always written. NOT and classification are written only when
        /// the user changed them (Tag true) and something is selected, so a value loaded as -1 is
        /// kept.
        /// </summary>
        private void SaveGeneralPage()
        {
            Rule.Name = edName.Text;
            Rule.Description = edDescription.Text;

            bool changeNot = cbNOT.SelectedIndex != -1 && cbNOT.Tag != null && (bool)cbNOT.Tag;
            bool changeClassification = cbClasifications.SelectedIndex != -1 && cbClasifications.Tag != null && (bool)cbClasifications.Tag;

            if (changeNot)
                Rule.NOTTypeMatch = ConvertIdxToNot(cbNOT.SelectedIndex);

            if (changeClassification)
                Rule.Classification = ConvertIndexToClassification(cbClasifications.SelectedIndex);
        }

        /// <summary>
        /// Index 0 only clears ThresholdEnabled and leaves the Rule's mode, interval and
        /// occurrences in place. Combo index 1 saves ThresholdMode 0, and index 2 saves
        /// ThresholdMode 1.
        /// </summary>
        private void SaveThresholdPage()
        {
            switch (cbModeThreshold.SelectedIndex)
            {
                //no check
                case 0:
                    Rule.ThresholdEnabled = false;
                    break;

                //Event check
                case 1:
                    Rule.ThresholdEnabled = true;
                    Rule.ThresholdMode = 0;
                    Rule.ThresholdInterval = int.Parse(edThresholdInterval.Text);
                    Rule.ThresholdOccurences = int.Parse(edThresholdOccurences.Text);
                    break;

                //Rule check
                case 2:
                    Rule.ThresholdEnabled = true;
                    Rule.ThresholdMode = 1;
                    Rule.ThresholdInterval = int.Parse(edThresholdInterval.Text);
                    Rule.ThresholdOccurences = int.Parse(edThresholdOccurences.Text);
                    break;
            }
        }

        /// <summary>
        /// Selects the item whose ID matches the Rule's profile, never matching the placeholder. If
        /// nothing matches and Count is greater than 1, index 0 is chosen; because the placeholder
        /// is last, that item is a real profile.
        /// </summary>
        private void SetActionProfile()
        {
            for (int i = 0; i < cbActions.Items.Count; i++)
                if (cbActions.Items[i].ID == Rule.ActionProfileId &&
                    Rule.ActionProfileId != Guid.Empty)
                {
                    cbActions.SelectedIndex = i;
                    break;
                }

            if (cbActions.SelectedIndex == -1 && cbActions.Items.Count > 1)
                cbActions.SelectedIndex = 0;
        }

        /// <summary>
        /// Fills the owner-drawn combo item with the profile's name, Id and the flags it displays.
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
        /// The edit button needs both the profile option and a selected item.
        /// </summary>
        private void UpdateActionsPage()
        {
            cbActions.Enabled = rbUseProfile.Checked;

            btnEditAction.Enabled = rbUseProfile.Checked && cbActions.SelectedIndex != -1;
        }

        /// <summary>
        /// Index 0 disables the inputs and shows the event pair. Because this rewrites the boxes
        /// from the fields whenever any control changes, a box left blank or unparsable is replaced
        /// by the last valid number kept by EdThresholdInterval_TextChanged.
        /// </summary>
        private void UpdateThresholdPage()
        {
            lblThresholdInterval.Enabled = cbModeThreshold.SelectedIndex != 0;
            lblThresholdOccurences.Enabled = cbModeThreshold.SelectedIndex != 0;

            edThresholdInterval.Enabled = cbModeThreshold.SelectedIndex != 0;
            edThresholdOccurences.Enabled = cbModeThreshold.SelectedIndex != 0;

            switch (cbModeThreshold.SelectedIndex)
            {
                case 0:
                    edThresholdInterval.Text = thresholdIntervalEvent.ToString();
                    edThresholdOccurences.Text = thresholdOccurenceEvent.ToString();
                    break;

                case 1:
                    edThresholdInterval.Text = thresholdIntervalEvent.ToString();
                    edThresholdOccurences.Text = thresholdOccurenceEvent.ToString();
                    break;

                case 2:
                    edThresholdInterval.Text = thresholdIntervalRule.ToString();
                    edThresholdOccurences.Text = thresholdOccurenceRule.ToString();
                    break;
            }
        }

        /// <summary>
        /// Fails only when the profile option is chosen with no item selected.
        /// </summary>
        private bool ValidateActionsPage()
        {
            if (rbUseProfile.Checked && cbActions.SelectedIndex == -1)
            {
                tabProperties.SelectedTab = tabPageAction;
                MsgBox.Show(Resources.InvalidProfileSelection, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cbActions.Focus();

                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the trimmed name back into the box, which fires PropertiesChange. An empty name
        /// is an error. A name that RulesConfig reports for this rule's Id and FolderId is rejected
        /// as a duplicate.
        /// </summary>
        private bool ValidateGeneralPage()
        {
            edName.Text = edName.Text.Trim();
            if (edName.Text.Length == 0)
            {
                tabProperties.SelectedTab = tabPageGeneral;
                MsgBox.Show(Resources.InvalidRuleName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                edName.Focus();

                return false;
            }

            if (RulesConfig.DoesRuleExistInFolder(edName.Text, Rule.Id, Rule.FolderId))
            {
                tabProperties.SelectedTab = tabPageGeneral;
                MsgBox.Show(Resources.RuleExists, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                edName.Focus();

                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs first in the chain: for a new rule, the unchanged default name from
        /// Resources.RuleName is rejected.
        /// </summary>
        private bool ValidateName()
        {
            if (IsNew && edName.Text.Trim() == Resources.RuleName)
            {
                tabProperties.SelectedTab = tabPageGeneral;
                MsgBox.Show(Resources.InvalidRuleName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                edName.Focus();

                return false;
            }

            return true;
        }

        /// <summary>
        /// Mode 1 needs 2 to 1000 occurrences and an interval of 60 to 100000. Mode 2 needs both
        /// values above 0. Occurrences are checked before the interval, and text is trimmed before
        /// parsing. Example: "1" occurrences fails in mode 1 but passes in mode 2; "0" fails in
        /// both; "abc" fails TryParse.
        /// </summary>
        private bool ValidateThresholdPage()
        {
            int num;
            if (cbModeThreshold.SelectedIndex == 1)
            {
                bool valid = int.TryParse(edThresholdOccurences.Text.Trim(), out num) && 2 <= num && num <= 1000;
                if (!valid)
                {
                    tabProperties.SelectedTab = tabPageThreshold;
                    MsgBox.Show(Resources.InvalidThresholdOccurances, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    edThresholdOccurences.Focus();
                    edThresholdOccurences.SelectAll();

                    return false;
                }

                valid = int.TryParse(edThresholdInterval.Text.Trim(), out num) && 60 <= num && num <= 100000;
                if (!valid)
                {
                    tabProperties.SelectedTab = tabPageThreshold;
                    MsgBox.Show(Resources.InvalidThresholdIntervals, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    edThresholdInterval.Focus();
                    edThresholdInterval.SelectAll();

                    return false;
                }
            }

            if (cbModeThreshold.SelectedIndex == 2)
            {
                bool valid = int.TryParse(edThresholdOccurences.Text.Trim(), out num) && num > 0;
                if (!valid)
                {
                    tabProperties.SelectedTab = tabPageThreshold;
                    MsgBox.Show(Resources.InvalidThresholdOccRules, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    edThresholdOccurences.Focus();
                    edThresholdOccurences.SelectAll();
                    return false;
                }

                valid = int.TryParse(edThresholdInterval.Text.Trim(), out num) && num > 0;
                if (!valid)
                {
                    tabProperties.SelectedTab = tabPageThreshold;
                    MsgBox.Show(Resources.InvalidThresholdIntervalRules, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    edThresholdInterval.Focus();
                    edThresholdInterval.SelectAll();

                    return false;
                }
            }

            return true;
        }

        #endregion Private Methods

        #region Protected Methods

        /// <summary>
        /// Releases the designer-created components before the base form's resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DRulePropertiesBase));
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.cbClasifications = new System.Windows.Forms.ComboBox();
            this.cbNOT = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.edDescription = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.edName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.propertyPageHeader1 = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.tabPageAction = new System.Windows.Forms.TabPage();
            this.cbActions = new CommonUtils.ActionsCombo();
            this.rbUseDefault = new System.Windows.Forms.RadioButton();
            this.btnEditAction = new System.Windows.Forms.Button();
            this.rbUseProfile = new System.Windows.Forms.RadioButton();
            this.rbIgnoreEvent = new System.Windows.Forms.RadioButton();
            this.label30 = new System.Windows.Forms.Label();
            this.propertyPageHeader2 = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.tabPageThreshold = new System.Windows.Forms.TabPage();
            this.noteControl = new CommonUtils.PropertyPage.NoteControl();
            this.cbModeThreshold = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.edThresholdInterval = new System.Windows.Forms.TextBox();
            this.edThresholdOccurences = new System.Windows.Forms.TextBox();
            this.lblThresholdInterval = new System.Windows.Forms.Label();
            this.lblThresholdOccurences = new System.Windows.Forms.Label();
            this.label33 = new System.Windows.Forms.Label();
            this.propertyPageHeader3 = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.tabProperties.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.tabPageAction.SuspendLayout();
            this.tabPageThreshold.SuspendLayout();
            this.SuspendLayout();
            //
            // tabProperties
            //
            this.tabProperties.Controls.Add(this.tabPageGeneral);
            this.tabProperties.Controls.Add(this.tabPageAction);
            this.tabProperties.Controls.Add(this.tabPageThreshold);
            //
            // tabPageGeneral
            //
            this.tabPageGeneral.Controls.Add(this.cbClasifications);
            this.tabPageGeneral.Controls.Add(this.cbNOT);
            this.tabPageGeneral.Controls.Add(this.label9);
            this.tabPageGeneral.Controls.Add(this.label8);
            this.tabPageGeneral.Controls.Add(this.label5);
            this.tabPageGeneral.Controls.Add(this.edDescription);
            this.tabPageGeneral.Controls.Add(this.label2);
            this.tabPageGeneral.Controls.Add(this.edName);
            this.tabPageGeneral.Controls.Add(this.label1);
            this.tabPageGeneral.Controls.Add(this.propertyPageHeader1);
            resources.ApplyResources(this.tabPageGeneral, "tabPageGeneral");
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.UseVisualStyleBackColor = true;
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
            this.cbClasifications.SelectedIndexChanged += new System.EventHandler(this.PropertiesChange);
            //
            // cbNOT
            //
            this.cbNOT.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbNOT.FormattingEnabled = true;
            this.cbNOT.Items.AddRange(new object[] {
            resources.GetString("cbNOT.Items"),
            resources.GetString("cbNOT.Items1"),
            resources.GetString("cbNOT.Items2")});
            resources.ApplyResources(this.cbNOT, "cbNOT");
            this.cbNOT.Name = "cbNOT";
            this.cbNOT.SelectedIndexChanged += new System.EventHandler(this.PropertiesChange);
            //
            // label9
            //
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            //
            // label8
            //
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            //
            // label5
            //
            this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            //
            // edDescription
            //
            resources.ApplyResources(this.edDescription, "edDescription");
            this.edDescription.Name = "edDescription";
            this.edDescription.TextChanged += new System.EventHandler(this.PropertiesChange);
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            //
            // edName
            //
            resources.ApplyResources(this.edName, "edName");
            this.edName.Name = "edName";
            this.edName.TextChanged += new System.EventHandler(this.PropertiesChange);
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // propertyPageHeader1
            //
            resources.ApplyResources(this.propertyPageHeader1, "propertyPageHeader1");
            this.propertyPageHeader1.Image = global::ScanningProfiles.Properties.Resources.profile32;
            this.propertyPageHeader1.Name = "propertyPageHeader1";
            this.propertyPageHeader1.TabStop = false;
            //
            // tabPageAction
            //
            this.tabPageAction.Controls.Add(this.cbActions);
            this.tabPageAction.Controls.Add(this.rbUseDefault);
            this.tabPageAction.Controls.Add(this.btnEditAction);
            this.tabPageAction.Controls.Add(this.rbUseProfile);
            this.tabPageAction.Controls.Add(this.rbIgnoreEvent);
            this.tabPageAction.Controls.Add(this.label30);
            this.tabPageAction.Controls.Add(this.propertyPageHeader2);
            resources.ApplyResources(this.tabPageAction, "tabPageAction");
            this.tabPageAction.Name = "tabPageAction";
            this.tabPageAction.UseVisualStyleBackColor = true;
            //
            // cbActions
            //
            this.cbActions.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbActions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbActions.FormattingEnabled = true;
            resources.ApplyResources(this.cbActions, "cbActions");
            this.cbActions.Name = "cbActions";
            this.cbActions.SelectedIndexChanged += new System.EventHandler(this.CbActions_SelectedIndexChanged);
            //
            // rbUseDefault
            //
            resources.ApplyResources(this.rbUseDefault, "rbUseDefault");
            this.rbUseDefault.Checked = true;
            this.rbUseDefault.Name = "rbUseDefault";
            this.rbUseDefault.TabStop = true;
            this.rbUseDefault.UseVisualStyleBackColor = true;
            this.rbUseDefault.CheckedChanged += new System.EventHandler(this.PropertiesChange);
            //
            // btnEditAction
            //
            resources.ApplyResources(this.btnEditAction, "btnEditAction");
            this.btnEditAction.Name = "btnEditAction";
            this.btnEditAction.UseVisualStyleBackColor = true;
            this.btnEditAction.Click += new System.EventHandler(this.BtnEditAction_Click);
            //
            // rbUseProfile
            //
            resources.ApplyResources(this.rbUseProfile, "rbUseProfile");
            this.rbUseProfile.Name = "rbUseProfile";
            this.rbUseProfile.UseVisualStyleBackColor = true;
            this.rbUseProfile.CheckedChanged += new System.EventHandler(this.PropertiesChange);
            //
            // rbIgnoreEvent
            //
            resources.ApplyResources(this.rbIgnoreEvent, "rbIgnoreEvent");
            this.rbIgnoreEvent.Name = "rbIgnoreEvent";
            this.rbIgnoreEvent.UseVisualStyleBackColor = true;
            this.rbIgnoreEvent.CheckedChanged += new System.EventHandler(this.PropertiesChange);
            //
            // label30
            //
            resources.ApplyResources(this.label30, "label30");
            this.label30.Name = "label30";
            //
            // propertyPageHeader2
            //
            resources.ApplyResources(this.propertyPageHeader2, "propertyPageHeader2");
            this.propertyPageHeader2.Image = global::ScanningProfiles.Properties.Resources.profile32;
            this.propertyPageHeader2.Name = "propertyPageHeader2";
            this.propertyPageHeader2.TabStop = false;
            //
            // tabPageThreshold
            //
            this.tabPageThreshold.Controls.Add(this.noteControl);
            this.tabPageThreshold.Controls.Add(this.cbModeThreshold);
            this.tabPageThreshold.Controls.Add(this.label3);
            this.tabPageThreshold.Controls.Add(this.edThresholdInterval);
            this.tabPageThreshold.Controls.Add(this.edThresholdOccurences);
            this.tabPageThreshold.Controls.Add(this.lblThresholdInterval);
            this.tabPageThreshold.Controls.Add(this.lblThresholdOccurences);
            this.tabPageThreshold.Controls.Add(this.label33);
            this.tabPageThreshold.Controls.Add(this.propertyPageHeader3);
            resources.ApplyResources(this.tabPageThreshold, "tabPageThreshold");
            this.tabPageThreshold.Name = "tabPageThreshold";
            this.tabPageThreshold.UseVisualStyleBackColor = true;
            //
            // noteControl
            //
            this.noteControl.Image = ((System.Drawing.Image)(resources.GetObject("noteControl.Image")));
            resources.ApplyResources(this.noteControl, "noteControl");
            this.noteControl.Name = "noteControl";
            //
            // cbModeThreshold
            //
            this.cbModeThreshold.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbModeThreshold.FormattingEnabled = true;
            this.cbModeThreshold.Items.AddRange(new object[] {
            resources.GetString("cbModeThreshold.Items"),
            resources.GetString("cbModeThreshold.Items1"),
            resources.GetString("cbModeThreshold.Items2")});
            resources.ApplyResources(this.cbModeThreshold, "cbModeThreshold");
            this.cbModeThreshold.Name = "cbModeThreshold";
            this.cbModeThreshold.SelectedIndexChanged += new System.EventHandler(this.CbModeThreshold_SelectedIndexChanged);
            //
            // label3
            //
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            //
            // edThresholdInterval
            //
            resources.ApplyResources(this.edThresholdInterval, "edThresholdInterval");
            this.edThresholdInterval.Name = "edThresholdInterval";
            this.edThresholdInterval.TextChanged += new System.EventHandler(this.EdThresholdInterval_TextChanged);
            this.edThresholdInterval.KeyDown += new System.Windows.Forms.KeyEventHandler(this.EdThresholdOccurences_KeyDown);
            //
            // edThresholdOccurences
            //
            resources.ApplyResources(this.edThresholdOccurences, "edThresholdOccurences");
            this.edThresholdOccurences.Name = "edThresholdOccurences";
            this.edThresholdOccurences.TextChanged += new System.EventHandler(this.EdThresholdInterval_TextChanged);
            this.edThresholdOccurences.KeyDown += new System.Windows.Forms.KeyEventHandler(this.EdThresholdOccurences_KeyDown);
            //
            // lblThresholdInterval
            //
            resources.ApplyResources(this.lblThresholdInterval, "lblThresholdInterval");
            this.lblThresholdInterval.Name = "lblThresholdInterval";
            //
            // lblThresholdOccurences
            //
            resources.ApplyResources(this.lblThresholdOccurences, "lblThresholdOccurences");
            this.lblThresholdOccurences.Name = "lblThresholdOccurences";
            //
            // label33
            //
            resources.ApplyResources(this.label33, "label33");
            this.label33.Name = "label33";
            //
            // propertyPageHeader3
            //
            resources.ApplyResources(this.propertyPageHeader3, "propertyPageHeader3");
            this.propertyPageHeader3.Image = global::ScanningProfiles.Properties.Resources.profile32;
            this.propertyPageHeader3.Name = "propertyPageHeader3";
            this.propertyPageHeader3.TabStop = false;
            //
            // DRulePropertiesBase
            //
            this.AcceptButton = this.OK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.Cancel;
            this.Name = "DRulePropertiesBase";
            this.SaveData += new CommonUtils.PropertyPage.PropertyPageBase.SaveDataDelegate(this.DRulePropertiesBase_SaveData);
            this.ValidateData += new CommonUtils.PropertyPage.PropertyPageBase.ValidateDataDelegate(this.DRulePropertiesBase_ValidateData);
            this.Load += new System.EventHandler(this.DRulePropertiesBase_Load);
            this.tabProperties.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageGeneral.PerformLayout();
            this.tabPageAction.ResumeLayout(false);
            this.tabPageAction.PerformLayout();
            this.tabPageThreshold.ResumeLayout(false);
            this.tabPageThreshold.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader1;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader2;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader3;
        private System.Windows.Forms.ComboBox cbClasifications;
        private System.Windows.Forms.ComboBox cbNOT;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox edDescription;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox edName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rbUseDefault;
        private System.Windows.Forms.Button btnEditAction;
        private System.Windows.Forms.RadioButton rbUseProfile;
        private System.Windows.Forms.RadioButton rbIgnoreEvent;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.Label lblThresholdInterval;
        private System.Windows.Forms.Label lblThresholdOccurences;
        private System.Windows.Forms.Label label33;
        /// <summary>
        /// Owner-drawn combo whose items carry a profile ID and action flags. Guid.Empty marks the
        /// "new profile" placeholder.
        /// </summary>
        private CommonUtils.ActionsCombo cbActions;
        private System.Windows.Forms.TextBox edThresholdInterval;
        private System.Windows.Forms.TextBox edThresholdOccurences;
        /// <summary>
        /// Protected tab pages. The validators switch tabProperties to them when a check fails.
        /// </summary>
        protected System.Windows.Forms.TabPage tabPageGeneral;
        protected System.Windows.Forms.TabPage tabPageAction;
        protected System.Windows.Forms.TabPage tabPageThreshold;
        private System.Windows.Forms.ComboBox cbModeThreshold;
        private System.Windows.Forms.Label label3;
        private CommonUtils.PropertyPage.NoteControl noteControl;
    }
}
