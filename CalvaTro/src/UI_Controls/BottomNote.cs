/*
 * A one-line strip of three docked child controls: the icon chosen by Type on the left, the note
 * text in the middle and a close image on the right. A click on the text becomes ClickAction only
 * while IsClickable is set. A click on the image always becomes Close, and the note does not hide
 * itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaTro.UI_Controls
{
    /// <summary>
    /// A one-line note at the bottom of the main window: an icon for its type, the text (a link
    /// when clickable) and a close button.
    /// </summary>
    [ToolboxItem(false)]
    public class BottomNote : UserControl
    {
        private PictureBox pictureIcon;
        private Label labelText;
        private PictureBox pictureClose;
        private BottomNoteType type;
        private bool isClickable;

        /// <summary>
        /// The text was clicked while the note is clickable
        /// </summary>
        public event EventHandler ClickAction;

        /// <summary>
        /// The close button was clicked
        /// </summary>
        public event EventHandler Close;

        public BottomNote()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because the setter writes
            // pictureIcon.Image.
            Type = BottomNoteType.Information;
        }

        public string NoteText
        {
            get { return labelText.Text; }
            set { labelText.Text = value; }
        }

        public BottomNoteType Type
        {
            get { return type; }
            set
            {
                type = value;
                // Only Error and Warning have their own images; Information and any other value
                // get the info image.
                switch (type)
                {
                    case BottomNoteType.Error:
                        pictureIcon.Image = Properties.Resources.error;
                        break;
                    case BottomNoteType.Warning:
                        pictureIcon.Image = Properties.Resources.warning;
                        break;
                    default:
                        pictureIcon.Image = Properties.Resources.info;
                        break;
                }
            }
        }

        /// <summary>
        /// A clickable note shows its text as a link.
        /// </summary>
        public bool IsClickable
        {
            get { return isClickable; }
            set
            {
                isClickable = value;
                labelText.Cursor = value ? Cursors.Hand : Cursors.Default;
                // A new Font is built from the current one with only the style changed, so the
                // family and size stay; false takes the underline off again.
                labelText.Font = new Font(labelText.Font, value ? FontStyle.Underline : FontStyle.Regular);
            }
        }

        private void labelText_Click(object sender, EventArgs e)
        {
            // The hand cursor and the underline only show the state; this check is what keeps a
            // non-clickable note from raising ClickAction.
            if (isClickable && ClickAction != null)
                ClickAction(this, e);
        }

        private void pictureClose_Click(object sender, EventArgs e)
        {
            if (Close != null)
                Close(this, e);
        }

        /// <summary>
        /// labelText is added first, so it sits at the front of the z-order. WinForms docks from
        /// the back, so the two images take their edges first and the Fill label gets only the
        /// space between them.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureIcon = new System.Windows.Forms.PictureBox();
            this.labelText = new System.Windows.Forms.Label();
            this.pictureClose = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // pictureIcon
            // 
            this.pictureIcon.Dock = System.Windows.Forms.DockStyle.Left;
            this.pictureIcon.Size = new System.Drawing.Size(24, 22);
            this.pictureIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            // 
            // labelText
            // 
            this.labelText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelText.Click += new System.EventHandler(this.labelText_Click);
            // 
            // pictureClose
            // 
            this.pictureClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureClose.Dock = System.Windows.Forms.DockStyle.Right;
            this.pictureClose.Image = Properties.Resources.Close;
            this.pictureClose.Size = new System.Drawing.Size(22, 22);
            this.pictureClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureClose.Click += new System.EventHandler(this.pictureClose_Click);
            // 
            // BottomNote
            // 
            this.Controls.Add(this.labelText);
            this.Controls.Add(this.pictureClose);
            this.Controls.Add(this.pictureIcon);
            this.Name = "BottomNote";
            this.Size = new System.Drawing.Size(600, 24);
            this.ResumeLayout(false);
        }
    }
}
