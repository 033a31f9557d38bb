/*
 * A checked list of the values of RulesConfig.MANDATORY_LOG_FORMATS, with OK and Cancel closing
 * the dialog through their DialogResult. Set Formats before showing the dialog to check the
 * matching items, and read it after OK to get the checked ones in list order.
 */
namespace ScanningProfiles
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using selmcrmi.RulesConfig;

    /// <summary>
    /// Picks the log formats a rule applies to (windows, syslog, text, sql, snmp, oracle, monitoring).
    /// </summary>
    public class DlgSelectLogFormat : Form
    {
        private readonly CheckedListBox lstFormats;

        public DlgSelectLogFormat()
        {
            Text = "Log formats";
            lstFormats = new CheckedListBox();
            lstFormats.CheckOnClick = true;
            lstFormats.Location = new Point(12, 12);
            lstFormats.Size = new Size(220, 130);
            // Only these values can be chosen, so a format not in this collection can never come
            // back checked.
            foreach (string format in RulesConfig.MANDATORY_LOG_FORMATS.Values)
                lstFormats.Items.Add(format);
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(76, lstFormats.Bottom + 10);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(157, ok.Top);
            Controls.AddRange(new Control[] { lstFormats, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(244, ok.Bottom + 12);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// The checked formats
        /// </summary>
        public List<string> Formats
        {
            get
            {
                List<string> formats = new List<string>();
                // CheckedItems follows the list's order, not the order in which the formats were
                // checked or given to the setter.
                foreach (object item in lstFormats.CheckedItems)
                    formats.Add((string)item);
                return formats;
            }
            set
            {
                // Every item is set, so earlier checks are cleared and null unchecks all. Matching
                // is exact and case-sensitive, and given names not in the list are ignored; for
                // example, if only "text" is listed, setting "text" and "Text" checks just that
                // one item.
                for (int i = 0; i < lstFormats.Items.Count; i++)
                    lstFormats.SetItemChecked(i, value != null && value.Contains((string)lstFormats.Items[i]));
            }
        }
    }
}
