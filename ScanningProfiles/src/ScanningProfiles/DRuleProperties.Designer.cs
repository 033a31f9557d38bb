namespace ScanningProfiles
{
    partial class DRuleProperties
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TabPage tabPageConditions;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader5;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.TabPage tabPageLogs;
        private CommonUtils.LogsCheckTreeView logsCheckTreeView;
        private System.Windows.Forms.Button btnAddCustom;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader4;
        private System.Windows.Forms.Label label3;
        private CommonUtils.Reporter.QueryRestrictionsEditor queryRestrictionsEditor;
        private System.Windows.Forms.Button bntSelectLogFormats;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtLogFormats;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtLogNames;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DRuleProperties));
            this.label3 = new System.Windows.Forms.Label();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.tabPageConditions = new System.Windows.Forms.TabPage();
            this.queryRestrictionsEditor = new CommonUtils.Reporter.QueryRestrictionsEditor();
            this.propertyPageHeader5 = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.propertyPageHeader4 = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.btnAddCustom = new System.Windows.Forms.Button();
            this.logsCheckTreeView = new CommonUtils.LogsCheckTreeView();
            this.tabPageLogs = new System.Windows.Forms.TabPage();
            this.label6 = new System.Windows.Forms.Label();
            this.txtLogNames = new System.Windows.Forms.TextBox();
            this.bntSelectLogFormats = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.txtLogFormats = new System.Windows.Forms.TextBox();
            this.tabProperties.SuspendLayout();
            this.tabPageConditions.SuspendLayout();
            this.tabPageLogs.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabProperties
            // 
            this.tabProperties.Controls.Add(this.tabPageLogs);
            this.tabProperties.Controls.Add(this.tabPageConditions);
            this.tabProperties.Controls.SetChildIndex(this.tabPageConditions, 0);
            this.tabProperties.Controls.SetChildIndex(this.tabPageLogs, 0);
            this.tabProperties.Controls.SetChildIndex(this.tabPageThreshold, 0);
            this.tabProperties.Controls.SetChildIndex(this.tabPageAction, 0);
            this.tabProperties.Controls.SetChildIndex(this.tabPageGeneral, 0);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // imageList
            // 
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // tabPageConditions
            // 
            this.tabPageConditions.Controls.Add(this.queryRestrictionsEditor);
            this.tabPageConditions.Controls.Add(this.propertyPageHeader5);
            resources.ApplyResources(this.tabPageConditions, "tabPageConditions");
            this.tabPageConditions.Name = "tabPageConditions";
            this.tabPageConditions.UseVisualStyleBackColor = true;
            // 
            // queryRestrictionsEditor
            // 
            this.queryRestrictionsEditor.ConditionsList = null;
            this.queryRestrictionsEditor.IsChanged = false;
            resources.ApplyResources(this.queryRestrictionsEditor, "queryRestrictionsEditor");
            this.queryRestrictionsEditor.Name = "queryRestrictionsEditor";
            this.queryRestrictionsEditor.DataChanged += new System.EventHandler(this.ValueChanged);
            // 
            // propertyPageHeader5
            // 
            resources.ApplyResources(this.propertyPageHeader5, "propertyPageHeader5");
            this.propertyPageHeader5.Image = global::ScanningProfiles.Properties.Resources.profile32;
            this.propertyPageHeader5.Name = "propertyPageHeader5";
            this.propertyPageHeader5.TabStop = false;
            // 
            // propertyPageHeader4
            // 
            resources.ApplyResources(this.propertyPageHeader4, "propertyPageHeader4");
            this.propertyPageHeader4.Image = global::ScanningProfiles.Properties.Resources.profile32;
            this.propertyPageHeader4.Name = "propertyPageHeader4";
            this.propertyPageHeader4.TabStop = false;
            // 
            // btnAddCustom
            // 
            resources.ApplyResources(this.btnAddCustom, "btnAddCustom");
            this.btnAddCustom.Name = "btnAddCustom";
            this.btnAddCustom.UseVisualStyleBackColor = true;
            this.btnAddCustom.Click += new System.EventHandler(this.btnAddCustom_Click);
            // 
            // logsCheckTreeView
            // 
            this.logsCheckTreeView.CheckedLogs = ((System.Collections.Generic.List<string>)(resources.GetObject("logsCheckTreeView.CheckedLogs")));
            this.logsCheckTreeView.CheckedLogsIds = ((System.Collections.Generic.List<System.Guid>)(resources.GetObject("logsCheckTreeView.CheckedLogsIds")));
            this.logsCheckTreeView.IsVirtualLogChecked = false;
            resources.ApplyResources(this.logsCheckTreeView, "logsCheckTreeView");
            this.logsCheckTreeView.Name = "logsCheckTreeView";
            this.logsCheckTreeView.ShowContextMenu = false;
            this.logsCheckTreeView.ShowVirtualLogs = false;
            this.logsCheckTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.logsCheckTreeView_AfterCheck);
            this.logsCheckTreeView.AfterLoading += new System.EventHandler(this.logsCheckTreeView_AfterLoading);
            // 
            // tabPageLogs
            // 
            this.tabPageLogs.Controls.Add(this.label6);
            this.tabPageLogs.Controls.Add(this.txtLogNames);
            this.tabPageLogs.Controls.Add(this.bntSelectLogFormats);
            this.tabPageLogs.Controls.Add(this.label4);
            this.tabPageLogs.Controls.Add(this.txtLogFormats);
            this.tabPageLogs.Controls.Add(this.logsCheckTreeView);
            this.tabPageLogs.Controls.Add(this.btnAddCustom);
            this.tabPageLogs.Controls.Add(this.propertyPageHeader4);
            resources.ApplyResources(this.tabPageLogs, "tabPageLogs");
            this.tabPageLogs.Name = "tabPageLogs";
            this.tabPageLogs.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // txtLogNames
            // 
            resources.ApplyResources(this.txtLogNames, "txtLogNames");
            this.txtLogNames.Name = "txtLogNames";
            this.txtLogNames.ReadOnly = true;
            this.txtLogNames.TextChanged += new System.EventHandler(this.ValueChanged);
            // 
            // bntSelectLogFormats
            // 
            resources.ApplyResources(this.bntSelectLogFormats, "bntSelectLogFormats");
            this.bntSelectLogFormats.Name = "bntSelectLogFormats";
            this.bntSelectLogFormats.UseVisualStyleBackColor = true;
            this.bntSelectLogFormats.Click += new System.EventHandler(this.bntSelectLogFormats_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // txtLogFormats
            // 
            resources.ApplyResources(this.txtLogFormats, "txtLogFormats");
            this.txtLogFormats.Name = "txtLogFormats";
            this.txtLogFormats.ReadOnly = true;
            this.txtLogFormats.TextChanged += new System.EventHandler(this.ValueChanged);
            // 
            // DWindowsRuleProperties
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "DWindowsRuleProperties";
            this.SaveData += new CommonUtils.PropertyPage.PropertyPageBase.SaveDataDelegate(this.DWindowsRuleProperties_SaveData);
            this.ValidateData += new CommonUtils.PropertyPage.PropertyPageBase.ValidateDataDelegate(this.DWindowsRuleProperties_ValidateData);
            this.Load += new System.EventHandler(this.DWindowsRuleProperties_Load);
            this.tabProperties.ResumeLayout(false);
            this.tabPageConditions.ResumeLayout(false);
            this.tabPageLogs.ResumeLayout(false);
            this.tabPageLogs.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
