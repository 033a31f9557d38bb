using CalvaTro;

namespace ScanningProfiles
{
    public partial class ScanningProfilesPage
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScanningProfilesPage));
            this.navActions = new CalvaTro.UI.ActionsNavigationPanel();
            this.actionEditFolder = new CalvaTro.UI.ActionLinkLabel();
            this.actionDeleteFolder = new CalvaTro.UI.ActionLinkLabel();
            this.actionEditRule = new CalvaTro.UI.ActionLinkLabel();
            this.actionDeleteRules = new CalvaTro.UI.ActionLinkLabel();
            this.navCommonTasks = new CalvaTro.UI.ActionsNavigationPanel();
            this.actionCreateFolder = new CalvaTro.UI.ActionLinkLabel();
            this.actionCreateRule = new CalvaTro.UI.ActionLinkLabel();
            this.actionFindRule = new CalvaTro.UI.ActionLinkLabel();
            this.actionQuickLaunch = new CalvaTro.UI.ActionLinkLabel();
            this.navRuleFolders = new CalvaTro.UI.TreeNavigationPanel();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.lvRules = new System.Windows.Forms.ListView();
            this.columnHeaderRule = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderPriority = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderClassification = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderActions = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderLastModDate = new System.Windows.Forms.ColumnHeader();
            this.contextMenuRuleEmpty = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuRule = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.enableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.enableAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disableAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.findRuleToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.increasePriorityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.decreasePriorityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemSepPriority = new System.Windows.Forms.ToolStripSeparator();
            this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuFolder = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuCreateRule = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuCreateFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.menuProfileSep = new System.Windows.Forms.ToolStripSeparator();
            this.menuRenameProfile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDeleteProfile = new System.Windows.Forms.ToolStripMenuItem();
            this.findRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuExpandAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuCollapseAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSepCollapse = new System.Windows.Forms.ToolStripSeparator();
            this.menuIncreasePriority = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDecreasePriority = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.menuSortByName = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSortByPriority = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem10 = new System.Windows.Forms.ToolStripSeparator();
            this.menuProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.lblEmptyList = new System.Windows.Forms.Label();
            this.timerSortTree = new System.Windows.Forms.Timer(this.components);
            this.navHelp = new CalvaTro.UI_Controls.ActionsNavigationPanelEx();
            this.actionHelp = new CalvaTro.UI.ActionLinkLabel();
            this.actionQuickGuide = new CalvaTro.UI.ActionLinkLabel();
            this.actionLinkFaq = new CalvaTro.UI.ActionLinkLabel();
            this.panelRight = new System.Windows.Forms.Panel();
            this.panelMain = new System.Windows.Forms.Panel();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.pageHeader = new CalvaTro.UI.PageHeader();
            this.headerPanelBorder = new CommonUtils.Panels.HeaderPanelBorder();
            this.toolStripFind = new System.Windows.Forms.ToolStrip();
            this.tlblLookfor = new System.Windows.Forms.ToolStripLabel();
            this.tcbLook = new System.Windows.Forms.ToolStripComboBox();
            this.tlblLookin = new System.Windows.Forms.ToolStripLabel();
            this.tcbSource = new System.Windows.Forms.ToolStripComboBox();
            this.tbtnFindNext = new System.Windows.Forms.ToolStripButton();
            this.tbtnClose = new System.Windows.Forms.ToolStripButton();
            this.tbtnOptions = new System.Windows.Forms.ToolStripDropDownButton();
            this.tckMatchcase = new System.Windows.Forms.ToolStripMenuItem();
            this.tckWholeWord = new System.Windows.Forms.ToolStripMenuItem();
            this.timerUpdateActions = new System.Windows.Forms.Timer(this.components);
            this.timerExpandNode = new System.Windows.Forms.Timer(this.components);
            this.quickGuide = new CommonUtils.QSDMinimizeButton.QuickGuide();
            this.navigationControl.SuspendLayout();
            this.panelPageContent.SuspendLayout();
            this.contextMenuRuleEmpty.SuspendLayout();
            this.contextMenuRule.SuspendLayout();
            this.contextMenuFolder.SuspendLayout();
            this.panelRight.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.toolStripFind.SuspendLayout();
            this.SuspendLayout();
            // 
            // navigationControl
            // 
            resources.ApplyResources(this.navigationControl, "navigationControl");
            this.navigationControl.Controls.Add(this.navHelp);
            this.navigationControl.Controls.Add(this.navActions);
            this.navigationControl.Controls.Add(this.navCommonTasks);
            this.navigationControl.Controls.Add(this.navRuleFolders);
            this.navigationControl.MinimumSize = new System.Drawing.Size(290, 0);
            this.navigationControl.Controls.SetChildIndex(this.panelPlaceHolder, 0);
            this.navigationControl.Controls.SetChildIndex(this.navRuleFolders, 0);
            this.navigationControl.Controls.SetChildIndex(this.navCommonTasks, 0);
            this.navigationControl.Controls.SetChildIndex(this.navActions, 0);
            this.navigationControl.Controls.SetChildIndex(this.navHelp, 0);
            // 
            // panelPlaceHolder
            // 
            resources.ApplyResources(this.panelPlaceHolder, "panelPlaceHolder");
            // 
            // splitter
            // 
            resources.ApplyResources(this.splitter, "splitter");
            // 
            // panelPageContent
            // 
            this.panelPageContent.Controls.Add(this.panelRight);
            this.panelPageContent.Controls.Add(this.toolStripFind);
            resources.ApplyResources(this.panelPageContent, "panelPageContent");
            // 
            // navActions
            // 
            this.navActions.ActionsList.Add(this.actionEditFolder);
            this.navActions.ActionsList.Add(this.actionDeleteFolder);
            this.navActions.ActionsList.Add(this.actionEditRule);
            this.navActions.ActionsList.Add(this.actionDeleteRules);
            this.navActions.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.navActions, "navActions");
            this.navActions.Name = "navActions";
            this.navActions.TabStop = false;
            // 
            // actionEditFolder
            // 
            resources.ApplyResources(this.actionEditFolder, "actionEditFolder");
            this.actionEditFolder.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionEditFolder.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionEditFolder.Name = "actionEditFolder";
            this.actionEditFolder.StartsGroup = false;
            this.actionEditFolder.TabStop = true;
            this.actionEditFolder.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionEditFolder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionEditFolder_LinkClicked);
            // 
            // actionDeleteFolder
            // 
            resources.ApplyResources(this.actionDeleteFolder, "actionDeleteFolder");
            this.actionDeleteFolder.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionDeleteFolder.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionDeleteFolder.Name = "actionDeleteFolder";
            this.actionDeleteFolder.StartsGroup = false;
            this.actionDeleteFolder.TabStop = true;
            this.actionDeleteFolder.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionDeleteFolder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionDeleteProfile_LinkClick);

            // 
            // actionEditRule
            // 
            resources.ApplyResources(this.actionEditRule, "actionEditRule");
            this.actionEditRule.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionEditRule.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionEditRule.Name = "actionEditRule";
            this.actionEditRule.StartsGroup = true;
            this.actionEditRule.TabStop = true;
            this.actionEditRule.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionEditRule.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionEditRule_LinkClicked);
            // 
            // actionDeleteRules
            // 
            resources.ApplyResources(this.actionDeleteRules, "actionDeleteRules");
            this.actionDeleteRules.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionDeleteRules.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionDeleteRules.Name = "actionDeleteRules";
            this.actionDeleteRules.StartsGroup = false;
            this.actionDeleteRules.TabStop = true;
            this.actionDeleteRules.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionDeleteRules.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionDeleteRules_LinkClicked);
            // 
            // navCommonTasks
            // 
            this.navCommonTasks.ActionsList.Add(this.actionCreateFolder);
            this.navCommonTasks.ActionsList.Add(this.actionCreateRule);
            this.navCommonTasks.ActionsList.Add(this.actionFindRule);
            this.navCommonTasks.ActionsList.Add(this.actionQuickLaunch);
            this.navCommonTasks.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.navCommonTasks, "navCommonTasks");
            this.navCommonTasks.Name = "navCommonTasks";
            this.navCommonTasks.TabStop = false;
            // 
            // actionCreateFolder
            // 
            resources.ApplyResources(this.actionCreateFolder, "actionCreateFolder");
            this.actionCreateFolder.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionCreateFolder.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionCreateFolder.Name = "actionCreateFolder";
            this.actionCreateFolder.StartsGroup = false;
            this.actionCreateFolder.TabStop = true;
            this.actionCreateFolder.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionCreateFolder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionCreateProfile_LinkClicked);
            // 
            // actionCreateRule
            // 
            resources.ApplyResources(this.actionCreateRule, "actionCreateRule");
            this.actionCreateRule.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionCreateRule.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionCreateRule.Name = "actionCreateRule";
            this.actionCreateRule.StartsGroup = false;
            this.actionCreateRule.TabStop = true;
            this.actionCreateRule.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionCreateRule.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionCreateRule_LinkClicked);
            // 
            // actionFindRule
            // 
            resources.ApplyResources(this.actionFindRule, "actionFindRule");
            this.actionFindRule.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionFindRule.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionFindRule.Name = "actionFindRule";
            this.actionFindRule.StartsGroup = true;
            this.actionFindRule.TabStop = true;
            this.actionFindRule.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionFindRule.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionFindRule_LinkClicked);
            // 
            // actionQuickLaunch
            // 
            resources.ApplyResources(this.actionQuickLaunch, "actionQuickLaunch");
            this.actionQuickLaunch.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionQuickLaunch.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionQuickLaunch.Name = "actionQuickLaunch";
            this.actionQuickLaunch.StartsGroup = true;
            this.actionQuickLaunch.TabStop = true;
            this.actionQuickLaunch.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionQuickLaunch.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionQuickLaunch_LinkClicked);
            // 
            // navRuleFolders
            // 
            this.navRuleFolders.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.navRuleFolders, "navRuleFolders");
            this.navRuleFolders.HotTracking = true;
            this.navRuleFolders.Images = this.imageList;
            this.navRuleFolders.LabelEdit = true;
            this.navRuleFolders.Name = "navRuleFolders";
            this.navRuleFolders.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            ((System.Windows.Forms.TreeNode)(resources.GetObject("navRuleFolders.Nodes")))});
            this.navRuleFolders.NodeSorter = null;
            this.navRuleFolders.SelectedNode = null;
            this.navRuleFolders.ShowLines = true;
            this.navRuleFolders.ShowRootLines = true;
            this.navRuleFolders.TreeContextMenu = null;
            this.navRuleFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.navProfiles_AfterSelect);
            this.navRuleFolders.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.navProfiles_AfterLabelEdit);
            this.navRuleFolders.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.navProfiles_AfterExpand);
            this.navRuleFolders.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.navProfiles_AfterCollapse);
            this.navRuleFolders.TreeDragOver += new System.Windows.Forms.DragEventHandler(this.navProfiles_TreeDragOver);
            this.navRuleFolders.TreeDragDrop += new System.Windows.Forms.DragEventHandler(this.navProfiles_TreeDragDrop);
            this.navRuleFolders.TreeDragEnter += new System.Windows.Forms.DragEventHandler(this.navProfiles_TreeDragEnter);
            this.navRuleFolders.TreeDragLeave += new System.EventHandler(this.navProfiles_TreeDragLeave);
            this.navRuleFolders.TreeItemDrag += new System.EventHandler(this.navProfiles_TreeItemDrag);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "small_folder.png");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            this.imageList.Images.SetKeyName(3, "");
            this.imageList.Images.SetKeyName(4, "");
            this.imageList.Images.SetKeyName(5, "");
            this.imageList.Images.SetKeyName(6, "");
            this.imageList.Images.SetKeyName(7, "");
            this.imageList.Images.SetKeyName(8, "");
            this.imageList.Images.SetKeyName(9, "");
            this.imageList.Images.SetKeyName(10, "");
            this.imageList.Images.SetKeyName(11, "");
            this.imageList.Images.SetKeyName(12, "dbRule16.ico");
            this.imageList.Images.SetKeyName(13, "profileSQL16.ico");
            this.imageList.Images.SetKeyName(14, "ruleSql16d.ico");
            this.imageList.Images.SetKeyName(15, "ruleSNMP16.ico");
            this.imageList.Images.SetKeyName(16, "ruleSNMP16d.ico");
            this.imageList.Images.SetKeyName(17, "profileSNMP16.ico");
            this.imageList.Images.SetKeyName(18, "profileOracle16.ico");
            this.imageList.Images.SetKeyName(19, "profileOracle16Disabled.ico");
            this.imageList.Images.SetKeyName(20, "ruleMonitoringChecks.ico");
            this.imageList.Images.SetKeyName(21, "ruleMonitoringChecksDisabled.ico");
            // 
            // lvRules
            // 

            this.lvRules.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvRules.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderRule,
            this.columnHeaderPriority,
            this.columnHeaderClassification,
            this.columnHeaderActions,
            this.columnHeaderDescription,
            this.columnHeaderLastModDate});
            this.lvRules.ContextMenuStrip = this.contextMenuRuleEmpty;
            resources.ApplyResources(this.lvRules, "lvRules");
            this.lvRules.FullRowSelect = true;
            this.lvRules.HideSelection = false;
            this.lvRules.Name = "lvRules";
            this.lvRules.SmallImageList = this.imageList;
            this.lvRules.UseCompatibleStateImageBehavior = false;
            this.lvRules.View = System.Windows.Forms.View.Details;
            this.lvRules.VirtualMode = true;
            this.lvRules.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvRules_ColumnClick);
            this.lvRules.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lvRules_ItemDrag);
            this.lvRules.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.lvRules_RetrieveVirtualItem);
            this.lvRules.SearchForVirtualItem += new System.Windows.Forms.SearchForVirtualItemEventHandler(this.lvRules_SearchForVirtualItem);
            this.lvRules.SelectedIndexChanged += new System.EventHandler(this.lvRules_SelectedIndexChanged);
            this.lvRules.VirtualItemsSelectionRangeChanged += new System.Windows.Forms.ListViewVirtualItemsSelectionRangeChangedEventHandler(this.lvRules_VirtualItemsSelectionRangeChanged);
            this.lvRules.DoubleClick += new System.EventHandler(this.lvRules_DoubleClick);
            this.lvRules.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvRules_KeyDown);
            // 
            // columnHeaderRule
            // 
            resources.ApplyResources(this.columnHeaderRule, "columnHeaderRule");
            // 
            // columnHeaderPriority
            // 
            resources.ApplyResources(this.columnHeaderPriority, "columnHeaderPriority");
            // 
            // columnHeaderClassification
            // 
            resources.ApplyResources(this.columnHeaderClassification, "columnHeaderClassification");
            // 
            // columnHeaderActions
            // 
            resources.ApplyResources(this.columnHeaderActions, "columnHeaderActions");
            // 
            // columnHeaderDescription
            // 
            resources.ApplyResources(this.columnHeaderDescription, "columnHeaderDescription");
            // 
            // columnHeaderLastModDate
            // 
            resources.ApplyResources(this.columnHeaderLastModDate, "columnHeaderLastModDate");
            // 
            // contextMenuRuleEmpty
            // 
            this.contextMenuRuleEmpty.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem8});
            this.contextMenuRuleEmpty.Name = "contextMenuProfileEmpty";
            resources.ApplyResources(this.contextMenuRuleEmpty, "contextMenuRuleEmpty");
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Image = global::ScanningProfiles.Properties.Resources.AddRule;
            resources.ApplyResources(this.toolStripMenuItem8, "toolStripMenuItem8");
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            this.toolStripMenuItem8.Click += new System.EventHandler(this.menuCreateRule_Click);
            // 
            // contextMenuRule
            // 
            this.contextMenuRule.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.enableToolStripMenuItem,
            this.disableToolStripMenuItem,
            this.enableAllToolStripMenuItem,
            this.disableAllToolStripMenuItem,
            this.toolStripMenuItem4,
            this.deleteToolStripMenuItem,
            this.findRuleToolStripMenuItem1,
            this.toolStripMenuItem7,
            this.increasePriorityToolStripMenuItem,
            this.decreasePriorityToolStripMenuItem,
            this.toolStripMenuItemSepPriority,
            this.propertiesToolStripMenuItem});
            this.contextMenuRule.Name = "contextMenuRule";
            resources.ApplyResources(this.contextMenuRule, "contextMenuRule");
            this.contextMenuRule.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuRule_Opening);
            // 
            // enableToolStripMenuItem
            // 
            this.enableToolStripMenuItem.Image = global::ScanningProfiles.Properties.Resources.enable_icon;
            resources.ApplyResources(this.enableToolStripMenuItem, "enableToolStripMenuItem");
            this.enableToolStripMenuItem.Name = "enableToolStripMenuItem";
            this.enableToolStripMenuItem.Click += new System.EventHandler(this.enableToolStripMenuItem_Click);
            // 
            // disableToolStripMenuItem
            // 
            this.disableToolStripMenuItem.Image = global::ScanningProfiles.Properties.Resources.disable;
            resources.ApplyResources(this.disableToolStripMenuItem, "disableToolStripMenuItem");
            this.disableToolStripMenuItem.Name = "disableToolStripMenuItem";
            this.disableToolStripMenuItem.Click += new System.EventHandler(this.disableToolStripMenuItem_Click);
            // 
            // enableAllToolStripMenuItem
            // 
            this.enableAllToolStripMenuItem.Image = global::ScanningProfiles.Properties.Resources.enable_all;
            resources.ApplyResources(this.enableAllToolStripMenuItem, "enableAllToolStripMenuItem");
            this.enableAllToolStripMenuItem.Name = "enableAllToolStripMenuItem";
            this.enableAllToolStripMenuItem.Click += new System.EventHandler(this.enableToolStripMenuItem_Click);
            // 
            // disableAllToolStripMenuItem
            // 
            this.disableAllToolStripMenuItem.Image = global::ScanningProfiles.Properties.Resources.disable_all;
            this.disableAllToolStripMenuItem.Name = "disableAllToolStripMenuItem";
            resources.ApplyResources(this.disableAllToolStripMenuItem, "disableAllToolStripMenuItem");
            this.disableAllToolStripMenuItem.Click += new System.EventHandler(this.disableToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Image = global::ScanningProfiles.Properties.Resources.deleteMS;
            resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // findRuleToolStripMenuItem1
            // 
            this.findRuleToolStripMenuItem1.Image = global::ScanningProfiles.Properties.Resources.Find_icon16;
            resources.ApplyResources(this.findRuleToolStripMenuItem1, "findRuleToolStripMenuItem1");
            this.findRuleToolStripMenuItem1.Name = "findRuleToolStripMenuItem1";
            this.findRuleToolStripMenuItem1.Click += new System.EventHandler(this.findRuleToolStripMenuItem1_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            resources.ApplyResources(this.toolStripMenuItem7, "toolStripMenuItem7");
            // 
            // increasePriorityToolStripMenuItem
            // 
            this.increasePriorityToolStripMenuItem.Image = global::ScanningProfiles.Properties.Resources.priority_increase;
            resources.ApplyResources(this.increasePriorityToolStripMenuItem, "increasePriorityToolStripMenuItem");
            this.increasePriorityToolStripMenuItem.Name = "increasePriorityToolStripMenuItem";
            this.increasePriorityToolStripMenuItem.Click += new System.EventHandler(this.increasePriorityToolStripMenuItem_Click);
            // 
            // decreasePriorityToolStripMenuItem
            // 
            this.decreasePriorityToolStripMenuItem.Image = global::ScanningProfiles.Properties.Resources.priority_decrease;
            resources.ApplyResources(this.decreasePriorityToolStripMenuItem, "decreasePriorityToolStripMenuItem");
            this.decreasePriorityToolStripMenuItem.Name = "decreasePriorityToolStripMenuItem";
            this.decreasePriorityToolStripMenuItem.Click += new System.EventHandler(this.decreasePriorityToolStripMenuItem_Click);
            // 
            // toolStripMenuItemSepPriority
            // 
            this.toolStripMenuItemSepPriority.Name = "toolStripMenuItemSepPriority";
            resources.ApplyResources(this.toolStripMenuItemSepPriority, "toolStripMenuItemSepPriority");
            // 
            // propertiesToolStripMenuItem
            // 
            resources.ApplyResources(this.propertiesToolStripMenuItem, "propertiesToolStripMenuItem");
            this.propertiesToolStripMenuItem.Image = global::ScanningProfiles.Properties.Resources.propertiesMS;
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // contextMenuFolder
            // 
            this.contextMenuFolder.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuCreateRule,
            this.toolStripSeparator1,
            this.menuCreateFolder,
            this.menuProfileSep,
            this.menuRenameProfile,
            this.menuDeleteProfile,
            this.findRuleToolStripMenuItem,
            this.toolStripMenuItem2,
            this.menuExpandAll,
            this.menuCollapseAll,
            this.menuSepCollapse,
            this.menuIncreasePriority,
            this.menuDecreasePriority,
            this.toolStripMenuItem6,
            this.menuSortByName,
            this.menuSortByPriority,
            this.toolStripMenuItem10,
            this.menuProperties});
            this.contextMenuFolder.Name = "contextMenuProfile";
            resources.ApplyResources(this.contextMenuFolder, "contextMenuFolder");
            // 
            // menuCreateRule
            // 
            this.menuCreateRule.Image = global::ScanningProfiles.Properties.Resources.AddRule;
            resources.ApplyResources(this.menuCreateRule, "menuCreateRule");
            this.menuCreateRule.Name = "menuCreateRule";
            this.menuCreateRule.Click += new System.EventHandler(this.menuCreateRule_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // menuCreateFolder
            // 
            this.menuCreateFolder.Image = global::ScanningProfiles.Properties.Resources.newfolder;
            resources.ApplyResources(this.menuCreateFolder, "menuCreateFolder");
            this.menuCreateFolder.Name = "menuCreateFolder";
            this.menuCreateFolder.Click += new System.EventHandler(this.menuCreateFolder_Click);
            // 
            // menuProfileSep
            // 
            this.menuProfileSep.Name = "menuProfileSep";
            resources.ApplyResources(this.menuProfileSep, "menuProfileSep");
            // 
            // menuRenameProfile
            // 
            this.menuRenameProfile.Image = global::ScanningProfiles.Properties.Resources.edit;
            resources.ApplyResources(this.menuRenameProfile, "menuRenameProfile");
            this.menuRenameProfile.Name = "menuRenameProfile";
            this.menuRenameProfile.Click += new System.EventHandler(this.menuRenameFolder_Click);
            // 
            // menuDeleteProfile
            // 
            this.menuDeleteProfile.Image = global::ScanningProfiles.Properties.Resources.deleteMS;
            resources.ApplyResources(this.menuDeleteProfile, "menuDeleteProfile");
            this.menuDeleteProfile.Name = "menuDeleteProfile";
            this.menuDeleteProfile.Click += new System.EventHandler(this.menuDeleteProfile_Click);
            // 
            // findRuleToolStripMenuItem
            // 
            this.findRuleToolStripMenuItem.Image = global::ScanningProfiles.Properties.Resources.Find_icon16;
            resources.ApplyResources(this.findRuleToolStripMenuItem, "findRuleToolStripMenuItem");
            this.findRuleToolStripMenuItem.Name = "findRuleToolStripMenuItem";
            this.findRuleToolStripMenuItem.Click += new System.EventHandler(this.findRuleToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // menuExpandAll
            // 
            this.menuExpandAll.Name = "menuExpandAll";
            resources.ApplyResources(this.menuExpandAll, "menuExpandAll");
            this.menuExpandAll.Click += new System.EventHandler(this.menuExpandAll_Click);
            // 
            // menuCollapseAll
            // 
            this.menuCollapseAll.Name = "menuCollapseAll";
            resources.ApplyResources(this.menuCollapseAll, "menuCollapseAll");
            this.menuCollapseAll.Click += new System.EventHandler(this.menuCollapseAll_Click);
            // 
            // menuSepCollapse
            // 
            this.menuSepCollapse.Name = "menuSepCollapse";
            resources.ApplyResources(this.menuSepCollapse, "menuSepCollapse");
            // 
            // menuIncreasePriority
            // 
            this.menuIncreasePriority.Image = global::ScanningProfiles.Properties.Resources.priority_increase;
            resources.ApplyResources(this.menuIncreasePriority, "menuIncreasePriority");
            this.menuIncreasePriority.Name = "menuIncreasePriority";
            this.menuIncreasePriority.Click += new System.EventHandler(this.menuIncreasePriority_Click);
            // 
            // menuDecreasePriority
            // 
            this.menuDecreasePriority.Image = global::ScanningProfiles.Properties.Resources.priority_decrease;
            resources.ApplyResources(this.menuDecreasePriority, "menuDecreasePriority");
            this.menuDecreasePriority.Name = "menuDecreasePriority";
            this.menuDecreasePriority.Click += new System.EventHandler(this.menuDecreasePriority_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
            // 
            // menuSortByName
            // 
            this.menuSortByName.Name = "menuSortByName";
            resources.ApplyResources(this.menuSortByName, "menuSortByName");
            this.menuSortByName.Click += new System.EventHandler(this.menuSortByName_Click);
            // 
            // menuSortByPriority
            // 
            this.menuSortByPriority.Name = "menuSortByPriority";
            resources.ApplyResources(this.menuSortByPriority, "menuSortByPriority");
            this.menuSortByPriority.Click += new System.EventHandler(this.menuFolderSortByPriority_Click);
            // 
            // toolStripMenuItem10
            // 
            this.toolStripMenuItem10.Name = "toolStripMenuItem10";
            resources.ApplyResources(this.toolStripMenuItem10, "toolStripMenuItem10");
            // 
            // menuProperties
            // 
            resources.ApplyResources(this.menuProperties, "menuProperties");
            this.menuProperties.Image = global::ScanningProfiles.Properties.Resources.propertiesMS;
            this.menuProperties.Name = "menuProperties";
            this.menuProperties.Click += new System.EventHandler(this.menuProperties_Click);
            // 
            // lblEmptyList
            // 
            resources.ApplyResources(this.lblEmptyList, "lblEmptyList");
            this.lblEmptyList.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblEmptyList.Name = "lblEmptyList";
            // 
            // timerSortTree
            // 
            this.timerSortTree.Interval = 1;
            this.timerSortTree.Tick += new System.EventHandler(this.timerSortTree_Tick);
            // 
            // navHelp
            // 
            this.navHelp.ActionsList.Add(this.actionHelp);
            this.navHelp.ActionsList.Add(this.actionQuickGuide);
            this.navHelp.ActionsList.Add(this.actionLinkFaq);
            this.navHelp.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.navHelp, "navHelp");
            this.navHelp.Image = ((System.Drawing.Image)(resources.GetObject("navHelp.Image")));
            this.navHelp.Name = "navHelp";
            this.navHelp.TabStop = false;
            // 
            // actionHelp
            // 
            resources.ApplyResources(this.actionHelp, "actionHelp");
            this.actionHelp.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionHelp.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionHelp.Name = "actionHelp";
            this.actionHelp.StartsGroup = false;
            this.actionHelp.TabStop = true;
            this.actionHelp.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionHelp_LinkClicked);
            // 
            // actionQuickGuide
            // 
            resources.ApplyResources(this.actionQuickGuide, "actionQuickGuide");
            this.actionQuickGuide.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionQuickGuide.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionQuickGuide.Name = "actionQuickGuide";
            this.actionQuickGuide.StartsGroup = false;
            this.actionQuickGuide.TabStop = true;
            this.actionQuickGuide.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionQuickGuide.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionQuickGuide_LinkClicked);
            // 
            // actionLinkFaq
            // 
            resources.ApplyResources(this.actionLinkFaq, "actionLinkFaq");
            this.actionLinkFaq.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionLinkFaq.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkFaq.Name = "actionLinkFaq";
            this.actionLinkFaq.StartsGroup = false;
            this.actionLinkFaq.TabStop = true;
            this.actionLinkFaq.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkFaq.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionLinkFaq_LinkClicked);
            // 
            // panelRight
            // 
            this.panelRight.Controls.Add(this.panelMain);
            this.panelRight.Controls.Add(this.pageHeader);
            this.panelRight.Controls.Add(this.headerPanelBorder);
            resources.ApplyResources(this.panelRight, "panelRight");
            this.panelRight.Name = "panelRight";
            this.panelRight.Resize += new System.EventHandler(this.panelRight_Resize);
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.lblEmptyList);
            this.panelMain.Controls.Add(this.lvRules);
            this.panelMain.Controls.Add(this.webBrowser);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            // 
            // webBrowser
            // 
            resources.ApplyResources(this.webBrowser, "webBrowser");
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            // 
            // pageHeader
            // 
            this.pageHeader.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.pageHeader, "pageHeader");
            this.pageHeader.DescriptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.pageHeader.ImageMain = global::ScanningProfiles.Properties.Resources.icoFolder;
            this.pageHeader.MinimumSize = new System.Drawing.Size(100, 50);
            this.pageHeader.Name = "pageHeader";
            this.pageHeader.TitleColor = System.Drawing.SystemColors.ControlText;
            this.pageHeader.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            // 
            // headerPanelBorder
            // 
            this.headerPanelBorder.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.headerPanelBorder, "headerPanelBorder");
            this.headerPanelBorder.Name = "headerPanelBorder";
            this.headerPanelBorder.ShowQLConsoleClick += new System.EventHandler(this.headerPanelBorder_ShowQLConsoleClick);
            this.headerPanelBorder.ShowHelpClick += new System.EventHandler(this.headerPanelBorder_ShowHelpClick);
            // 
            // toolStripFind
            // 
            this.toolStripFind.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripFind.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlblLookfor,
            this.tcbLook,
            this.tlblLookin,
            this.tcbSource,
            this.tbtnFindNext,
            this.tbtnClose,
            this.tbtnOptions});
            resources.ApplyResources(this.toolStripFind, "toolStripFind");
            this.toolStripFind.Name = "toolStripFind";
            // 
            // tlblLookfor
            // 
            this.tlblLookfor.Name = "tlblLookfor";
            resources.ApplyResources(this.tlblLookfor, "tlblLookfor");
            // 
            // tcbLook
            // 
            this.tcbLook.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Append;
            this.tcbLook.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.tcbLook.Name = "tcbLook";
            resources.ApplyResources(this.tcbLook, "tcbLook");
            this.tcbLook.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tcbLook_KeyDown);
            // 
            // tlblLookin
            // 
            this.tlblLookin.Name = "tlblLookin";
            resources.ApplyResources(this.tlblLookin, "tlblLookin");
            // 
            // tcbSource
            // 
            this.tcbSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tcbSource.Name = "tcbSource";
            resources.ApplyResources(this.tcbSource, "tcbSource");
            this.tcbSource.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tcbSource_KeyDown);
            // 
            // tbtnFindNext
            // 
            this.tbtnFindNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.tbtnFindNext, "tbtnFindNext");
            this.tbtnFindNext.Name = "tbtnFindNext";
            this.tbtnFindNext.Click += new System.EventHandler(this.tbtnFindNext_Click);
            // 
            // tbtnClose
            // 
            this.tbtnClose.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tbtnClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.tbtnClose, "tbtnClose");
            this.tbtnClose.Name = "tbtnClose";
            this.tbtnClose.Click += new System.EventHandler(this.tbtnClose_Click);
            // 
            // tbtnOptions
            // 
            this.tbtnOptions.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tbtnOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tbtnOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tckMatchcase,
            this.tckWholeWord});
            resources.ApplyResources(this.tbtnOptions, "tbtnOptions");
            this.tbtnOptions.Name = "tbtnOptions";
            // 
            // tckMatchcase
            // 
            this.tckMatchcase.CheckOnClick = true;
            this.tckMatchcase.Name = "tckMatchcase";
            resources.ApplyResources(this.tckMatchcase, "tckMatchcase");
            // 
            // tckWholeWord
            // 
            this.tckWholeWord.CheckOnClick = true;
            this.tckWholeWord.Name = "tckWholeWord";
            resources.ApplyResources(this.tckWholeWord, "tckWholeWord");
            // 
            // timerUpdateActions
            // 
            this.timerUpdateActions.Interval = 10;
            this.timerUpdateActions.Tick += new System.EventHandler(this.timerUpdateActions_Tick);
            // 
            // timerExpandNode
            // 
            this.timerExpandNode.Interval = 1000;
            this.timerExpandNode.Tick += new System.EventHandler(this.timerExpandNode_Tick);
            // 
            // quickGuide
            // 
            this.quickGuide.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.quickGuide, "quickGuide");
            this.quickGuide.Name = "quickGuide";
            this.quickGuide.closeControl += new System.EventHandler(this.quickGuide_closeControl);
            // 
            // ScanningProfilesPage
            // 
            this.Caption = "&Scanning Profiles";
            this.Controls.Add(this.quickGuide);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ID = "idScanningProfiles";
            this.Name = "ScanningProfilesPage";
            resources.ApplyResources(this, "$this");
            this.SplitterPosition = 290;
            this.Load += new System.EventHandler(this.ScanningProfilesPage_Load);
            this.Resize += new System.EventHandler(this.ScanningProfilesPage_Resize);
            this.Controls.SetChildIndex(this.quickGuide, 0);
            this.Controls.SetChildIndex(this.navigationControl, 0);
            this.Controls.SetChildIndex(this.splitter, 0);
            this.Controls.SetChildIndex(this.panelPageContent, 0);
            this.navigationControl.ResumeLayout(false);
            this.panelPageContent.ResumeLayout(false);
            this.panelPageContent.PerformLayout();
            this.contextMenuRuleEmpty.ResumeLayout(false);
            this.contextMenuRule.ResumeLayout(false);
            this.contextMenuFolder.ResumeLayout(false);
            this.panelRight.ResumeLayout(false);
            this.panelMain.ResumeLayout(false);
            this.toolStripFind.ResumeLayout(false);
            this.toolStripFind.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private CalvaTro.UI.ActionsNavigationPanel navActions;
        private CalvaTro.UI.ActionsNavigationPanel navCommonTasks;
        private CalvaTro.UI.TreeNavigationPanel navRuleFolders;
        private System.Windows.Forms.ListView lvRules;
        private System.Windows.Forms.ColumnHeader columnHeaderRule;
        private System.Windows.Forms.ColumnHeader columnHeaderDescription;
        private System.Windows.Forms.ColumnHeader columnHeaderPriority;
        private System.Windows.Forms.ColumnHeader columnHeaderActions;
        private System.Windows.Forms.ImageList imageList;
        private CalvaTro.UI.ActionLinkLabel actionDeleteFolder;
        private CalvaTro.UI.ActionLinkLabel actionCreateFolder;
        private System.Windows.Forms.Label lblEmptyList;
        private CalvaTro.UI.ActionLinkLabel actionEditFolder;
        private CalvaTro.UI.ActionLinkLabel actionCreateRule;
        private System.Windows.Forms.ColumnHeader columnHeaderClassification;
        private CalvaTro.UI.ActionLinkLabel actionEditRule;
        private CalvaTro.UI.ActionLinkLabel actionDeleteRules;
        private System.Windows.Forms.ContextMenuStrip contextMenuFolder;
        private System.Windows.Forms.ToolStripMenuItem menuCreateRule;
        private System.Windows.Forms.ToolStripSeparator menuProfileSep;
        private System.Windows.Forms.ToolStripMenuItem menuRenameProfile;
        private System.Windows.Forms.ToolStripMenuItem menuDeleteProfile;
        private System.Windows.Forms.ToolStripSeparator menuSepCollapse;
        private System.Windows.Forms.ToolStripMenuItem menuProperties;
        private System.Windows.Forms.ContextMenuStrip contextMenuRule;
        private System.Windows.Forms.ToolStripMenuItem enableToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disableToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItemSepPriority;
        private System.Windows.Forms.ToolStripMenuItem propertiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem menuExpandAll;
        private System.Windows.Forms.ToolStripMenuItem menuCollapseAll;
        private System.Windows.Forms.ToolStripMenuItem menuSortByName;
        private System.Windows.Forms.Timer timerSortTree;
        private System.Windows.Forms.ToolStripMenuItem menuSortByPriority;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem menuIncreasePriority;
        private System.Windows.Forms.ToolStripMenuItem menuDecreasePriority;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem increasePriorityToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem decreasePriorityToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem enableAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem disableAllToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuRuleEmpty;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem8;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem10;
        private CalvaTro.UI_Controls.ActionsNavigationPanelEx navHelp;
        private CalvaTro.UI.ActionLinkLabel actionHelp;
        private CalvaTro.UI.ActionLinkLabel actionFindRule;
        private System.Windows.Forms.Panel panelRight;
        private System.Windows.Forms.ToolStrip toolStripFind;
        private System.Windows.Forms.ToolStripLabel tlblLookfor;
        private System.Windows.Forms.ToolStripComboBox tcbLook;
        private System.Windows.Forms.ToolStripLabel tlblLookin;
        private System.Windows.Forms.ToolStripComboBox tcbSource;
        private System.Windows.Forms.ToolStripButton tbtnFindNext;
        private System.Windows.Forms.ToolStripButton tbtnClose;
        private System.Windows.Forms.ToolStripDropDownButton tbtnOptions;
        private System.Windows.Forms.ToolStripMenuItem tckMatchcase;
        private System.Windows.Forms.ToolStripMenuItem tckWholeWord;
        private System.Windows.Forms.WebBrowser webBrowser;
        private System.Windows.Forms.Timer timerUpdateActions;
        private System.Windows.Forms.Timer timerExpandNode;
        private CalvaTro.UI.PageHeader pageHeader;
        private System.Windows.Forms.Panel panelMain;
        
        private CalvaTro.UI.ActionLinkLabel actionQuickGuide;
        private CommonUtils.QSDMinimizeButton.QuickGuide quickGuide;
        private CommonUtils.Panels.HeaderPanelBorder headerPanelBorder;
        private CalvaTro.UI.ActionLinkLabel actionQuickLaunch;
        private CalvaTro.UI.ActionLinkLabel actionLinkFaq;
        
        private System.Windows.Forms.ColumnHeader columnHeaderLastModDate;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem menuCreateFolder;
        private System.Windows.Forms.ToolStripMenuItem findRuleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem findRuleToolStripMenuItem1;
    }
}
