/*
 * Shows an action profile's actions as a column of check boxes, with the run-file path box placed
 * under Run a file, and exposes each box as a bool property that reads and writes its Checked
 * state. The recipient and check-folder lists are plain public fields that the control itself
 * neither shows nor changes. The path box is enabled only while Run a file is checked. Layout
 * follows the order of creation, since each new check box is placed under the last control added.
 */
namespace ScanningProfiles
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The actions of an action profile, one check box each; the file to run beside Run file. The
    /// recipients (groups and users) and check folders are kept as they were given.
    /// </summary>
    public class ActionsControl : UserControl
    {
        private readonly CheckBox chkArchive;
        private readonly CheckBox chkEmail;
        private readonly CheckBox chkNetMessage;
        private readonly CheckBox chkSms;
        private readonly CheckBox chkRunFile;
        private readonly CheckBox chkSnmp;
        private readonly CheckBox chkScan;
        private readonly CheckBox chkChecks;
        private readonly TextBox edFile;

        public ActionsControl()
        {
            // The order of these calls is the layout. NewCheck stacks each box under the last
            // added control, so the path box is added right after Run a file to sit beneath it,
            // indented to 24. The control's height is then taken from the last box plus a 4-pixel
            // margin.
            chkArchive = NewCheck("&Archive the events");
            chkEmail = NewCheck("Send an &e-mail notification");
            chkNetMessage = NewCheck("Send a &net message");
            chkSms = NewCheck("Send an &SMS notification");
            chkRunFile = NewCheck("&Run a file:");
            edFile = new TextBox();
            edFile.Location = new Point(24, chkRunFile.Bottom);
            edFile.Width = 290;
            edFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(edFile);
            chkSnmp = NewCheck("Send an SNMP &trap");
            chkScan = NewCheck("S&can the computer");
            chkChecks = NewCheck("Run chec&ks on the computer");
            // Keeps the path box enabled only while Run a file is checked. The handler fires only
            // on a change, so the next line disables the box to match the initial unchecked state.
            chkRunFile.CheckedChanged += (s, e) => edFile.Enabled = chkRunFile.Checked;
            edFile.Enabled = false;
            Size = new Size(330, chkChecks.Bottom + 4);
        }

        public bool Archive { get { return chkArchive.Checked; } set { chkArchive.Checked = value; } }
        public bool SendEmail { get { return chkEmail.Checked; } set { chkEmail.Checked = value; } }
        public bool SendNetMessage { get { return chkNetMessage.Checked; } set { chkNetMessage.Checked = value; } }
        public bool SendSMSMessage { get { return chkSms.Checked; } set { chkSms.Checked = value; } }
        public bool RunFile { get { return chkRunFile.Checked; } set { chkRunFile.Checked = value; } }
        public bool SendSNMPMessage { get { return chkSnmp.Checked; } set { chkSnmp.Checked = value; } }
        public bool ScanComputer { get { return chkScan.Checked; } set { chkScan.Checked = value; } }
        public bool RunChecksOnComputer { get { return chkChecks.Checked; } set { chkChecks.Checked = value; } }

        /// <summary>
        /// Null is stored as an empty string, so the getter never returns null. For example, a
        /// profile with no run-file path reads back as "".
        /// </summary>
        public string FileToExecute { get { return edFile.Text; } set { edFile.Text = value ?? ""; } }

        /// <summary>
        /// These are public fields that the control never displays. An assignment replaces the list
        /// reference, so the control holds whatever list the caller gives it.
        /// </summary>
        public List<Guid> EmailGroups = new List<Guid>();
        public List<Guid> EmailUsers = new List<Guid>();
        public List<Guid> NetMessageGroups = new List<Guid>();
        public List<Guid> NetMessageUsers = new List<Guid>();
        public List<Guid> SmsGroups = new List<Guid>();
        public List<Guid> SmsUsers = new List<Guid>();
        public List<Guid> ChecksFolders = new List<Guid>();

        /// <summary>
        /// Places the box 4 pixels under the bottom of the last control added, or at top 4 for the
        /// first. For example, if the last control ends at 27, the new box starts at 31; AutoSize
        /// then sets its height.
        /// </summary>
        private CheckBox NewCheck(string text)
        {
            CheckBox check = new CheckBox();
            check.Text = text;
            check.AutoSize = true;
            check.Location = new Point(4, Controls.Count == 0 ? 4 : Controls[Controls.Count - 1].Bottom + 4);
            Controls.Add(check);
            return check;
        }
    }
}
