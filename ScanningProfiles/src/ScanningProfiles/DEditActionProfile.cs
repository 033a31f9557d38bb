/*
 * A fixed-size dialog for creating or editing an action profile, with a name box above a group
 * holding an ActionsControl, plus OK and Cancel. Initialize fills the controls from a profile and
 * remembers its Id, or sets Guid.Empty for a new profile. OK closes the dialog only when the
 * trimmed name is not empty and no profile with a different Id already has that name, as looked up
 * through ProfilesManager. Otherwise it shows a warning and returns focus to the name box. The
 * result is read back from ProfileName and actionsControl.
 */
namespace ScanningProfiles
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using CommonUtils;
    using selmcrmi.ProfilesSettings;

    /// <summary>
    /// Creates or edits an action profile: its name (required, unique among the profiles) and its
    /// actions. The caller reads ProfileName and actionsControl after OK and stores the profile.
    /// </summary>
    public class DEditActionProfile : Form
    {
        public CalvaTro.IFramework Framework;

        /// <summary>
        /// Public so that the caller can read the chosen actions and the recipient and folder lists
        /// after OK.
        /// </summary>
        public ActionsControl actionsControl;

        private readonly TextBox edName;
        /// <summary>
        /// Holds the Id of the profile being edited, or Guid.Empty for a new one. ok_Click uses it
        /// so that a profile keeping its own name is not taken for a duplicate.
        /// </summary>
        private Guid profileId;

        public DEditActionProfile()
        {
            Label label = new Label();
            label.Text = "Profile &name:";
            label.AutoSize = true;
            label.Location = new Point(12, 15);
            edName = new TextBox();
            edName.Name = "edName";
            edName.Location = new Point(100, 12);
            edName.Width = 250;
            GroupBox group = new GroupBox();
            group.Text = "Actions";
            group.Location = new Point(12, 44);
            actionsControl = new ActionsControl();
            actionsControl.Location = new Point(8, 18);
            // The group is sized from the actions control's height plus room for its caption, and
            // the buttons and client size are derived from the group's bottom, so the dialog grows
            // with the control.
            group.Size = new Size(338, actionsControl.Height + 26);
            group.Controls.Add(actionsControl);
            Button ok = new Button();
            ok.Text = "OK";
            ok.Location = new Point(194, group.Bottom + 10);
            // OK has no DialogResult of its own. ok_Click sets it only after both checks pass, so
            // a failed check leaves the dialog open.
            ok.Click += ok_Click;
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(275, ok.Top);
            Controls.AddRange(new Control[] { label, edName, group, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(362, ok.Bottom + 12);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// The name typed, without spaces around it
        /// </summary>
        public string ProfileName
        {
            // Every read trims the text, so a name of only spaces counts as empty in ok_Click, and
            // "  Logs " is checked and returned as "Logs".
            get { return edName.Text.Trim(); }
        }

        /// <summary>
        /// Shows the profile to edit, or an empty one for a new profile (null)
        /// </summary>
        public void Initialize(ActionProfile profile)
        {
            // A new profile keeps the controls' defaults: an empty name, every action unchecked
            // and empty lists.
            if (profile == null)
            {
                Text = "New action profile";
                profileId = Guid.Empty;
                return;
            }
            Text = profile.Name + " " + Properties.Resources.Properties;
            profileId = profile.Id;
            edName.Text = profile.Name;
            actionsControl.Archive = profile.Archive;
            actionsControl.SendEmail = profile.SendEmailNotification;
            // The recipient and folder lists are passed to the control, which keeps them without
            // showing or editing them.
            actionsControl.EmailGroups = profile.EmailNotificationGroups;
            actionsControl.EmailUsers = profile.EmailNotificationUsers;
            actionsControl.SendNetMessage = profile.SendNetMessage;
            actionsControl.NetMessageGroups = profile.NetMessageGroups;
            actionsControl.NetMessageUsers = profile.NetMessageUsers;
            actionsControl.SendSMSMessage = profile.SendSMSNotification;
            actionsControl.SmsGroups = profile.SmsMessageGroups;
            actionsControl.SmsUsers = profile.SmsMessageUsers;
            actionsControl.RunFile = profile.RunFile;
            // A null path becomes an empty text through the FileToExecute setter.
            actionsControl.FileToExecute = profile.RunFilePath;
            actionsControl.SendSNMPMessage = profile.SendSNMPTrapsAlert;
            actionsControl.ScanComputer = profile.ScanComputer;
            actionsControl.RunChecksOnComputer = profile.RunChecksOnComputer;
            actionsControl.ChecksFolders = profile.ChecksFoldersIds;
        }

        /// <summary>
        /// Checks for an empty name first, then for a duplicate name. Each failure shows a warning,
        /// focuses the name box and returns without setting DialogResult.
        /// </summary>
        private void ok_Click(object sender, EventArgs e)
        {
            if (ProfileName.Length == 0)
            {
                MsgBox.Show("Type a name for the action profile.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                edName.Focus();
                return;
            }
            // the callers read a new profile back by its name
            ActionProfile other = ProfilesManager.GetActionProfileByName(ProfileName);
            // A match with the same Id is the edited profile itself. For a new profile, profileId
            // is Guid.Empty, so any existing profile of this name blocks it.
            if (other != null && other.Id != profileId)
            {
                MsgBox.Show("An action profile of this name exists already.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                edName.Focus();
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
