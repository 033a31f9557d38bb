namespace ConfigUpdater
{
    partial class ConfigUpdater
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigUpdater));
            this.navCommonTasks = new CalvaTro.UI.ActionsNavigationPanel();
            this.lblUpdateNow = new CalvaTro.UI.ActionLinkLabel();
            this.actionQuickLaunch = new CalvaTro.UI.ActionLinkLabel();
            this.taskPadItem = new CalvaTro.UI.TaskPadItem();
            this.taskPadHeaderNoLine1 = new CommonUtils.TaskPadHeaderNoLine();
            this.headerPanelBorder = new CommonUtils.Panels.HeaderPanelBorder();
            this.navHelp = new CalvaTro.UI_Controls.ActionsNavigationPanelEx();
            this.actionLinkHelp = new CalvaTro.UI.ActionLinkLabel();
            this.actionLinkFAQ = new CalvaTro.UI.ActionLinkLabel();
            this.gbLists = new System.Windows.Forms.GroupBox();
            this.pnlMissingUpdates = new System.Windows.Forms.Panel();
            this.txMissingUpdates = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.pnlHistory = new System.Windows.Forms.Panel();
            this.txUpdHistory = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.lbShowUpdates = new System.Windows.Forms.LinkLabel();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editSecurityOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.navigationControl.SuspendLayout();
            this.panelPageContent.SuspendLayout();
            this.gbLists.SuspendLayout();
            this.pnlMissingUpdates.SuspendLayout();
            this.pnlHistory.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // navigationControl
            // 
            this.navigationControl.Controls.Add(this.navCommonTasks);
            this.navigationControl.Controls.Add(this.navHelp);
            this.navigationControl.Size = new System.Drawing.Size(232, 515);
            this.navigationControl.Controls.SetChildIndex(this.panelPlaceHolder, 0);
            this.navigationControl.Controls.SetChildIndex(this.navHelp, 0);
            this.navigationControl.Controls.SetChildIndex(this.navCommonTasks, 0);
            // 
            // splitter
            // 
            this.splitter.Size = new System.Drawing.Size(3, 515);
            // 
            // panelPageContent
            // 
            this.panelPageContent.Controls.Add(this.lbShowUpdates);
            this.panelPageContent.Controls.Add(this.gbLists);
            this.panelPageContent.Controls.Add(this.taskPadItem);
            this.panelPageContent.Controls.Add(this.taskPadHeaderNoLine1);
            this.panelPageContent.Controls.Add(this.headerPanelBorder);
            this.panelPageContent.Size = new System.Drawing.Size(511, 515);
            // 
            // navCommonTasks
            // 
            this.navCommonTasks.ActionsList.Add(this.lblUpdateNow);
            this.navCommonTasks.ActionsList.Add(this.actionQuickLaunch);
            this.navCommonTasks.BackColor = System.Drawing.SystemColors.Window;
            this.navCommonTasks.Dock = System.Windows.Forms.DockStyle.Top;
            this.navCommonTasks.Location = new System.Drawing.Point(0, 104);
            this.navCommonTasks.Name = "navCommonTasks";
            this.navCommonTasks.Size = new System.Drawing.Size(232, 95);
            this.navCommonTasks.TabIndex = 2;
            this.navCommonTasks.Title = "Common Tasks:";
            // 
            // lblUpdateNow
            // 
            this.lblUpdateNow.AutoSize = true;
            this.lblUpdateNow.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.lblUpdateNow.LinkColor = System.Drawing.Color.RoyalBlue;
            this.lblUpdateNow.Location = new System.Drawing.Point(10, 5);
            this.lblUpdateNow.Name = "lblUpdateNow";
            this.lblUpdateNow.Size = new System.Drawing.Size(74, 13);
            this.lblUpdateNow.StartsGroup = false;
            this.lblUpdateNow.TabIndex = 0;
            this.lblUpdateNow.TabStop = true;
            this.lblUpdateNow.Text = "Update now...";
            this.lblUpdateNow.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.lblUpdateNow.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblUpdateNow_LinkClicked);
            // 
            // actionQuickLaunch
            // 
            this.actionQuickLaunch.AutoSize = true;
            this.actionQuickLaunch.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionQuickLaunch.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionQuickLaunch.Location = new System.Drawing.Point(10, 25);
            this.actionQuickLaunch.Name = "actionQuickLaunch";
            this.actionQuickLaunch.Size = new System.Drawing.Size(153, 13);
            this.actionQuickLaunch.StartsGroup = true;
            this.actionQuickLaunch.TabIndex = 1;
            this.actionQuickLaunch.TabStop = true;
            this.actionQuickLaunch.Text = "Open Quick Launch Console...";
            this.actionQuickLaunch.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionQuickLaunch.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionQuickLaunch_LinkClicked);
            // 
            // taskPadItem
            // 
            this.taskPadItem.BackColor = System.Drawing.Color.White;
            this.taskPadItem.Description = "Configure how to automatically check for, download and install patches and updates.";
            this.taskPadItem.DescriptionColor = System.Drawing.Color.Black;
            this.taskPadItem.DescriptionFont = new System.Drawing.Font("Verdana", 8F);
            this.taskPadItem.Dock = System.Windows.Forms.DockStyle.Top;
            this.taskPadItem.HotTrack = false;
            this.taskPadItem.ImageMain = global::ConfigUpdater.Properties.Resources.Logging32;
            this.taskPadItem.Location = new System.Drawing.Point(0, 78);
            this.taskPadItem.MaximumDescriptionWidth = 800;
            this.taskPadItem.MinimumSize = new System.Drawing.Size(100, 50);
            this.taskPadItem.Name = "taskPadItem";
            this.taskPadItem.Padding = new System.Windows.Forms.Padding(13);
            this.taskPadItem.Size = new System.Drawing.Size(511, 71);
            this.taskPadItem.TabIndex = 21;
            this.taskPadItem.Title = "Edit updater options...";
            this.taskPadItem.TitleColor = System.Drawing.Color.FromArgb(0, 102, 204);
            this.taskPadItem.TitleFont = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Bold);
            this.taskPadItem.Clicked += new CalvaTro.UI.TaskPadItem.ClickedDelegate(this.taskPadItem_Clicked);
            // 
            // taskPadHeaderNoLine1
            // 
            this.taskPadHeaderNoLine1.BackColor = System.Drawing.Color.White;
            this.taskPadHeaderNoLine1.Dock = System.Windows.Forms.DockStyle.Top;
            this.taskPadHeaderNoLine1.Location = new System.Drawing.Point(0, 28);
            this.taskPadHeaderNoLine1.Name = "taskPadHeaderNoLine1";
            this.taskPadHeaderNoLine1.Size = new System.Drawing.Size(511, 50);
            this.taskPadHeaderNoLine1.TabIndex = 22;
            this.taskPadHeaderNoLine1.TabStop = false;
            this.taskPadHeaderNoLine1.Title = "Auto Update";
            // 
            // headerPanelBorder
            // 
            this.headerPanelBorder.BackColor = System.Drawing.Color.White;
            this.headerPanelBorder.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanelBorder.Location = new System.Drawing.Point(0, 0);
            this.headerPanelBorder.Name = "headerPanelBorder";
            this.headerPanelBorder.Size = new System.Drawing.Size(511, 28);
            this.headerPanelBorder.TabIndex = 23;
            this.headerPanelBorder.ShowQLConsoleClick += new System.EventHandler(this.headerPanelBorder_ShowQLConsoleClick);
            this.headerPanelBorder.ShowHelpClick += new System.EventHandler(this.headerPanelBorder_ShowHelpClick);
            // 
            // navHelp
            // 
            this.navHelp.ActionsList.Add(this.actionLinkHelp);
            this.navHelp.ActionsList.Add(this.actionLinkFAQ);
            this.navHelp.BackColor = System.Drawing.SystemColors.Window;
            this.navHelp.Dock = System.Windows.Forms.DockStyle.Top;
            this.navHelp.Image = ((System.Drawing.Image)(resources.GetObject("navHelp.Image")));
            this.navHelp.Location = new System.Drawing.Point(0, 8);
            this.navHelp.Name = "navHelp";
            this.navHelp.Size = new System.Drawing.Size(232, 96);
            this.navHelp.TabIndex = 6;
            this.navHelp.TabStop = false;
            this.navHelp.Title = "Help:";
            // 
            // actionLinkHelp
            // 
            this.actionLinkHelp.AutoSize = true;
            this.actionLinkHelp.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionLinkHelp.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkHelp.Location = new System.Drawing.Point(10, 5);
            this.actionLinkHelp.Name = "actionLinkHelp";
            this.actionLinkHelp.Size = new System.Drawing.Size(166, 13);
            this.actionLinkHelp.StartsGroup = false;
            this.actionLinkHelp.TabIndex = 0;
            this.actionLinkHelp.TabStop = true;
            this.actionLinkHelp.Text = "Configuring auto update options...";
            this.actionLinkHelp.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionLinkHelp_LinkClicked);
            // 
            // actionLinkFAQ
            // 
            this.actionLinkFAQ.AutoSize = true;
            this.actionLinkFAQ.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionLinkFAQ.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkFAQ.Location = new System.Drawing.Point(10, 20);
            this.actionLinkFAQ.Name = "actionLinkFAQ";
            this.actionLinkFAQ.Size = new System.Drawing.Size(28, 13);
            this.actionLinkFAQ.StartsGroup = false;
            this.actionLinkFAQ.TabIndex = 1;
            this.actionLinkFAQ.TabStop = true;
            this.actionLinkFAQ.Text = "FAQ";
            this.actionLinkFAQ.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkFAQ.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionLinkFAQ_LinkClicked);
            // 
            // gbLists
            // 
            this.gbLists.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbLists.Controls.Add(this.pnlMissingUpdates);
            this.gbLists.Controls.Add(this.pnlHistory);
            this.gbLists.Location = new System.Drawing.Point(6, 167);
            this.gbLists.Name = "gbLists";
            this.gbLists.Size = new System.Drawing.Size(502, 345);
            this.gbLists.TabIndex = 25;
            this.gbLists.TabStop = false;
            this.gbLists.Visible = false;
            // 
            // pnlMissingUpdates
            // 
            this.pnlMissingUpdates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMissingUpdates.Controls.Add(this.txMissingUpdates);
            this.pnlMissingUpdates.Controls.Add(this.label5);
            this.pnlMissingUpdates.Location = new System.Drawing.Point(3, 191);
            this.pnlMissingUpdates.Name = "pnlMissingUpdates";
            this.pnlMissingUpdates.Size = new System.Drawing.Size(496, 148);
            this.pnlMissingUpdates.TabIndex = 25;
            // 
            // txMissingUpdates
            // 
            this.txMissingUpdates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txMissingUpdates.BackColor = System.Drawing.Color.White;
            this.txMissingUpdates.Location = new System.Drawing.Point(3, 22);
            this.txMissingUpdates.Multiline = true;
            this.txMissingUpdates.Name = "txMissingUpdates";
            this.txMissingUpdates.ReadOnly = true;
            this.txMissingUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txMissingUpdates.Size = new System.Drawing.Size(490, 123);
            this.txMissingUpdates.TabIndex = 14;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 6);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(88, 13);
            this.label5.TabIndex = 13;
            this.label5.Text = "Missing Updates:";
            // 
            // pnlHistory
            // 
            this.pnlHistory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlHistory.Controls.Add(this.txUpdHistory);
            this.pnlHistory.Controls.Add(this.label4);
            this.pnlHistory.Location = new System.Drawing.Point(3, 8);
            this.pnlHistory.Name = "pnlHistory";
            this.pnlHistory.Size = new System.Drawing.Size(496, 186);
            this.pnlHistory.TabIndex = 24;
            // 
            // txUpdHistory
            // 
            this.txUpdHistory.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txUpdHistory.BackColor = System.Drawing.Color.White;
            this.txUpdHistory.Location = new System.Drawing.Point(6, 22);
            this.txUpdHistory.Multiline = true;
            this.txUpdHistory.Name = "txUpdHistory";
            this.txUpdHistory.ReadOnly = true;
            this.txUpdHistory.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txUpdHistory.Size = new System.Drawing.Size(487, 159);
            this.txUpdHistory.TabIndex = 14;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(85, 13);
            this.label4.TabIndex = 13;
            this.label4.Text = "Updates History:";
            // 
            // lbShowUpdates
            // 
            this.lbShowUpdates.AutoSize = true;
            this.lbShowUpdates.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.lbShowUpdates.LinkColor = System.Drawing.Color.RoyalBlue;
            this.lbShowUpdates.Location = new System.Drawing.Point(54, 145);
            this.lbShowUpdates.Name = "lbShowUpdates";
            this.lbShowUpdates.Size = new System.Drawing.Size(67, 13);
            this.lbShowUpdates.TabIndex = 26;
            this.lbShowUpdates.TabStop = true;
            this.lbShowUpdates.Text = "Show details";
            this.lbShowUpdates.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbShowUpdates_LinkClicked);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editSecurityOptionsToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip1";
            this.contextMenuStrip.Size = new System.Drawing.Size(191, 48);
            // 
            // editSecurityOptionsToolStripMenuItem
            // 
            this.editSecurityOptionsToolStripMenuItem.Image = global::ConfigUpdater.Properties.Resources.edit;
            this.editSecurityOptionsToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.editSecurityOptionsToolStripMenuItem.Name = "editSecurityOptionsToolStripMenuItem";
            this.editSecurityOptionsToolStripMenuItem.Size = new System.Drawing.Size(190, 22);
            this.editSecurityOptionsToolStripMenuItem.Text = "Edit updater options...";
            this.editSecurityOptionsToolStripMenuItem.Click += new System.EventHandler(this.editSecurityOptionsToolStripMenuItem_Click);
            // 
            // ConfigUpdater
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.contextMenuStrip;
            this.Name = "ConfigUpdater";
            this.Size = new System.Drawing.Size(746, 515);
            this.Controls.SetChildIndex(this.navigationControl, 0);
            this.Controls.SetChildIndex(this.splitter, 0);
            this.Controls.SetChildIndex(this.panelPageContent, 0);
            this.navigationControl.ResumeLayout(false);
            this.panelPageContent.ResumeLayout(false);
            this.panelPageContent.PerformLayout();
            this.gbLists.ResumeLayout(false);
            this.pnlMissingUpdates.ResumeLayout(false);
            this.pnlMissingUpdates.PerformLayout();
            this.pnlHistory.ResumeLayout(false);
            this.pnlHistory.PerformLayout();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private CalvaTro.UI.ActionsNavigationPanel navCommonTasks;
        private CalvaTro.UI.ActionLinkLabel lblUpdateNow;
        private CalvaTro.UI.TaskPadItem taskPadItem;
        private CalvaTro.UI.ActionLinkLabel actionQuickLaunch;
        private CommonUtils.TaskPadHeaderNoLine taskPadHeaderNoLine1;
        private CommonUtils.Panels.HeaderPanelBorder headerPanelBorder;
        private CalvaTro.UI_Controls.ActionsNavigationPanelEx navHelp;
        private CalvaTro.UI.ActionLinkLabel actionLinkHelp;
        private CalvaTro.UI.ActionLinkLabel actionLinkFAQ;
        private System.Windows.Forms.GroupBox gbLists;
        private System.Windows.Forms.Panel pnlMissingUpdates;
        private System.Windows.Forms.TextBox txMissingUpdates;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel pnlHistory;
        private System.Windows.Forms.TextBox txUpdHistory;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.LinkLabel lbShowUpdates;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem editSecurityOptionsToolStripMenuItem;
    }
}
