/*
 * Shows a small fixed-size modal dialog that asks for one event log name. OK checks the trimmed
 * name and closes the dialog only when the name is not empty and no known log table already has
 * it; otherwise it shows a warning and returns focus to the text box. Cancel closes the dialog
 * through CancelButton without any check.
 */
namespace ConfigCustomLogs
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using CommonUtils;
    using selmcrmi.DbStructure;

    /// <summary>
    /// Asks the name of a custom Windows event log to add; refuses an empty name and a log the event
    /// store knows already.
    /// </summary>
    public class DNewCustomLog : Form
    {
        private readonly TextBox edName;

        public DNewCustomLog()
        {
            Text = "New custom log";
            Label label = new Label();
            label.Text = "Event log &name:";
            label.AutoSize = true;
            label.Location = new Point(12, 15);
            edName = new TextBox();
            edName.Location = new Point(110, 12);
            edName.Width = 200;
            Button ok = new Button();
            ok.Text = "OK";
            ok.Location = new Point(154, 44);
            // The OK button has no DialogResult of its own, so the form stays open until ok_Click
            // sets one after the checks pass.
            ok.Click += ok_Click;
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(235, 44);
            Controls.AddRange(new Control[] { label, edName, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(322, 79);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// The log name typed, without spaces around it
        /// </summary>
        public string LogName
        {
            // The name is trimmed on every read, so "  Security " is both checked and returned as
            // "Security".
            get { return edName.Text.Trim(); }
        }

        private void ok_Click(object sender, EventArgs e)
        {
            // The message stays null when both checks pass. The duplicate check ignores case, so
            // "application" matches a known "Application".
            string message = null;
            if (LogName.Length == 0)
                message = "Type the name of the event log.";
            else if (DbStructureInfo.GetLogTables().Exists(l => string.Equals(l.LogName, LogName, StringComparison.OrdinalIgnoreCase)))
                message = "This log is known already.";
            if (message != null)
            {
                MsgBox.Show(message, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                edName.Focus();
                return;
            }
            // Setting DialogResult closes the modal form with OK.
            DialogResult = DialogResult.OK;
        }
    }
}
