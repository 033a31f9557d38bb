namespace ConfigUpdater
{
    partial class DConfig
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DConfig));
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.propertyPageHeader1 = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.cbUpdatePeriod = new System.Windows.Forms.ComboBox();
            this.pnlControls = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ckSendAlerts = new System.Windows.Forms.CheckBox();
            this.ckShowMsgs = new System.Windows.Forms.CheckBox();
            this.rbUpdNotify = new System.Windows.Forms.RadioButton();
            this.rbUpdAutomatically = new System.Windows.Forms.RadioButton();
            this.ckCheckForUpdates = new System.Windows.Forms.CheckBox();
            this.btUpdate = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.bwRunUpdater = new System.ComponentModel.BackgroundWorker();
            this.tabPageProxySettings = new System.Windows.Forms.TabPage();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label8 = new System.Windows.Forms.Label();
            this.groupBoxSettings = new System.Windows.Forms.GroupBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.textBoxUserName = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.checkBoxProxyAuth = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxPort = new System.Windows.Forms.TextBox();
            this.textBoxAddress = new System.Windows.Forms.TextBox();
            this.checkBoxUseProxy = new System.Windows.Forms.CheckBox();
            this.propertyPageHeader2 = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.tabProperties.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.pnlControls.SuspendLayout();
            this.tabPageProxySettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBoxSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabProperties
            // 
            this.tabProperties.Controls.Add(this.tabPage1);
            this.tabProperties.Controls.Add(this.tabPageProxySettings);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.propertyPageHeader1);
            this.tabPage1.Controls.Add(this.cbUpdatePeriod);
            this.tabPage1.Controls.Add(this.pnlControls);
            this.tabPage1.Controls.Add(this.ckCheckForUpdates);
            this.tabPage1.Controls.Add(this.btUpdate);
            this.tabPage1.Controls.Add(this.label1);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // propertyPageHeader1
            // 
            resources.ApplyResources(this.propertyPageHeader1, "propertyPageHeader1");
            this.propertyPageHeader1.Image = global::ConfigUpdater.Properties.Resources.Logging32;
            ((System.Windows.Forms.Control)(this.propertyPageHeader1)).Name = "propertyPageHeader1";
            ((System.Windows.Forms.Control)(this.propertyPageHeader1)).TabStop = false;
            // 
            // cbUpdatePeriod
            // 
            this.cbUpdatePeriod.FormattingEnabled = true;
            this.cbUpdatePeriod.Items.AddRange(new object[] {
            resources.GetString("cbUpdatePeriod.Items"),
            resources.GetString("cbUpdatePeriod.Items1")});
            resources.ApplyResources(this.cbUpdatePeriod, "cbUpdatePeriod");
            this.cbUpdatePeriod.Name = "cbUpdatePeriod";
            this.cbUpdatePeriod.SelectedIndexChanged += new System.EventHandler(this.cbUpdatePeriod_SelectedIndexChanged);
            // 
            // pnlControls
            // 
            this.pnlControls.Controls.Add(this.label3);
            this.pnlControls.Controls.Add(this.label2);
            this.pnlControls.Controls.Add(this.ckSendAlerts);
            this.pnlControls.Controls.Add(this.ckShowMsgs);
            this.pnlControls.Controls.Add(this.rbUpdNotify);
            this.pnlControls.Controls.Add(this.rbUpdAutomatically);
            resources.ApplyResources(this.pnlControls, "pnlControls");
            this.pnlControls.Name = "pnlControls";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // ckSendAlerts
            // 
            resources.ApplyResources(this.ckSendAlerts, "ckSendAlerts");
            this.ckSendAlerts.Name = "ckSendAlerts";
            this.ckSendAlerts.UseVisualStyleBackColor = true;
            this.ckSendAlerts.CheckedChanged += new System.EventHandler(this.OnChange);
            // 
            // ckShowMsgs
            // 
            resources.ApplyResources(this.ckShowMsgs, "ckShowMsgs");
            this.ckShowMsgs.Name = "ckShowMsgs";
            this.ckShowMsgs.UseVisualStyleBackColor = true;
            this.ckShowMsgs.CheckedChanged += new System.EventHandler(this.OnChange);
            // 
            // rbUpdNotify
            // 
            resources.ApplyResources(this.rbUpdNotify, "rbUpdNotify");
            this.rbUpdNotify.Name = "rbUpdNotify";
            this.rbUpdNotify.TabStop = true;
            this.rbUpdNotify.UseVisualStyleBackColor = true;
            this.rbUpdNotify.CheckedChanged += new System.EventHandler(this.OnChange);
            // 
            // rbUpdAutomatically
            // 
            resources.ApplyResources(this.rbUpdAutomatically, "rbUpdAutomatically");
            this.rbUpdAutomatically.Name = "rbUpdAutomatically";
            this.rbUpdAutomatically.TabStop = true;
            this.rbUpdAutomatically.UseVisualStyleBackColor = true;
            this.rbUpdAutomatically.CheckedChanged += new System.EventHandler(this.OnChange);
            // 
            // ckCheckForUpdates
            // 
            resources.ApplyResources(this.ckCheckForUpdates, "ckCheckForUpdates");
            this.ckCheckForUpdates.Name = "ckCheckForUpdates";
            this.ckCheckForUpdates.UseVisualStyleBackColor = true;
            this.ckCheckForUpdates.CheckedChanged += new System.EventHandler(this.ckCheckForUpdates_CheckedChanged);
            // 
            // btUpdate
            // 
            resources.ApplyResources(this.btUpdate, "btUpdate");
            this.btUpdate.Name = "btUpdate";
            this.btUpdate.UseVisualStyleBackColor = true;
            this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // bwRunUpdater
            // 
            this.bwRunUpdater.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwRunUpdater_DoWork);
            this.bwRunUpdater.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwRunUpdater_RunWorkerCompleted);
            // 
            // tabPageProxySettings
            // 
            this.tabPageProxySettings.Controls.Add(this.pictureBox1);
            this.tabPageProxySettings.Controls.Add(this.label8);
            this.tabPageProxySettings.Controls.Add(this.groupBoxSettings);
            this.tabPageProxySettings.Controls.Add(this.checkBoxUseProxy);
            this.tabPageProxySettings.Controls.Add(this.propertyPageHeader2);
            resources.ApplyResources(this.tabPageProxySettings, "tabPageProxySettings");
            this.tabPageProxySettings.Name = "tabPageProxySettings";
            this.tabPageProxySettings.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label8
            // 
            this.label8.AutoEllipsis = true;
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // groupBoxSettings
            // 
            this.groupBoxSettings.Controls.Add(this.textBoxPassword);
            this.groupBoxSettings.Controls.Add(this.label7);
            this.groupBoxSettings.Controls.Add(this.textBoxUserName);
            this.groupBoxSettings.Controls.Add(this.label6);
            this.groupBoxSettings.Controls.Add(this.checkBoxProxyAuth);
            this.groupBoxSettings.Controls.Add(this.label5);
            this.groupBoxSettings.Controls.Add(this.label4);
            this.groupBoxSettings.Controls.Add(this.textBoxPort);
            this.groupBoxSettings.Controls.Add(this.textBoxAddress);
            resources.ApplyResources(this.groupBoxSettings, "groupBoxSettings");
            this.groupBoxSettings.Name = "groupBoxSettings";
            this.groupBoxSettings.TabStop = false;
            // 
            // textBoxPassword
            // 
            resources.ApplyResources(this.textBoxPassword, "textBoxPassword");
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.TextChanged += new System.EventHandler(this.OnChange);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // textBoxUserName
            // 
            resources.ApplyResources(this.textBoxUserName, "textBoxUserName");
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.TextChanged += new System.EventHandler(this.OnChange);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // checkBoxProxyAuth
            // 
            resources.ApplyResources(this.checkBoxProxyAuth, "checkBoxProxyAuth");
            this.checkBoxProxyAuth.Name = "checkBoxProxyAuth";
            this.checkBoxProxyAuth.UseVisualStyleBackColor = true;
            this.checkBoxProxyAuth.CheckedChanged += new System.EventHandler(this.checkBoxProxyAuth_CheckedChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBoxPort
            // 
            resources.ApplyResources(this.textBoxPort, "textBoxPort");
            this.textBoxPort.Name = "textBoxPort";
            this.textBoxPort.TextChanged += new System.EventHandler(this.OnChange);
            this.textBoxPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxPort_KeyPress);
            // 
            // textBoxAddress
            // 
            resources.ApplyResources(this.textBoxAddress, "textBoxAddress");
            this.textBoxAddress.Name = "textBoxAddress";
            this.textBoxAddress.TextChanged += new System.EventHandler(this.OnChange);
            // 
            // checkBoxUseProxy
            // 
            resources.ApplyResources(this.checkBoxUseProxy, "checkBoxUseProxy");
            this.checkBoxUseProxy.Name = "checkBoxUseProxy";
            this.checkBoxUseProxy.UseVisualStyleBackColor = true;
            this.checkBoxUseProxy.CheckedChanged += new System.EventHandler(this.checkBoxUseProxy_CheckedChanged);
            // 
            // propertyPageHeader2
            // 
            resources.ApplyResources(this.propertyPageHeader2, "propertyPageHeader2");
            this.propertyPageHeader2.Image = global::ConfigUpdater.Properties.Resources.Logging32;
            ((System.Windows.Forms.Control)(this.propertyPageHeader2)).Name = "propertyPageHeader2";
            ((System.Windows.Forms.Control)(this.propertyPageHeader2)).TabStop = false;
            // 
            // DConfig
            // 
            this.AcceptButton = this.OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Name = "DConfig";
            this.SaveData += new CommonUtils.PropertyPage.PropertyPageBase.SaveDataDelegate(this.DConfig_SaveData);
            this.ValidateData += new CommonUtils.PropertyPage.PropertyPageBase.ValidateDataDelegate(this.DConfig_ValidateData);
            this.Load += new System.EventHandler(this.DConfig_Load);
            this.tabProperties.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.pnlControls.ResumeLayout(false);
            this.pnlControls.PerformLayout();
            this.tabPageProxySettings.ResumeLayout(false);
            this.tabPageProxySettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBoxSettings.ResumeLayout(false);
            this.groupBoxSettings.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.ComboBox cbUpdatePeriod;
        private System.Windows.Forms.Panel pnlControls;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox ckSendAlerts;
        private System.Windows.Forms.CheckBox ckShowMsgs;
        private System.Windows.Forms.RadioButton rbUpdNotify;
        private System.Windows.Forms.RadioButton rbUpdAutomatically;
        private System.Windows.Forms.CheckBox ckCheckForUpdates;
        private System.Windows.Forms.Button btUpdate;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.BackgroundWorker bwRunUpdater;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader1;
        private System.Windows.Forms.TabPage tabPageProxySettings;
        private System.Windows.Forms.GroupBox groupBoxSettings;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxPort;
        private System.Windows.Forms.TextBox textBoxAddress;
        private System.Windows.Forms.CheckBox checkBoxUseProxy;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader2;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBoxUserName;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox checkBoxProxyAuth;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
