namespace CommonUtils.PropertyPage
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The property dialog: tabs above, OK and Cancel beneath. OK asks every ValidateData handler in turn,
    /// raises SaveData unless the page holds nothing to save, and closes with OK; on a read-only page
    /// it shows the rights message and closes with Cancel.
    /// </summary>
    public class PropertyPageBase : Form
    {
        public delegate void SaveDataDelegate(bool isNew, PropertyPageBase sender);
        public delegate bool ValidateDataDelegate();

        /// <summary>
        /// Writes the page into its data object; handlers run in the order they were added
        /// </summary>
        public event SaveDataDelegate SaveData;

        /// <summary>
        /// Checks the page; the first handler that answers false keeps the dialog open
        /// </summary>
        public event ValidateDataDelegate ValidateData;

        protected TabControl tabProperties;
        protected Button OK;
        protected Button Cancel;

        public PropertyPageBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The object that the page edits
        /// </summary>
        public object DataObject { get; set; }

        /// <summary>
        /// The page edits an object that does not exist yet
        /// </summary>
        public bool IsNew { get; private set; }

        /// <summary>
        /// The page holds changes not saved yet
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// The user may look but not save
        /// </summary>
        public bool IsReadOnly { get; set; }

        public void Initialize(bool isNew, bool readOnly, object dataObject)
        {
            IsNew = isNew;
            IsReadOnly = readOnly;
            DataObject = dataObject;
        }

        private void OK_Click(object sender, EventArgs e)
        {
            if (IsReadOnly)
            {
                MsgBox.Show("You do not have enough rights for this operation.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                DialogResult = DialogResult.Cancel;
                return;
            }
            if (ValidateData != null)
            {
                foreach (ValidateDataDelegate validate in ValidateData.GetInvocationList())
                {
                    if (!validate())
                        return;
                }
            }
            if ((IsDirty || IsNew) && SaveData != null)
            {
                SaveData(IsNew, this);
                IsDirty = false;
            }
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.tabProperties = new TabControl();
            this.OK = new Button();
            this.Cancel = new Button();
            this.SuspendLayout();
            this.tabProperties.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabProperties.Location = new Point(8, 8);
            this.tabProperties.Name = "tabProperties";
            this.tabProperties.Size = new Size(384, 346);
            this.tabProperties.TabIndex = 0;
            this.OK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.OK.Location = new Point(236, 364);
            this.OK.Name = "OK";
            this.OK.Size = new Size(75, 23);
            this.OK.TabIndex = 1;
            this.OK.Text = "OK";
            this.OK.Click += new EventHandler(this.OK_Click);
            this.Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.Cancel.DialogResult = DialogResult.Cancel;
            this.Cancel.Location = new Point(317, 364);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new Size(75, 23);
            this.Cancel.TabIndex = 2;
            this.Cancel.Text = "Cancel";
            this.ClientSize = new Size(400, 395);
            this.Controls.Add(this.tabProperties);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
