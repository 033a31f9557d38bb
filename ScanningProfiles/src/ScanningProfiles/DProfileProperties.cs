/*
 * Provides a property dialog for editing the name and description of a RuleFolder, which is held
 * as the page's DataObject. On load, the folder's values are copied into the two text boxes. Any
 * typing in either box marks the page dirty. The ValidateData handler trims the name and rejects
 * it if empty, and the SaveData handler writes both boxes back to the folder.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using selmcrmi.RulesConfig;
using CommonUtils;
using CommonUtils.PropertyPage;
using global::ScanningProfiles.Properties;

namespace ScanningProfiles
{
    public class DProfileProperties : PropertyPageBase
    {
        private IContainer components;
        private TabPage tabPageGeneral;
        private PropertyPageHeader propertyPageHeader1;
        private TextBox edDescription;
        private Label label2;
        private TextBox edName;
        private Label label1;

        public DProfileProperties()
        {
            InitializeComponent();
        }

        public RuleFolder Folder
        {
            // Yields null when DataObject is not a RuleFolder, and Load and SaveData dereference
            // it, so a folder must be assigned before the page is shown.
            get { return (base.DataObject as RuleFolder); }
            set { base.DataObject = value; }
        }

        private void DProfilePropertiesLoad(object sender, EventArgs e)
        {
            edName.Text = Folder.Name;
            edDescription.Text = Folder.Description;

            if (IsNew)
            {
                Text = ScanningProfiles.Properties.Resources.NewProfile;
            }
            else
            {
                Text = Folder.Name + " " + ScanningProfiles.Properties.Resources.Properties;
                // Filling the boxes above fires TextChanged, which runs ValueChanged and sets
                // IsDirty; resetting it here makes an existing folder open unchanged, while a new
                // folder stays dirty.
                IsDirty = false;
            }
            edName.SelectAll();
        }

        private void DProfilePropertiesSaveData(bool isNew, PropertyPageBase sender)
        {
            Folder.Name = edName.Text;
            Folder.Description = edDescription.Text;
        }

        private bool DProfilePropertiesValidateData()
        {
            // The trimmed name is written back into the box, so an entry of only spaces becomes
            // empty and fails the check below.
            edName.Text = edName.Text.Trim();

            if (edName.Text.Length == 0)
            {
                MsgBox.Show(ScanningProfiles.Properties.Resources.InvalidFolderName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                edName.Focus();
                // Returning false rejects the data and leaves focus on the name box for
                // correction.
                return false;
            }

            return true;
        }

        private void ValueChanged(object sender, EventArgs e)
        {
            // Wired to TextChanged of both edName and edDescription in InitializeComponent.
            IsDirty = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the General tab inside the inherited tabProperties control, applies localized
        /// layout from resources, hooks the load, validate, save and text-change handlers, and
        /// makes the inherited OK and Cancel buttons the form's accept and cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DProfileProperties));
            this.tabPageGeneral = new TabPage();
            this.edDescription = new TextBox();
            this.label2 = new Label();
            this.edName = new TextBox();
            this.label1 = new Label();
            this.propertyPageHeader1 = new PropertyPageHeader();
            this.tabProperties.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabProperties
            // 
            this.tabProperties.Controls.Add(this.tabPageGeneral);
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.edDescription);
            this.tabPageGeneral.Controls.Add(this.label2);
            this.tabPageGeneral.Controls.Add(this.edName);
            this.tabPageGeneral.Controls.Add(this.label1);
            this.tabPageGeneral.Controls.Add(this.propertyPageHeader1);
            resources.ApplyResources(this.tabPageGeneral, "tabPageGeneral");
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.UseVisualStyleBackColor = true;
            // 
            // edDescription
            // 
            this.edDescription.AcceptsReturn = true;
            resources.ApplyResources(this.edDescription, "edDescription");
            this.edDescription.Name = "edDescription";
            this.edDescription.TextChanged += new EventHandler(this.ValueChanged);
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
            this.edName.TextChanged += new EventHandler(this.ValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // propertyPageHeader1
            // 
            resources.ApplyResources(this.propertyPageHeader1, "propertyPageHeader1");
            this.propertyPageHeader1.Image = ScanningProfiles.Properties.Resources.icoFolder;
            this.propertyPageHeader1.Name = "propertyPageHeader1";
            this.propertyPageHeader1.TabStop = false;
            // 
            // DProfileProperties
            // 
            this.AcceptButton = this.OK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.Cancel;
            this.Name = "DProfileProperties";
            this.SaveData += new PropertyPageBase.SaveDataDelegate(this.DProfilePropertiesSaveData);
            this.ValidateData += new PropertyPageBase.ValidateDataDelegate(this.DProfilePropertiesValidateData);
            this.Load += new EventHandler(this.DProfilePropertiesLoad);
            this.tabProperties.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageGeneral.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
