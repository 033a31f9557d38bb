/*
 * Runs the page that shows rule folders in a tree and the rules of the selected folder in a
 * virtual list, where the user can create, edit, delete, enable, reorder, find and drag rules and
 * folders. Selecting a tree node drives the page: AfterSelect calls UpdateRightView, which reloads
 * rulesList through LoadRulesList, and the list view then asks for each row of rulesList by index
 * in RetrieveVirtualItem. Every tree node's Tag holds its RuleFolder, and most handlers read the
 * selected node's Tag, so most actions need a folder to be selected. Changes are written at once
 * through RulesConfig and then audited. Each change is gated by a rights check on the login user's
 * policy, which is read into userRights when the page loads.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using CalvaTro;
using CalvaTro.UI;
using Filtering;
using System.ComponentModel;
using System;
using selmcrmi;
using CommonUtils.PropertyPage;
using selmcrmi.RulesConfig;
using CommonUtils;
using ScanningProfiles.Wizards;
using EventsManagerAudit;
using System.Xml;
using System.Drawing;
using Logger;
using Common = selmcrmi.Common;

namespace ScanningProfiles
{
    [Page]
    public partial class ScanningProfilesPage : PageControl
    {

        #region -= COLUMN SORTER  =-
        /// <summary>
        /// Orders rules by the list's column index: 0 name, 1 priority, 2 classification, 3
        /// actions, 4 description, 5 last modified. Any other index leaves order at 0, so every
        /// pair counts as equal.
        /// </summary>
        public class RuleSorter : IComparer<Rule> 
        {
            int sortColumn;
            bool sortAscending;


            public int SortColumn
            {
                get { return sortColumn; }
                set { sortColumn = value; }
            }

            public bool SortAscending
            {
                get { return sortAscending; }
                set { sortAscending = value; }
            }

            public int Compare(Rule x, Rule y)
            {
                int order = 0;
                switch (SortColumn)
                {
                    case 0:
                        order = CompareName(x, y);
                        break;
                    case 1:
                        order = ComparePriorities(x, y);
                        break;
                    case 2:
                        order = CompareClassification(x, y);
                        break;
                    case 3:
                        order = CompareActions(x, y);
                        break;
                    case 4:
                        order = CompareDescription(x, y);
                        break;
                    case 5:
                        order = CompareLastChangedDate(x, y);
                        break;
                }

                // Descending order is the ascending result negated, e.g. a priority pair that
                // compares as 1 becomes -1.
                if (!SortAscending)
                    return order * (-1);
                else
                    return order;
            }

            /// <summary>
            /// Orders by the stored object's LastModTime; when either rule has no stored object,
            /// the pair counts as equal.
            /// </summary>
            private int CompareLastChangedDate(Rule x, Rule y)
            {
                selmcrmi.ESMSettings.Data.DObj xObj = RulesConfig.GetObjForRule( x.Id );
                selmcrmi.ESMSettings.Data.DObj yObj = RulesConfig.GetObjForRule( y.Id );
                if( xObj != null && yObj != null )
                    return DateTime.Compare( xObj.LastModTime, yObj.LastModTime );
                else
                    return 0;
            }

            private int CompareFolder( Rule x, Rule y )
            {
                return string.Compare( RulesConfig.GetFullFolderName( x.FolderId ), RulesConfig.GetFullFolderName( y.FolderId ) );
            }

            /// <summary>
            /// Name and description use culture-sensitive, case-sensitive string.Compare, while
            /// classification and actions below compare their display texts ignoring case.
            /// </summary>
            private int CompareName(Rule x, Rule y)
            {
                return string.Compare(x.Name, y.Name);
            }

            /// <summary>
            /// Returns only -1, 0 or 1 from a plain comparison of the two priorities, e.g. 3
            /// against 7 gives -1.
            /// </summary>
            private int ComparePriorities(Rule x, Rule y)
            {
                if (x.Priority != y.Priority)
                {
                    if (x.Priority > y.Priority)
                        return 1;
                    else
                        return -1;
                }
                else
                    return 0;
            }

            /// <summary>
            /// Sorts by the same localized text that the Classification column shows, so rules that
            /// ignore events sort under that action text rather than under their classification
            /// level.
            /// </summary>
            private int CompareClassification(Rule x, Rule y)
            {
                return string.Compare(GetClassificationString(x), GetClassificationString(y), true);
            }

            private int CompareActions(Rule x, Rule y)
            {
                return string.Compare(GetActionsString(x), GetActionsString(y), true);
            }

            private int CompareDescription(Rule x, Rule y)
            {
                return string.Compare(x.Description, y.Description);
            }
        }

        /// <summary>
        /// Orders folders with its own column numbering: 0 name, 1 description, 2 priority, 3 last
        /// modified; other indices compare as equal, and descending negates the result as in
        /// RuleSorter.
        /// </summary>
        public class RuleFolderSorter : IComparer<RuleFolder>
        {
            int sortColumn;
            bool sortAscending;


            public int SortColumn
            {
                get { return sortColumn; }
                set { sortColumn = value; }
            }

            public bool SortAscending
            {
                get { return sortAscending; }
                set { sortAscending = value; }
            }
            

            public int Compare(RuleFolder x, RuleFolder y)
            {
                int order = 0;
                switch (SortColumn)
                {
                    case 0:
                        order = CompareName(x, y);
                        break;
                    case 1:
                        order = CompareDescription(x, y);
                        break;
                    case 2:
                        order = ComparePriorities(x, y);
                        break;
                    case 3:
                        order = CompareLastModTime(x, y);
                        break;
                }
                if (!SortAscending)
                    return order * (-1);
                else
                    return order;
            }

            /// <summary>
            /// As for rules, a missing stored object on either side makes the pair equal.
            /// </summary>
            private int CompareLastModTime(RuleFolder x, RuleFolder y)
            {
                selmcrmi.ESMSettings.Data.DObj xObj = RulesConfig.GetObjForFolder( x.Id );
                selmcrmi.ESMSettings.Data.DObj yObj = RulesConfig.GetObjForFolder( y.Id );
                if( xObj != null && yObj != null )
                    return DateTime.Compare( xObj.LastModTime, yObj.LastModTime );
                else
                    return 0;
            }

            private int CompareName(RuleFolder x, RuleFolder y)
            {
                return string.Compare(x.Name, y.Name);
            }

            private int CompareDescription(RuleFolder x, RuleFolder y)
            {
                return string.Compare(x.Description, y.Description);
            }

            private int ComparePriorities(RuleFolder x, RuleFolder y)
            {
                if (x.Priority != y.Priority)
                {
                    if (x.Priority > y.Priority)
                        return 1;
                    else
                        return -1;
                }
                else
                    return 0;
            }

        }
        #endregion

        /// <summary>
        /// Sorter for the folder tree: with SortByName it compares folder names ignoring case,
        /// otherwise it orders by ascending priority. Pairs where either node's Tag is not a
        /// RuleFolder compare as equal.
        /// </summary>
        public class NodeSorter : System.Collections.IComparer
        {
            bool sortByName;

            public bool SortByName
            {
                get { return sortByName; }
                set { sortByName = value; }
            }

            public NodeSorter(bool sortByName)
            {
                this.sortByName = sortByName;
            }

            public int Compare(object x, object y)
            {
                TreeNode tx = x as TreeNode;
                TreeNode ty = y as TreeNode;
                if (tx.Tag is RuleFolder && ty.Tag is RuleFolder)
                {
                    RuleFolder fx = tx.Tag as RuleFolder;
                    RuleFolder fy = ty.Tag as RuleFolder;
                    // Priority order uses the difference, e.g. priorities 2 and 5 give -3, so the
                    // lower number comes first.
                    if (sortByName)
                        return string.Compare(fx.Name, fy.Name, true);
                    else
                        return fx.Priority - fy.Priority;
                }
                return 0;

            }
        }

        /// <summary>
        /// A professional tool strip renderer with rounded edges turned off.
        /// </summary>
        private class SysRenderer : ToolStripProfessionalRenderer
        {
            public SysRenderer()
            {
                RoundedEdges = false;
            }
        }

        #region -= FIELDS =-

        /// <summary>
        /// Rules of the folder shown in the list, in display order. The virtual list reads row i
        /// from index i, so every resort or reload must be followed by a refresh or a new
        /// VirtualListSize.
        /// </summary>
        private List<Rule> rulesList;
        /// <summary>
        /// Folder properties dialog, created once on first use by DlgFolderProperties and reused
        /// after that.
        /// </summary>
        private DProfileProperties dlgFolderProperties;
        /// <summary>
        /// True when the tree is sorted by name, false for priority order; UpdateCM mirrors it in
        /// the two sort menu check marks.
        /// </summary>
        private bool sortFolderTree = false;

        private RuleFolderSorter ruleFolderSorter;
        /// <summary>
        /// Current column and direction of the rule list. LoadRulesList and the find code sort with
        /// it, so their indices match the rows on screen.
        /// </summary>
        private RuleSorter ruleSorter;

        /// <summary>
        /// Rights of the logged-in user, read from the framework's shared objects; every Can...
        /// check dereferences it.
        /// </summary>
        private UserRightsPolicy userRights;
        /// <summary>
        /// Carries the typed text from SearchForVirtualItem to the FindRule predicate, which takes
        /// no extra argument.
        /// </summary>
        private string ruleToFind;

        /// <summary>
        /// Folder that rules created from an event are placed in, and that is selected before their
        /// dialog opens.
        /// </summary>
        private Guid customRulesId = new Guid("319c2272-4fac-42ef-b19a-3c28d12c128d");

        /// <summary>
        /// Node currently highlighted as a drop target, or null; ClearDragSelection restores its
        /// colors.
        /// </summary>
        private TreeNode dragOverNode;

        #endregion

        #region -= PUBLIC METHODS =-

        /// <summary>
        /// Locks by folder name, not by id, so any folder whose name is in LOCKED_FOLDERS counts as
        /// locked.
        /// </summary>
        public bool IsLocked(string folderName)
        {
            return RulesConfig.LOCKED_FOLDERS.Contains(folderName);
        }

        /// <summary>
        /// Maps a filter operator to its display text. The not flag only changes Equal, Contains
        /// and InSet; GreaterThan, LessThan and Like ignore it, and any other operator falls back
        /// to the Equal resource.
        /// </summary>
        public static string FieldOperatorToString(FieldOperator op, bool not)
        {
            switch (op)
            {
                case FieldOperator.Equal:
                    return not ? Properties.Resources.OperatorNotEqual : Properties.Resources.OperatorEqual;
                case FieldOperator.GreaterThan:
                    return Properties.Resources.GreaterThan;
                case FieldOperator.LessThan:
                    return Properties.Resources.LessThan;
                case FieldOperator.Contains:
                    return not ? Properties.Resources.OperatorNotContains : Properties.Resources.OperatorContains;
                case FieldOperator.Like:
                    return Properties.Resources.OperatorLike;
                case FieldOperator.InSet:
                    return not ? Properties.Resources.ValueNotInSet : Properties.Resources.ValueInSet;
                default:
                    return Properties.Resources.Equal;
            }
        }

        /// <summary>
        /// Returns the default folder name under which the selected folder is, or the selected folder itself if it is a default folder.
        /// </summary>
        public string GetDefaultFolder()
        {
            // The selected node must not be null, because its Parent is read at once. If no node
            // on the path up to the root has a default folder name, the result is an empty string.
            TreeNode node = navRuleFolders.SelectedNode;
            while (node.Parent != null && !RulesConfig.DEFAULT_FOLDERS.Contains(node.Text))
            {
                node = node.Parent;
            }
            if (RulesConfig.DEFAULT_FOLDERS.Contains(node.Text))
            {
                return node.Text;
            }
            return "";
        }

        /// <summary>
        /// Returns the mandatory log format of the selected default folder.
        /// </summary>
        public string GetMandatoryFormat()
        {
            // An empty default folder means there is no mandatory format, and callers then reset
            // the format.
            string folder = GetDefaultFolder();
            if (string.IsNullOrEmpty(folder))
            {
                return "";
            }
            // Looked up by the default folder's name, the same text that matched DEFAULT_FOLDERS.
            return RulesConfig.MANDATORY_LOG_FORMATS[folder];
        }

        #endregion

        #region -= CONSTRUCTORS =-

        public ScanningProfilesPage()
            : base()
        {
            InitializeComponent();
            
            // The custom renderers are set after InitializeComponent, so they replace the ones the
            // designer created.
            toolStripFind.Renderer = new CalvaTro.UI.ToolStrips.FindToolStripRendered();

            contextMenuFolder.Renderer = new CalvaTro.UI.ToolStrips.ContextMenuStripRenderer();
            contextMenuRule.Renderer = new CalvaTro.UI.ToolStrips.ContextMenuStripRenderer();
            contextMenuRuleEmpty.Renderer = new CalvaTro.UI.ToolStrips.ContextMenuStripRenderer();

            // Prepares the list view with the shared image list; SetRulesSortColumn later uses its
            // indices 7 and 8 as header images for ascending and descending.
            ListViewUtils.Initialize(lvRules, imageList);
        }

        #endregion

        #region -= PAGECONTROL METHODS =-
        /// <summary>
        /// Runs when the page loads. The sorters must exist before FullRefresh, because loading the
        /// tree selects the first node, and its AfterSelect handler reloads and sorts the rule list
        /// with ruleSorter.
        /// </summary>
        private void ScanningProfilesPage_Load(object sender, EventArgs e)
        {
            userRights = (UserRightsPolicy)Framework.GetSharedObject("loginUserRightsPolicy");

            // Sort the treeview nodes
            navRuleFolders.NodeSorter = new NodeSorter(false);
            
            // Create a custom sorter for list view
            ruleSorter = new RuleSorter();
            // Rules start sorted by priority ascending (RuleSorter column 1), and folders by
            // priority ascending (RuleFolderSorter column 2).
            ruleSorter.SortColumn = 1;
            ruleSorter.SortAscending = true;

            ruleFolderSorter = new RuleFolderSorter();
            ruleFolderSorter.SortColumn = 2;
            ruleFolderSorter.SortAscending = true;

            SetRulesSortColumn();
            navCommonTasks.RefreshList();
            navActions.RefreshList();
            FullRefresh();
            UpdateActions();

            if (navRuleFolders.Nodes.Count > 0)
            {
                navRuleFolders.SelectedNode = navRuleFolders.Nodes[0];
            }
            // The quick guide overlay starts hidden and is shown only by the Quick Guide action.
            quickGuide.Visible = false;
            SetQuickGuideSettings();
        }

        private void SetQuickGuideSettings()
        {
            quickGuide.Description = Properties.Resources.QuickGuideDescription;
            quickGuide.Title = Properties.Resources.QuickGuideTitle;
            // The guide's target is the data folder followed by the path that the help-topic
            // lookup returns.
            quickGuide.NavigateTo = Config.DataFolder + Common.UserManual.LoadHelpTopics("QuickGuideEventProcRules", true);
        }
        
        /// <summary>
        /// Rebuilds the whole folder tree from scratch. Selecting the first root at the end fires
        /// AfterSelect, which loads that folder's rules.
        /// </summary>
        private void LoadFoldersTree()
        {
            navRuleFolders.Nodes.Clear();

            // Load the root rule folders, all with a null parent
            Dictionary<string, RuleFolder> tree = RulesConfig.RuleFoldersTree;
            foreach( RuleFolder ruleFolder in tree.Values )
            {
                AddFolderToTree(null, ruleFolder);
            }

            if (navRuleFolders.Nodes.Count > 0)
            {
                navRuleFolders.SelectedNode = navRuleFolders.Nodes[0];
            }

            // Rebuilding the find bar's source list also resets it to all folders.
            UpdateFindToolbarSource();
        }

        #region -= TREE MANAGEMENT METHODS =-

        /// <summary>
        /// Adds a node for folder and, depth first, nodes for all its subfolders. Every node gets
        /// image 0 (the folder image) and its RuleFolder as Tag, which the rest of the page casts
        /// back. Returns the node created for folder itself.
        /// </summary>
        private TreeNode AddFolderToTree(TreeNode parentNode, RuleFolder folder)
        {
            TreeNode newNode = new TreeNode(folder.Name);
            newNode.ImageIndex = 0;
            newNode.SelectedImageIndex = newNode.ImageIndex;
            newNode.Tag = folder;

            if( parentNode == null )
                navRuleFolders.Nodes.Add(newNode);
            else
                parentNode.Nodes.Add(newNode);

            foreach( RuleFolder child in folder.SubFolders )
            {
                AddFolderToTree( newNode, child );
            }

            return newNode;
        }
        #endregion

        /// <summary>
        /// Reloads the rules of one folder into the virtual list. It reads SelectedNode.Tag to test
        /// for FOLDER_ALL; with no folder node selected the rule context menus stay on.
        /// </summary>
        private void LoadRulesList(Guid folderId)
        {
            // The list is made visible first, because UpdateActions and UpdateStatusBar read
            // lvRules.Visible.
            lvRules.Visible = true;
            rulesList = RulesConfig.GetRulesForFolder( folderId );

            // The current sort is saved, priorities are renumbered in priority order, and then the
            // saved sort is restored.
            int oldSortColumn = ruleSorter.SortColumn;
            bool oldSortAscending = ruleSorter.SortAscending;

            ruleSorter.SortAscending = true;
            ruleSorter.SortColumn = 1;
            rulesList.Sort(ruleSorter);

            // Renumbers from 1 without gaps. For example, stored priorities 3, 7, 7, 10 become 1,
            // 2, 3, 4, and only rules whose number changed are saved; the two rules tied at 7 take
            // 2 and 3 in whatever order the sort left them.
            for( int i = 0; i < rulesList.Count; i++ )
            {
                if ((rulesList[i].Priority != i + 1))
                {
                    rulesList[i].Priority = i + 1;
                    RulesConfig.SaveSingleRule( rulesList[i] );
                }
            }
            ruleSorter.SortColumn = oldSortColumn;
            ruleSorter.SortAscending = oldSortAscending;

            // Sorts again by the user's column and direction, then sizes the virtual list, which
            // asks for rows from rulesList on demand.
            rulesList.Sort(ruleSorter);
            lvRules.VirtualListSize = rulesList.Count;

            // The empty-list label is brought above the list and shown only when the folder has no
            // rules.
            lblEmptyList.Visible = (rulesList.Count == 0);
            lblEmptyList.Text = Properties.Resources.RulesListEmpty ;
            lblEmptyList.BringToFront();

            if (navRuleFolders.SelectedNode != null && (navRuleFolders.SelectedNode.Tag as RuleFolder).Name == RulesConfig.FOLDER_ALL)
            {
                lvRules.ContextMenuStrip = null;
            }
            else
            {
                lvRules.ContextMenuStrip = lvRules.SelectedIndices.Count > 0 ? contextMenuRule : contextMenuRuleEmpty;
            }
           
            lvRules.Refresh();
        }

        

        /// <summary>
        /// Shows the folder given by node. With null it shows an empty state: the list is loaded
        /// for Guid.Empty and the description is cleared. It then refreshes the icon, action links,
        /// status bar and find sources.
        /// </summary>
        private void UpdateRightView(TreeNode node)
        {
            navRuleFolders.Enabled = true;
            navCommonTasks.Enabled = true;
            navActions.Enabled = true;
            navHelp.Enabled = true;
           
            if (node == null)
            {
                LoadRulesList(Guid.Empty);

                UpdateDescription("");

                navRuleFolders.TreeContextMenu = contextMenuFolder;
            }
            else
            {
                // The header title is the folder's full path name from RulesConfig, not just the
                // node text.
                LoadRulesList((node.Tag as RuleFolder).Id);

                pageHeader.Title = RulesConfig.GetFullFolderName( (node.Tag as RuleFolder).Id );

                navRuleFolders.TreeContextMenu = contextMenuFolder;

                UpdateDescription((node.Tag as RuleFolder).Description);
            }
            
            UpdateIcon();
            UpdateActions();
            UpdateStatusBar();
            UpdateFindToolbarSource();

            // Each time a folder is shown, the web browser is hidden and the rule panel is made
            // visible.
            webBrowser.Visible = false;
            panelRight.Visible = true;

            
        }

        /// <summary>
        /// Writes the header description only when it differs, so a call with the current text does
        /// not assign it again.
        /// </summary>
        private void UpdateDescription(string description)
        {
            if (pageHeader.Description != description)
            {
                pageHeader.Description = description;
            }
        }

        /// <summary>
        /// Always resets the header image to the folder icon.
        /// </summary>
        private void UpdateIcon()
        {
            pageHeader.ImageMain = Properties.Resources.icoFolder;
        }

        /// <summary>
        /// Gives the folder tree the height left after the three action panels plus a 40-pixel
        /// margin, capped at 600. For example, panels of 100, 120 and 80 with a navigation height
        /// of 900 give min(900 - 340, 600) = 560.
        /// </summary>
        private void ResizeProfilesTree()
        {
            int bottomHeight = navActions.Height + navCommonTasks.Height + navHelp.Height + 40;
            navRuleFolders.AutoResize(200, Math.Min(navigationControl.Height - bottomHeight, 600));
        }

        /// <summary>
        /// Display text for a rule's action type, also used as the sort key for column 3; an
        /// unknown type gives an empty string.
        /// </summary>
        private static string GetActionsString(Rule rule)
        {
            switch (rule.ActionType)
            {
                case Rule.ActionTypes.IgnoreEvents:
                    return Properties.Resources.ActionIgnoreEvents;
                case Rule.ActionTypes.ProcessEventsWithDefaultActions:
                    return Properties.Resources.ActionUseDefaults;
                case Rule.ActionTypes.ProcessEventsWithProfile:
                    return Properties.Resources.ActionProfile;
            }
            return "";
        }

        /// <summary>
        /// Rules that ignore events show the ignore action text in place of a classification level,
        /// whatever their classification holds; an unknown level gives an empty string.
        /// </summary>
        private static string GetClassificationString(Rule rule)
        {
            if (rule.ActionType == Rule.ActionTypes.IgnoreEvents)
            {
                return Properties.Resources.ActionIgnoreEvents;
            }

            switch (rule.Classification)
            {
                case Rule.Classifications.Low:
                    return Properties.Resources.ImportanceLow;
                case Rule.Classifications.Medium:
                    return Properties.Resources.ImportanceMedium;
                case Rule.Classifications.High:
                    return Properties.Resources.ImportanceHigh;
                case Rule.Classifications.Critical:
                    return Properties.Resources.ImportanceCritical;
                case Rule.Classifications.Noise:
                    return Properties.Resources.ImportanceNoise;
            }
            return "";
        }

        /// <summary>
        /// Shows or hides the action links for the current selection, and does nothing when no
        /// folder is selected. Rule creation is off in FOLDER_ALL. Folder edit and delete are
        /// hidden for locked names. Delete rules needs at least one visible selected row, and edit
        /// rule needs exactly one.
        /// </summary>
        private void UpdateActions()
        {
            if (navRuleFolders.SelectedNode == null)
            {
                return;
            }

            bool isResultSelectionOn = lvRules.Visible && lvRules.SelectedIndices.Count > 0;
            string currentFolderName = navRuleFolders.SelectedNode.Text;

            actionCreateFolder.Enabled = navRuleFolders.SelectedNode != null;
            actionCreateRule.Enabled = currentFolderName != RulesConfig.FOLDER_ALL;

            actionDeleteFolder.Visible = !IsLocked(currentFolderName);
            actionDeleteRules.Visible = isResultSelectionOn;
            actionEditFolder.Visible = !IsLocked(currentFolderName);
            actionEditRule.Visible = isResultSelectionOn && lvRules.SelectedIndices.Count == 1;
            
            // The actions panel is listed again and resized, because links were shown or hidden.
            navActions.RefreshList();
            navActions.AutoResize();
        }


        /// <summary>
        /// Picks the list icon from the first log format found, in this fixed order: windows,
        /// syslog, text, sql, snmp, oracle, monitoring, with a separate index for disabled rules. A
        /// rule with both syslog and sql formats gets the syslog icon. A rule with none of these
        /// formats gets -1, so no image is drawn.
        /// </summary>
        private int GetRuleImageIndex( Rule rule )
        {
            if( rule.LogFormats.Contains( "windows" ) )
                if( !rule.Enabled )
                    return 9;
                else
                    return 2;
            else if( rule.LogFormats.Contains( "syslog" ) )
                if( !rule.Enabled )
                    return 11;
                else
                    return 3;
            else if( rule.LogFormats.Contains( "text" ) )
                if( !rule.Enabled )
                    return 10;
                else
                    return 6;
            else if( rule.LogFormats.Contains( "sql" ) )
                if( !rule.Enabled )
                    return 14;
                else
                    return 12;
            else if( rule.LogFormats.Contains( "snmp" ) )
                if( !rule.Enabled )
                    return 16;
                else
                    return 15;
            else if( rule.LogFormats.Contains( "oracle" ) )
                if( !rule.Enabled )
                    return 19;
                else
                    return 18;
            else if( rule.LogFormats.Contains( "monitoring" ) )
                if( !rule.Enabled )
                    return 21;
                else
                    return 20;

            return -1;
        }

      

        /// <summary>
        /// Swaps the selected folder's priority with the sibling whose priority is nearest on the
        /// chosen side. For example, with siblings at 1, 2 and 5, 5 selected and increase set, both
        /// 1 and 2 are lower and 2 is nearer, so the selected folder takes 2 and that sibling takes
        /// 5. Root folders are left alone, and nothing changes when no sibling lies on that side.
        /// </summary>
        private void ChangeFolderPriority(bool increase)
        {
            // The folder-creation rights check also gates reordering, and shows its own message
            // when it fails.
            if (CanCreateFolder())
            {
                if (navRuleFolders.SelectedNode == null || navRuleFolders.SelectedNode.Tag == null)
                {
                    return;
                }
                if (navRuleFolders.SelectedNode.Parent == null)
                {
                    return;
                }
                TreeNode selectedNode = navRuleFolders.SelectedNode;
                RuleFolder selectedFolder = (navRuleFolders.SelectedNode.Tag as RuleFolder);
                RuleFolder replaceFolder = null;
                foreach (TreeNode node in navRuleFolders.SelectedNode.Parent.Nodes)
                {
                    RuleFolder folderOver = (node.Tag as RuleFolder);
                    if (folderOver.Id != selectedFolder.Id)
                    {
                        if ((increase && folderOver.Priority < selectedFolder.Priority) ||
                            (!increase && folderOver.Priority > selectedFolder.Priority))
                        {
                            if (replaceFolder == null || Math.Abs(selectedFolder.Priority - replaceFolder.Priority) > Math.Abs(selectedFolder.Priority - folderOver.Priority))
                            {
                                replaceFolder = folderOver;
                            }
                        }
                    }
                }

                if (replaceFolder != null)
                {
                    int temp = selectedFolder.Priority;
                    selectedFolder.Priority = replaceFolder.Priority;
                    replaceFolder.Priority = temp;
                    // Both folders are saved, then the tree is resorted so that priority order
                    // shows the swap, with the moved folder kept selected.
                    RulesConfig.SaveSingleFolder(replaceFolder);
                    RulesConfig.SaveSingleFolder(selectedFolder);
                    SortNavProfiles(selectedNode);
                    ResizeProfilesTree();
                    // The audit entry records the old priority (temp) and the new one.
                    EventsManagerAudit.Audit.LogInfoDB(5, string.Format(Properties.Resources.AuditChangeFolderPriority, selectedFolder.Name, temp, selectedFolder.Priority, GetTypeString()));
                }
            }
        }

        /// <summary>
        /// Looks for folder's node among parent's siblings when parent has a parent, otherwise
        /// among parent's own children; returns null when no node's folder id matches.
        /// </summary>
        private TreeNode GetFolderTreeNode(TreeNode parent, RuleFolder folder)
        {
            TreeNodeCollection nodes;
            if (parent.Parent != null)
            {
                nodes = parent.Parent.Nodes;
            }
            else
            {
                nodes = parent.Nodes;
            }
            foreach (TreeNode node in nodes)
            {
                RuleFolder folderOver = (node.Tag as RuleFolder);
                if (folderOver.Id == folder.Id)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Works like ChangeFolderPriority for the single selected rule, swapping with the nearest
        /// priority on the chosen side. With several rows selected nothing happens, and a failed
        /// rights check shows its message.
        /// </summary>
        private void ChangeRulePriority( bool increase )
        {
            if (CanCreateRule(true)) 
            if (lvRules.SelectedIndices.Count == 1)
            {
                // The row index maps directly into rulesList, because the virtual list shows it in
                // order.
                Rule selectedRule = rulesList[lvRules.SelectedIndices[0]];
                Rule replaceRule = null;
                foreach (Rule ruleOver in rulesList)
                {
                    if (ruleOver.Id != selectedRule.Id)
                    {
                        if ((increase && ruleOver.Priority < selectedRule.Priority) ||
                            (!increase && ruleOver.Priority > selectedRule.Priority))
                        {
                            if (replaceRule == null || Math.Abs(selectedRule.Priority - replaceRule.Priority) > Math.Abs(selectedRule.Priority - ruleOver.Priority))
                            {
                                replaceRule = ruleOver;
                            }
                        }
                    }
                }

                if (replaceRule != null)
                {
                    int temp = selectedRule.Priority;
                    selectedRule.Priority = replaceRule.Priority;
                    replaceRule.Priority = temp;
                    RulesConfig.SaveSingleRule(replaceRule);
                    RulesConfig.SaveSingleRule(selectedRule);
                    // The selected rule now holds the other rule's priority, so under a priority
                    // sort it will land in the other rule's row, and that row is selected before
                    // the resort. E.g. the rule at row 2 with priority 3, increased, swaps with
                    // row 1 (priority 2); row 1 is selected, and after sorting the moved rule sits
                    // there.
                    int index = rulesList.IndexOf(replaceRule);
                    if (index != -1 && ruleSorter.SortColumn == 1)
                    {
                        lvRules.SelectedIndices.Clear();
                        lvRules.SelectedIndices.Add(index);
                        lvRules.EnsureVisible(index);
                    }
                    // Resorts and redraws so the virtual rows follow the new priorities.
                    rulesList.Sort(ruleSorter);
                    this.lvRules.Refresh();
                    // The audit line records the rule's old priority (temp) and its new one.
                    EventsManagerAudit.Audit.LogInfoDB(5, string.Format(Properties.Resources.AuditChangeRulePriority, selectedRule.Name, temp, selectedRule.Priority, GetTypeString()));
                }
            }
        }

        /// <summary>
        /// Clears all header images, then marks the sort column with image 7 for ascending or 8 for
        /// descending.
        /// </summary>
        private void SetRulesSortColumn()
        {
            ListViewUtils.ClearHeaderImages( lvRules );
            ListViewUtils.SetHeaderImage( lvRules.Columns [ ruleSorter.SortColumn ], ruleSorter.SortAscending ? 7 : 8 );
            lvRules.Refresh();
        }

        /// <summary>
        /// Predicate for the list's type-ahead search: a rule matches when its name starts with
        /// ruleToFind, ignoring case under the current culture, since the culture argument is null.
        /// </summary>
        private bool FindRule(Rule rule)
        {
            if (rule.Name.StartsWith(ruleToFind, true, null))
                return true;
            return false;
        }
        #region -= STATUS BAR METHODS =-

        /// <summary>
        /// Shows the number of rules in rulesList while the list is visible, and clears the bar
        /// otherwise or when no folder is selected.
        /// </summary>
        private void UpdateStatusBar()
        {
            if (navRuleFolders.SelectedNode == null)
            {
                Framework.SetStatusBar("", -1, false);
                return;
            }
            if (lvRules.Visible)
            {
                Framework.SetStatusBar(string.Format(Properties.Resources.RulesCount, rulesList.Count), -1, false);
            }
            else
            {
                Framework.SetStatusBar("", -1, false);
            }
        }
        #endregion
        #endregion

        #region -= IN-PAGE EVENTS =-

        #region -= GENERAL EVENTS =-

        /// <summary>
        /// Refreshes the status bar and logs the selection each time the page is selected.
        /// </summary>
        public override void OnSelect()
        {
            UpdateStatusBar();
            AuditOperation.LogInfo("Scanning profiles: module selected", "");
        }

        /// <summary>
        /// Handles requests from other pages. The name fullRefresh must match exactly, while
        /// findRule, selectRule, editRule and createRule are matched ignoring case. Every branch is
        /// tested in turn, and the result is always null.
        /// </summary>
        public override object OnRequest(string senderId, string method, params object[] list)
        {
            LANDETROLog.LogInfo(">> sender={0} method={1}", senderId, method);
            if (method == "fullRefresh")
            {
                FullRefresh();
            }
            if (string.Compare("findRule", method, true) == 0)
            {
                // The find link toggles the bar, so the bar is then forced visible whatever its
                // state was. list[0] is the text to find; an empty text is searched as N/A, and
                // the search covers all folders (source index 0).
                actionFindRule_LinkClicked(senderId, null);
                toolStripFind.Visible = true;
                tcbLook.Text = (string)list[0];
                if (tcbLook.Text.Equals(""))
                {
                    tcbLook.Text = "N/A";
                }
                tcbSource.SelectedIndex = 0;
                string folderName = (string)list[1];
                SearchRule();
            }
            if (string.Compare("selectRule", method, true) == 0)
            {
                // Rights are loaded here in case the request arrives before they were read.
                if (userRights == null)
                {
                    userRights = (UserRightsPolicy)Framework.GetSharedObject("loginUserRightsPolicy");
                }
                //Select rule message was received
                LANDETROLog.LogInfo("Select rule message was received");
                // list[0] must be a Rule. Its name is searched through the folders from the
                // current selection on with the find options, so the first rule that matches is
                // selected, which need not be this one.
                selmcrmi.RulesConfig.Rule ruleToSelect = (selmcrmi.RulesConfig.Rule)list[0];
                SearchRuleInAllFolders(ruleToSelect.Name);
            }
            if (string.Compare("editRule", method, true) == 0)
            {
                //Edit rule message was received
                selmcrmi.RulesConfig.Rule ruleToEdit = (selmcrmi.RulesConfig.Rule)list[0];
                LANDETROLog.LogInfo("Edit rule message was received");
                // EditRules takes a list and edits its first entry, so the single rule is wrapped
                // in a list.
                List<Rule> rules = new List<Rule>();
                rules.Add(ruleToEdit);
                if (userRights == null)
                {
                    userRights = (UserRightsPolicy)Framework.GetSharedObject("loginUserRightsPolicy");
                }
                // the dialog takes the mandatory log format from the selected folder: the rule's own
                SelectFolder(ruleToEdit.FolderId, null);
                EditRules(rules);
            }

            if (string.Compare("createRule", method, true) == 0)
            {
                if (userRights == null)
                {
                    userRights = (UserRightsPolicy)Framework.GetSharedObject("loginUserRightsPolicy");
                }
                // list[0] is read as an event row by CreateRuleFromEvent.
                CreateRuleFromEvent(list);
            }
            return null;
        }

        /// <summary>
        /// Builds a rule for one event; rows whose log format is not windows are ignored. The rule
        /// goes into the customRulesId folder, which is selected first so the dialog's mandatory
        /// format comes from it. The rule is saved only when the dialog returns OK.
        /// </summary>
        private void CreateRuleFromEvent( object[] list )
        {
            DLibCommon.Row.DRow row = list[ 0 ] as DLibCommon.Row.DRow;

            string formatName = DLibCommon.ByteConverter.ToString( row.GetValue( "log format" ) );
            string elName = DLibCommon.ByteConverter.ToString( row.GetValue( "log name" ) );

            int eventId = DLibCommon.ByteConverter.ToInt32( row.GetValue( "event id" ) );

            if( formatName != "windows" )
                return;
            SelectFolder( customRulesId, null );

            Rule newRule = new Rule();
            newRule.Name = String.Format( Properties.Resources.RuleNameFromEvent, eventId, elName );
            newRule.Description = "";
            newRule.Classification = Rule.Classifications.High;
            newRule.NOTTypeMatch = Rule.NOTTypes.NONE;
            newRule.ActionType = Rule.ActionTypes.ProcessEventsWithDefaultActions;
            newRule.Enabled = true;
            newRule.FolderId = customRulesId;
            // Placed after the folder's highest current priority, e.g. with rules at 1 to 4 the
            // new rule gets 5.
            newRule.Priority = selmcrmi.RulesConfig.RulesConfig.GetMaxRulePriorityForFolder( customRulesId ) + 1;
            // Thresholds start disabled, with an interval of 60 and an occurrence count of 10 as
            // their initial values.
            newRule.ThresholdEnabled = false;
            newRule.ThresholdInterval = 60;
            newRule.ThresholdOccurences = 10;

            newRule.LogFormats.Add( formatName );
            newRule.LogNames.Add( elName );

            // custom filter just for events with this eventId
            FilterLine thisEventOnlyFilter = new FilterLine();
            thisEventOnlyFilter.FieldName = "event id";
            thisEventOnlyFilter.FieldOperator = Filtering.FieldOperator.Equal;
            thisEventOnlyFilter.FieldType = Filtering.FieldType.None;
            thisEventOnlyFilter.StringValue = eventId.ToString();
            newRule.Filter = new Filter();
            newRule.Filter.Lines.Add( thisEventOnlyFilter );

            // show the editor dialog
            DRuleProperties dlg = CreateRuleProperties();
            // Initialized as a new rule, and read-only when the silent rights check for creating
            // rules fails.
            dlg.Initialize(true, !CanCreateRule(), newRule);

            if( dlg.ShowDialog() == DialogResult.OK )
            {
                // Saves and reloads the custom folder's list directly; the reload renumbers
                // priorities as LoadRulesList does.
                RulesConfig.SaveSingleRule( newRule );
                LoadRulesList( customRulesId );
            }
        }

        /// <summary>
        /// Logs the unselection before the base class handles leaving.
        /// </summary>
        public override void OnLeave()
        {
            AuditOperation.LogInfo("Scanning profiles: module unselected", "");
            base.OnLeave();
        }

        /// <summary>
        /// Reloads the rights and rebuilds the tree. With no folders at all, no node gets selected
        /// and AfterSelect never fires, so the empty right view is set here.
        /// </summary>
        private void FullRefresh()
        {
            userRights = (UserRightsPolicy)Framework.GetSharedObject("loginUserRightsPolicy");

            LoadFoldersTree();
            if (navRuleFolders.Nodes.Count == 0)
            {
                UpdateRightView(null);
            }
            
        }

        /// <summary>
        /// Keeps up to 20 distinct searches, newest first. A text already in the list keeps its
        /// place; a new one goes to the top, and if that makes 21 entries, the oldest one at the
        /// end is dropped.
        /// </summary>
        private void UpdateFindToolbarHistory(string textToSearch)
        {
            if (tcbLook.Items.IndexOf(textToSearch) < 0)
            {
                tcbLook.Items.Insert(0, textToSearch);

                if (tcbLook.Items.Count > 20)
                {
                    tcbLook.Items.RemoveAt(tcbLook.Items.Count - 1);
                }
            }
        }

        /// <summary>
        /// Rebuilds the two search scopes, all folders at index 0 and current folder at index 1,
        /// and selects all folders; SearchNextRule and SearchFirstRule rely on these two indices.
        /// </summary>
        private void UpdateFindToolbarSource()
        {
            int selectedSource = tcbSource.SelectedIndex;
            tcbSource.Items.Clear();
            tcbSource.Items.Add(Properties.Resources.FindSourceAllFolders);
            tcbSource.Items.Add(Properties.Resources.FindSourceCurrentFolder);
            tcbSource.SelectedIndex = 0;
        }

        /// <summary>
        /// Depth-first search of the tree for folderId that selects the matching node, which fires
        /// AfterSelect. A return inside a nested call ends only that call: the caller's loop keeps
        /// walking its remaining nodes, and a later node with the same id would take the selection.
        /// </summary>
        private void SelectFolder(Guid folderId, TreeNode parent)
        {
            TreeNodeCollection nodes;
            if (parent == null)
            {
                nodes = navRuleFolders.Nodes;
            }
            else
            {
                nodes = parent.Nodes;
            }
            foreach (TreeNode node in nodes)
            {
                RuleFolder ruleFolder = (node.Tag as RuleFolder);
                if (ruleFolder.Id == folderId)
                {
                    navRuleFolders.SelectedNode = node;
                    return;
                }
                SelectFolder( folderId, node );
            }
        }

        /// <summary>
        /// Selects the row of ruleId in the current rulesList and scrolls to it. Nothing happens
        /// when no folder is selected or the rule is not in the list.
        /// </summary>
        private void SelectRule( Guid ruleId )
        {
            if( navRuleFolders.SelectedNode != null &&
                navRuleFolders.SelectedNode.Tag is RuleFolder )
            {
                for (int i = 0; i < rulesList.Count; i++)
                {
                    if (rulesList[i].Id == ruleId)
                    {
                        lvRules.SelectedIndices.Clear();
                        lvRules.SelectedIndices.Add(i);
                        lvRules.EnsureVisible(i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Resorts the tree with its NodeSorter, then selects the given node again.
        /// </summary>
        private void SortNavProfiles(TreeNode selectedNode)
        {
            navRuleFolders.Sort();
            navRuleFolders.SelectedNode = selectedNode;
        }

        /// <summary>
        /// Creating, renaming, reordering and dropping folders need both lowest bits of this
        /// policy's rights value: the value masked with 3 must equal 3. A failure shows the
        /// not-enough-rights message.
        /// </summary>
        private bool CanCreateFolder()
        {
            bool operationAllowed = ((userRights.GetRightPolicy("ProcessingRules.Windows") & 3) == 3);
            if (!operationAllowed)
            {
                MsgBox.Show(ScanningProfiles.Properties.Resources.NotEnoughRights, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            return operationAllowed;
        }

        /// <summary>
        /// Deletion needs the three lowest bits: the value masked with 7 must equal 7, so a value
        /// of 3 allows creating but not deleting.
        /// </summary>
        private bool CanDeleteFolder()
        {
            bool operationAllowed = ((userRights.GetRightPolicy("ProcessingRules.Windows") & 7) == 7);
            if (!operationAllowed)
            {
                MsgBox.Show(ScanningProfiles.Properties.Resources.NotEnoughRights, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            return operationAllowed;
        }

        private bool CanCreateRule()
        {
            return CanCreateRule(false);
        }

        /// <summary>
        /// Same test as CanCreateFolder, but showMessage decides whether a failure is reported. The
        /// one-argument overload stays silent and is used to make dialogs read-only.
        /// </summary>
        private bool CanCreateRule(bool showMessage)
        {
            bool operationAllowed = ((userRights.GetRightPolicy("ProcessingRules.Windows") & 3) == 3);
            if (!operationAllowed)
            {
                if( showMessage )
                    MsgBox.Show(ScanningProfiles.Properties.Resources.NotEnoughRights, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            return operationAllowed;
        }

        /// <summary>
        /// Same mask as CanDeleteFolder, and always shows a message on failure.
        /// </summary>
        private bool CanDeleteRule()
        {
            bool operationAllowed = ((userRights.GetRightPolicy("ProcessingRules.Windows") & 7) == 7); 
            if (!operationAllowed)
            {
                MsgBox.Show(ScanningProfiles.Properties.Resources.NotEnoughRights, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            return operationAllowed;

        }

        /// <summary>
        /// The type label written into every audit entry of this page.
        /// </summary>
        private string GetTypeString()
        {
            return Properties.Resources.ProcessingRules;
        }
        #endregion

        #region -= FOLDER MANAGEMENT METHODS =-

        /// <summary>
        /// Reads the text of element /ExtraInfo/valueName from toolcfg_extraInfo.xml in the data
        /// folder; with isLocal, the text becomes a path under the Templates folder. A missing
        /// element gives an empty string, and any load or read error is logged and also gives an
        /// empty string.
        /// </summary>
        private static string LoadExtraLink(string valueName, bool isLocal)
        {
            selmcrmi.GlobalConfig config = new selmcrmi.GlobalConfig();
            string toolCfgExtraInfo = config.DataFolder + "\\toolcfg_extraInfo.xml";

            XmlDocument toolExtraInfo = new XmlDocument();
            // With no resolver, external resources that the document refers to are not fetched
            // while it loads.
            toolExtraInfo.XmlResolver = null;
            string value = "";

            try
            {
                toolExtraInfo.Load(toolCfgExtraInfo);

                XmlNode nodeConfiguration;
                nodeConfiguration = toolExtraInfo.SelectSingleNode("/ExtraInfo/" + valueName);
                if (nodeConfiguration != null)
                {
                    value = nodeConfiguration.InnerText;
                    if (isLocal)
                        value = config.DataFolder + "\\Templates\\" + value;
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogError(e.Message);
            }

            return value;
        }

        /// <summary>
        /// Shows the wait cursor while the file is read, and restores the default cursor in finally
        /// even if an exception escapes.
        /// </summary>
        private string GetExtraInfoFile(string localId)
        {
            string url = "";

            this.Cursor = Cursors.WaitCursor;

            try
            {
                url = LoadExtraLink(localId, true);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }

            return url;
        }

        /// <summary>
        /// A folder name is valid when it is not blank after trimming and no other folder (skipId
        /// excluded) already uses the trimmed name.
        /// </summary>
        private bool ValidateFolderName(string name, Guid skipId)
        {
            name = name.Trim();

            if (name.Length == 0)
            {
                return false;
            }
            return !RulesConfig.DoesFolderExist(name, skipId);
        }

        /// <summary>
        /// Rule names are checked as given, without trimming, against every rule except skipId.
        /// </summary>
        private bool ValidateRuleName(string name, Guid skipId)
        {
            return !RulesConfig.DoesRuleExists(name, skipId);
        }

        /// <summary>
        /// Tries the base name, then base(1), base(2) and so on until one is free, with no space
        /// before the bracket. If the base and base(1) are taken, it returns base(2).
        /// </summary>
        private string BuildNewFolderName()
        {
            string original = Properties.Resources.NewFolderName;
            string name = original;
            int index = 0;

            while (!ValidateFolderName(name, Guid.Empty))
            {
                index++;
                name = original + "(" + index + ")";
            }
            return name;
        }

        /// <summary>
        /// Same scheme for rules, but with a space before the number: oldName, then oldName (1),
        /// oldName (2) and so on.
        /// </summary>
        private string BuildRuleName(string oldName)
        {
            int index = 0;
            string name = oldName;

            while (!ValidateRuleName(name, Guid.Empty))
            {
                index++;
                name = oldName + " (" + index + ")";
            }
            return name;
        }

        /// <summary>
        /// Creates a subfolder of the selected folder, whose Tag is read directly, so a folder must
        /// be selected. The new folder gets a unique default name and a priority one above
        /// GetMaxPriorityForFolder for the parent. It is saved, added under the selected node,
        /// selected, and put into label editing, so the rename goes through
        /// navProfiles_AfterLabelEdit.
        /// </summary>
        private void CreateFolder()
        {
            if (CanCreateFolder())
            {
                RuleFolder newFolder = new RuleFolder();
                RuleFolder parentFolder = navRuleFolders.SelectedNode.Tag as RuleFolder;
                newFolder.ParentId = parentFolder.Id;
                newFolder.Name = BuildNewFolderName();
                newFolder.Priority = RulesConfig.GetMaxPriorityForFolder( parentFolder ) + 1;

                RulesConfig.SaveSingleFolder(newFolder);

                TreeNode newNode = AddFolderToTree(navRuleFolders.SelectedNode, newFolder);
                newNode.EnsureVisible();
                navRuleFolders.SelectedNode = newNode;
                newNode.BeginEdit();
                EventsManagerAudit.Audit.LogInfoDB(3, string.Format(Properties.Resources.AuditCreateFolder, newFolder.Name, GetTypeString()));
                AuditOperation.LogInfo("Scanning Profiles : Create folder", "Log : " + GetTypeString() + ";" + newFolder.Name);
            }
        }

        /// <summary>
        /// Deletes the selected folder after confirmation. Locked names return before the question
        /// is asked. The rights check runs only after the user answers yes. The node is removed,
        /// and if no nodes remain the right view is emptied.
        /// </summary>
        private void DeleteFolder()
        {
            if (navRuleFolders.SelectedNode != null)
            {
                if (navRuleFolders.SelectedNode.Tag is RuleFolder)
                    if (RulesConfig.LOCKED_FOLDERS.Contains(navRuleFolders.SelectedNode.Text))
                    {
                        return;
                    }

                if (navRuleFolders.SelectedNode.Tag is RuleFolder &&
                    navRuleFolders.Nodes.Count > 0 &&
                    MsgBox.Show(ScanningProfiles.Properties.Resources.DeleteFolderQuestion, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes &&
                    CanDeleteFolder())
                {

                    RuleFolder folder = navRuleFolders.SelectedNode.Tag as RuleFolder;
                    string folderName = folder.Name;
                    RulesConfig.DeleteFolder( folder );
                    navRuleFolders.SelectedNode.Remove();
                    if (navRuleFolders.Nodes.Count == 0)
                    {
                        UpdateRightView(null);
                    }
                    EventsManagerAudit.Audit.LogInfoDB(4, string.Format(Properties.Resources.AuditDeleteFolder, folderName, GetTypeString()));
                    AuditOperation.LogInfo("Scanning Profiles : Delete folder", GetTypeString() + ";" + folderName);

                }
            }
        }


        #region -= DIALOG METHODS =-

        /// <summary>
        /// Creates the folder dialog on first use and hooks SaveData once, so the handler is
        /// attached only once however often the dialog is shown.
        /// </summary>
        private DProfileProperties DlgFolderProperties
        {
            get
            {
                if (dlgFolderProperties == null)
                {
                    dlgFolderProperties = new DProfileProperties();
                    dlgFolderProperties.SaveData += new PropertyPageBase.SaveDataDelegate(dlgFolderProperties_SaveData);
                }
                return dlgFolderProperties;
            }
        }

        /// <summary>
        /// Unlike the folder dialog, a new rule dialog is built on every call. Its SaveData is
        /// hooked, and its mandatory format is taken from the selected folder's default folder, or
        /// reset when there is none.
        /// </summary>
        private DRuleProperties CreateRuleProperties()
        {
            DRuleProperties dlg = new DRuleProperties();
            dlg.SaveData += new PropertyPageBase.SaveDataDelegate(dlgWindowsRuleProperties_SaveData);
            string mandatoryFormat = GetMandatoryFormat();
            if (string.IsNullOrEmpty(mandatoryFormat))
            {
                dlg.ResetMandatoryFormat();
            }
            else
            {
                dlg.SetMandatoryFormat(mandatoryFormat);
            }
            return dlg;
        }


        /// <summary>
        /// Opens the reused folder dialog, read-only when the user lacks creation rights; IsDirty
        /// is cleared before each showing.
        /// </summary>
        private void EditRuleFolder(RuleFolder folder)
        {
            DlgFolderProperties.Initialize(false, !CanCreateFolder(), folder);
            DlgFolderProperties.IsDirty = false;
            DlgFolderProperties.ShowDialog();
        }
        #endregion

        #endregion

        #region -= RULES METHODS =-

        /// <summary>
        /// Runs the new-rule wizard for parentFolder, with the same mandatory-format handling as
        /// the rule dialog. When the wizard has added a custom log and is writable, the page with
        /// id idWinBrowser is asked to refresh its custom logs.
        /// </summary>
        private void CreateRule(RuleFolder parentFolder)
        {
            NewRuleWizard newWizard = new NewRuleWizard();
            newWizard.IsReadOnly = !CanCreateRule();
            newWizard.Rule.FolderId = parentFolder.Id;
            newWizard.Framework = Framework;
            string mandatoryFormat = GetMandatoryFormat();
            if (!string.IsNullOrEmpty(mandatoryFormat))
            {
                newWizard.SetMandatoryFormat(mandatoryFormat);
            }
            else
            {
                newWizard.ResetMandatoryFormat();
            }

            if (newWizard.ShowDialog() == DialogResult.OK)
            {
                if (!newWizard.IsReadOnly)
                {
                    // On OK, and only when writable, the rule's priority is set after the wizard
                    // closes, one above the folder's current highest.
                    newWizard.Rule.Priority = RulesConfig.GetMaxRulePriorityForFolder(parentFolder.Id) + 1;
                    RulesConfig.SaveSingleRule(newWizard.Rule);

                    LoadRulesList(parentFolder.Id);
                    EventsManagerAudit.Audit.LogInfoDB(3, string.Format(Properties.Resources.AuditCreateRule, newWizard.Rule.Name, GetTypeString()));
                    AuditOperation.LogInfo("Scanning Profiles : Create Rule", GetTypeString() + ";" + newWizard.Rule.Name);
                }
            }

            if (newWizard.CustomLogAdded && !newWizard.IsReadOnly)
                Framework.SendRequest(ID, "idWinBrowser", "refreshCustomLogs", false, null);
        }

        /// <summary>
        /// Edits the selected rule.
        /// </summary>
        private void EditRule()
        {
            // Selected row indices map straight into rulesList.
            if (lvRules.SelectedIndices.Count > 0)
            {
                List<Rule> rules = new List<Rule>();
                for (int i = 0; i < lvRules.SelectedIndices.Count; i++)
                {
                    rules.Add(rulesList[lvRules.SelectedIndices[i]]);
                }
                EditRules(rules);
            }
        }

        /// <summary>
        /// Opens a properties dialog with the first of the specified rules to edit it.
        /// </summary>
        /// <param name="rules"></param>
        private void EditRules(List<Rule> rules)
        {
            // Saving is done by the SaveData handler hooked in CreateRuleProperties; this method
            // does not reload the list afterwards.
            DRuleProperties dlg = CreateRuleProperties();
            dlg.Initialize(false, !CanCreateRule(), rules[0]);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Deletes all selected rules after a confirmation and a rights check. It then reloads the
        /// folder, which renumbers the remaining priorities without gaps.
        /// </summary>
        private void DeleteRules()
        {
            if (lvRules.Visible && lvRules.SelectedIndices.Count > 0 && 
                MsgBox.Show(ScanningProfiles.Properties.Resources.DeleteRuleQuestion, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes &&
                 CanDeleteRule() )
            {
                // Names are gathered as ", A, B". The database entry trims the leading comma to
                // "A, B", and the operation log replaces the commas to get "; A; B".
                string delText = "";
                foreach (int i in lvRules.SelectedIndices)
                {
                    RulesConfig.DeleteRule(rulesList[i]);
                    delText = delText + ", " + rulesList[i].Name;
                }
                LoadRulesList((navRuleFolders.SelectedNode.Tag as RuleFolder).Id);
                UpdateStatusBar();
                UpdateActions();

                lvRules.ContextMenuStrip = lvRules.SelectedIndices.Count > 0 ? contextMenuRule : contextMenuRuleEmpty;

                EventsManagerAudit.Audit.LogInfoDB(4, string.Format(Properties.Resources.AuditDeleteRule, delText.Trim(",".ToCharArray()).Trim(), GetTypeString()));
                AuditOperation.LogInfo("Scanning profiles : Delete Rule", GetTypeString() + ":" + delText.Replace(",", ";"));
            }
        }

        /// <summary>
        /// Sets every selected rule to enable and saves each one. The wait cursor is cleared in
        /// finally even if a save throws. The audit line lists the names as DeleteRules does and
        /// adds the enabled or disabled text.
        /// </summary>
        private void EnableRule(bool enable)
        {
            if (CanCreateRule(true))
            {
                UseWaitCursor = true;
                try
                {
                    string enabledText = "";
                    foreach (int i in lvRules.SelectedIndices)
                    {
                        rulesList[i].Enabled = enable;
                        RulesConfig.SaveSingleRule(rulesList[i]);
                        enabledText = enabledText + ", " + rulesList[i].Name;
                    }
                    lvRules.Refresh();

                    EventsManagerAudit.Audit.LogInfoDB(5, string.Format(Properties.Resources.AuditStateChangedRule, enabledText.Trim(",".ToCharArray()).Trim(), enable ? Properties.Resources.Enabled : Properties.Resources.Disabled, GetTypeString()));
                }
                finally
                {
                    UseWaitCursor = false;
                }
            }
        }

        #endregion

        #region =- FIND =-

        /// <summary>
        /// Runs one find step with the trimmed text: first from the current position onward, then,
        /// if nothing is found, again from the start of the chosen scope. A blank text only focuses
        /// the box. The text goes into the history whether or not a match was found.
        /// </summary>
        private void SearchRule()
        {
            if (tcbLook.Text.Trim().Length == 0)
            {
                tcbLook.Focus();
                return;
            }

            string textToSearch = tcbLook.Text.Trim();

            bool found = SearchNextRule(textToSearch);

            AuditOperation.LogInfo("Scanning Profiles : Search Rule ", textToSearch);

            if (!found)
            {
                found = SearchFirstRule(textToSearch);
                if (!found)
                {
                    MsgBox.Show(Properties.Resources.RuleNotFound, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }

            UpdateFindToolbarHistory(textToSearch);
        }

        /// <summary>
        /// Dispatches on the scope box: index 0 searches the folders from the selected one on,
        /// index 1 only the current folder after the selected row, and any other index finds
        /// nothing.
        /// </summary>
        private bool SearchNextRule(string textToSearch)
        {
            bool found = false;

            switch (tcbSource.SelectedIndex)
            {
                case 0:
                    found = SearchRuleInAllFolders(textToSearch);
                    break;
                case 1:
                    found = SearchRuleInSelectedFolder(textToSearch);
                    break;
                default:
                    break;
            }

            return found;
        }

        /// <summary>
        /// Restarts the search at the beginning. For all folders it selects the first root node,
        /// which reloads its rules; for the current folder it clears the row selection so the scan
        /// starts at row 0.
        /// </summary>
        private bool SearchFirstRule(string textToSearch)
        {
            bool found = false;
            switch (tcbSource.SelectedIndex)
            {
                case 0:
                    navRuleFolders.SelectedNode = navRuleFolders.Nodes[0];
                    found = SearchRuleInAllFolders(textToSearch);
                    break;
                case 1:
                    lvRules.SelectedIndices.Clear();
                    found = SearchRuleInSelectedFolder(textToSearch);
                    break;
                default:
                    break;
            }

            return found;
        }


        private bool SearchRuleInAllFolders(string textToSearch)
        {
            return RecursiveSearchRule( textToSearch, 0 );
        }

        /// <summary>
        /// Walks folders in tree order from the selected node, selecting each one it visits, which
        /// reloads the list through AfterSelect. It searches the selected folder, then each child
        /// subtree depth first. Only a call at depth 0 goes on to later siblings and then climbs to
        /// each ancestor's next sibling, searching there again at depth 0. After a match, the
        /// matching folder stays selected; otherwise the last folder visited stays selected.
        /// </summary>
        private bool RecursiveSearchRule(string textToSearch, int depth)
        {
            TreeNode lastNode = navRuleFolders.SelectedNode;

            if (SearchRuleInSelectedFolder(textToSearch))
                return true;

            // if current folder has any children search them first
            foreach ( TreeNode node in lastNode.Nodes)
            {
                navRuleFolders.SelectedNode = node;
                if( RecursiveSearchRule( textToSearch, depth + 1 ) )
                    return true;
            }

            // go to the first level node
            if ( depth == 0 )
            {
                // try find the rule in the following folders
                while (lastNode.NextNode != null)
                {
                    navRuleFolders.SelectedNode = lastNode.NextNode;
                    lastNode = lastNode.NextNode;
                    if ( RecursiveSearchRule( textToSearch, depth + 1 ) )
                        return true;
                }
            }

            // if this is the first level node, try find the parent's next sibling folder
            if (depth == 0)
            {
                while (lastNode.Parent != null)
                {
                    lastNode = lastNode.Parent;
                    if (lastNode.NextNode != null)
                    {
                        lastNode = lastNode.NextNode;
                        navRuleFolders.SelectedNode = lastNode;
                        if( RecursiveSearchRule( textToSearch, 0 ) )
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Scans the selected folder's rules, read fresh and sorted with ruleSorter so indices
        /// match the rows shown. It starts one past the first selected row, or at row 0 with no
        /// selection, and selects the first rule whose name matches through SelectRule.
        /// </summary>
        private bool SearchRuleInSelectedFolder(string textToSearch)
        {
            Guid folderId = (navRuleFolders.SelectedNode.Tag as RuleFolder).Id;
            List<Rule> ruleList = RulesConfig.GetRulesForFolder(folderId);
            ruleList.Sort(ruleSorter);
            int start = lvRules.SelectedIndices.Count > 0 ? lvRules.SelectedIndices[0] + 1 : 0;
            for (int i = start; i < ruleList.Count; i++)
            {
                if (RuleMatch(textToSearch, ruleList[i].Name))
                {
                    SelectRule(ruleList[i].Id);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whole word means the whole rule name must equal the text, not a word within it;
        /// otherwise the text may appear anywhere in the name. For example, text Logon matches the
        /// name Logon Failures only when Whole word is off. Match case switches both tests between
        /// case-sensitive and case-insensitive.
        /// </summary>
        private bool RuleMatch(string textToSearch, string ruleName)
        {
            bool wholeWord = tckWholeWord.Checked;
            bool matchCase = tckMatchcase.Checked;
            if (wholeWord)
            {
                if (matchCase)
                {
                    return string.Compare(ruleName, textToSearch, false) == 0;
                }
                else
                {
                    return string.Compare(ruleName, textToSearch, true) == 0;
                }
            }
            else
            {
                if (matchCase)
                {
                    return ruleName.Contains(textToSearch);
                }
                else
                {
                    return ruleName.ToLowerInvariant().Contains(textToSearch.ToLowerInvariant());
                }
            }
        }
        #endregion

        #endregion

        #region -= CONTROLS EVENTS =-

        #region -= NAVPROFILES CONTROL =-
        /// <summary>
        /// Recomputes the folder tree's height whenever the page is resized.
        /// </summary>
        private void ScanningProfilesPage_Resize(object sender, EventArgs e)
        {
            ResizeProfilesTree();
        }

        /// <summary>
        /// Loads the folder's rules and header, then updates the folder menu for the new node.
        /// </summary>
        private void navProfiles_AfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateRightView(e.Node);
            UpdateCM();
        }

        /// <summary>
        /// Sets up the folder context menu for the selected node, which must not be null. Locked
        /// names disable properties, delete and rename, and FOLDER_ALL disables rule creation. The
        /// priority items follow the node's position among its siblings, not its priority value:
        /// the first node cannot move up and the last cannot move down.
        /// </summary>
        private void UpdateCM()
        {
            menuCreateRule.Visible = true;
            menuProfileSep.Visible = true;
            menuRenameProfile.Visible = true;
            menuCollapseAll.Visible = true;
            menuExpandAll.Visible = true;
            menuSortByName.Visible = true;
            menuSepCollapse.Visible = true;
            menuSortByName.Checked = sortFolderTree;
            menuSortByPriority.Checked = !sortFolderTree;

            string name = navRuleFolders.SelectedNode.Text;
            menuProperties.Enabled = !IsLocked(name);
            menuDeleteProfile.Enabled = !IsLocked(name);
            menuRenameProfile.Enabled = !IsLocked(name);
            menuCreateRule.Enabled = (name != RulesConfig.FOLDER_ALL);

            menuIncreasePriority.Enabled = navRuleFolders.SelectedNode.Index > 0;

            if (navRuleFolders.SelectedNode.Parent != null)
            {
                menuDecreasePriority.Enabled = navRuleFolders.SelectedNode.Index < navRuleFolders.SelectedNode.Parent.Nodes.Count - 1;
            }
            else
            {
                menuDecreasePriority.Enabled = navRuleFolders.SelectedNode.Index < navRuleFolders.Nodes.Count - 1;
            }
        }
        #endregion

        #region -= LVRULES CONTROL =-


        /// <summary>
        /// Builds a row on demand from rulesList[e.ItemIndex], with columns in RuleSorter's index
        /// order: name, priority, classification, actions, description, last modified. Descriptions
        /// over 250 characters are cut to 250 plus an ellipsis. If building a cell throws, a
        /// warning is logged and the row keeps the cells added so far.
        /// </summary>
        private void lvRules_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            e.Item = new ListViewItem( rulesList[e.ItemIndex].Name );
            try
            {
                e.Item.SubItems.Add( rulesList[e.ItemIndex].Priority.ToString() );
                e.Item.SubItems.Add( GetClassificationString( rulesList [ e.ItemIndex ] ) );
                e.Item.SubItems.Add( GetActionsString( rulesList [ e.ItemIndex ] ) );
                e.Item.SubItems.Add( rulesList [ e.ItemIndex ].Description.Length > 250 ? rulesList [ e.ItemIndex ].Description.Substring( 0, 250 ) + "..." : rulesList [ e.ItemIndex ].Description );
                e.Item.ImageIndex = GetRuleImageIndex( rulesList [ e.ItemIndex ] );
                e.Item.SubItems.Add( GetLastChangedDateRule( rulesList[ e.ItemIndex ].Id) );
            }
            catch (Exception ex)
            {
                LANDETROLog.LogWarning("Failed to retrive item {0} in the profiles list, exception: {1}", e.ItemIndex, ex.Message);
            }
        }

        /// <summary>
        /// Last modified time of the stored rule object, converted to local time and formatted;
        /// empty when the rule has no stored object.
        /// </summary>
        private string GetLastChangedDateRule(Guid idRule)
        {
            string dateString = "";
            selmcrmi.ESMSettings.Data.DObj obj = RulesConfig.GetObjForRule(idRule);
            if (obj != null)
            {
                DateTime modTime = obj.LastModTime;
                dateString = modTime.ToLocalTime().ToString(selmcrmi.FormatUtils.FormatDateTime);
            }
            return dateString;
        }
        #endregion

        #region -= ACTION CONTROLS =-

        private void actionCreateProfileModule_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CreateFolder();
        }

        /// <summary>
        /// Validates a tree rename. A null label means the edit ended without new text, and it is
        /// cancelled. A blank label is refused with a message, and a name that another folder uses
        /// is refused as existing. An acceptable name is saved trimmed only when the user has
        /// creation rights; otherwise the edit is cancelled. In every case the right view is
        /// redrawn, so the header follows the result.
        /// </summary>
        private void navProfiles_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            RuleFolder folder = (e.Node.Tag as RuleFolder);
            if (e.Label == null)
            {
                e.CancelEdit = true;
            }
            else if (e.Label.Trim().Length == 0)
            {
                MsgBox.Show(ScanningProfiles.Properties.Resources.InvalidFolderName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                e.CancelEdit = true;
            }
            else if (ValidateFolderName(e.Label, folder.Id ))
            {
                if (CanCreateFolder())
                {
                    string oldName = folder.Name;
                    folder.Name = e.Label.Trim();
                    RulesConfig.SaveSingleFolder(folder);
                    EventsManagerAudit.Audit.LogInfoDB(5, string.Format(Properties.Resources.AuditRenameRuleSet, oldName, folder.Name, GetTypeString()));
                }
                else
                {
                    e.CancelEdit = true;
                }
            }
            else
            {
                MsgBox.Show(ScanningProfiles.Properties.Resources.ProfileExists, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                e.CancelEdit = true;
            }
            UpdateRightView(e.Node);
        }

        private void actionCreateProfile_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CreateFolder();
        }

        private void actionEditFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (navRuleFolders.SelectedNode != null && navRuleFolders.SelectedNode.Tag is RuleFolder)
            {
                EditRuleFolder(navRuleFolders.SelectedNode.Tag as RuleFolder);
            }
        }

        private void actionDeleteGroup_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DeleteFolder();
        }

        /// <summary>
        /// Save handler of the reused folder dialog. For a new folder, the parent is the selected
        /// node's parent, or the selected node itself when it is a root; the folder is added to
        /// that parent's SubFolders, saved, added to the tree and selected. For an edit, it saves
        /// the folder and copies the name, description, full title and Tag onto the selected node.
        /// </summary>
        private void dlgFolderProperties_SaveData(bool isNew, PropertyPageBase sender)
        {
            RuleFolder folder = sender.DataObject as RuleFolder;
            if (isNew)
            {
                TreeNode node = navRuleFolders.SelectedNode;
                if (node.Parent != null)
                {
                    node = node.Parent;
                }

                RuleFolder parentFolder = node.Tag as RuleFolder;

                DlgFolderProperties.Folder.ParentId = parentFolder.Id;

                parentFolder.SubFolders.Add( folder );
                RulesConfig.SaveSingleFolder(DlgFolderProperties.Folder);

                navRuleFolders.SelectedNode = AddFolderToTree(node, folder);

                EventsManagerAudit.Audit.LogInfoDB(3, string.Format(Properties.Resources.AuditCreateRuleSet, folder.Name, GetTypeString()));
                AuditOperation.LogInfo("Scanning Profiles : Create Rule Folder", GetTypeString() + ";" + folder.Name);
            }
            else
            {
                RulesConfig.SaveSingleFolder( folder );
                
                TreeNode selectedNode = null;
                selectedNode = navRuleFolders.SelectedNode;
                if (selectedNode != null)
                {
                    pageHeader.Title = RulesConfig.GetFullFolderName( folder.Id);
                    UpdateDescription(folder.Description);
                    selectedNode.Text = folder.Name;
                    selectedNode.ImageIndex = 0;
                    selectedNode.SelectedImageIndex = selectedNode.ImageIndex;
                    selectedNode.Tag = folder;
                }
            
                EventsManagerAudit.Audit.LogInfoDB(5, string.Format (Properties.Resources.AuditUpdateRuleSet, folder.Name, GetTypeString ()));
                AuditOperation.LogInfo("Scanning Profiles : Edit Rule Folder", GetTypeString () + ";" + folder.Name);
            }
        }

        /// <summary>
        /// Save handler of every rule dialog. Both the edit and the create branch save the dialog's
        /// rule only when the silent rights check passes; they differ in the audit entries they
        /// write.
        /// </summary>
        private void dlgWindowsRuleProperties_SaveData(bool isNew, PropertyPageBase sender)
        {
            if (!isNew)
            {
                if (CanCreateRule())
                {
                    DRuleProperties rulePropertiesPage = sender as DRuleProperties;
                    RulesConfig.SaveSingleRule( rulePropertiesPage.Rule );

                    EventsManagerAudit.Audit.LogInfoDB(5, string.Format(Properties.Resources.AuditUpdateRule, rulePropertiesPage.Rule, GetTypeString()));
                    AuditOperation.LogInfo("Scanning Profiles:Edit rule", GetTypeString() + ":" + rulePropertiesPage.Rule);
                }
            }
            else
            {
                if (CanCreateRule())
                {
                    DRuleProperties rulePropertiesPage = sender as DRuleProperties;
                    RulesConfig.SaveSingleRule( rulePropertiesPage.Rule );

                    EventsManagerAudit.Audit.LogInfo(Properties.Resources.AuditCreateRule, rulePropertiesPage.Rule.Name, GetTypeString());
                    EventsManagerAudit.Audit.LogInfoDB(3, string.Format(Properties.Resources.AuditCreateRule, rulePropertiesPage.Rule.Name, GetTypeString()));
                }
            }
        }

        /// <summary>
        /// Opens the new-rule wizard for the selected folder; nothing happens when no folder is
        /// selected.
        /// </summary>
        private void actionCreateRule_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if( navRuleFolders.SelectedNode != null && navRuleFolders.SelectedNode.Tag is RuleFolder )
            {
                RuleFolder folder = navRuleFolders.SelectedNode.Tag as RuleFolder;
                CreateRule(folder);
            }
        }

        private void lvRules_DoubleClick(object sender, EventArgs e)
        {
            EditRule();
        }

        /// <summary>
        /// Starts the 10 ms action timer instead of calling UpdateActions directly, so a burst of
        /// selection changes leads to one update when the timer ticks. The context menu follows
        /// whether rows are selected. Moving up is disabled when the first selected row is row 0,
        /// and moving down when the last selected row is the last row.
        /// </summary>
        private void lvRules_SelectedIndexChanged(object sender, EventArgs e)
        {
            timerUpdateActions.Start();
            lvRules.ContextMenuStrip = lvRules.SelectedIndices.Count > 0 ? contextMenuRule : contextMenuRuleEmpty;
            if (lvRules.SelectedIndices.Count > 0)
            {
                increasePriorityToolStripMenuItem.Enabled = lvRules.SelectedIndices[0] > 0;
                decreasePriorityToolStripMenuItem.Enabled = lvRules.SelectedIndices[lvRules.SelectedIndices.Count - 1] < lvRules.Items.Count - 1;
            }
        }

        /// <summary>
        /// Stops itself before updating, so each start gives one tick.
        /// </summary>
        private void timerUpdateActions_Tick(object sender, EventArgs e)
        {
            timerUpdateActions.Stop();
            UpdateActions();
        }

        private void actionDeleteProfile_LinkClick(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DeleteFolder();
        }

        private void actionEditRule_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            EditRule();
        }

        private void actionDeleteRules_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DeleteRules();
        }

        /// <summary>
        /// Enter edits the selected rules, and Ctrl+F toggles the find bar.
        /// </summary>
        private void lvRules_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                actionEditRule_LinkClicked(sender, null);
            }
            else if (e.KeyCode == Keys.F && e.Control)
            {
                actionFindRule_LinkClicked(sender, null);
            }
        }

        #endregion

        #region -= MENUS =-

        /// <summary>
        /// Starts an in-place rename unless the folder name is locked; navProfiles_AfterLabelEdit
        /// handles the result.
        /// </summary>
        private void menuRenameFolder_Click(object sender, EventArgs e)
        {
            if (navRuleFolders.SelectedNode != null)
                if (!RulesConfig.LOCKED_FOLDERS.Contains(navRuleFolders.SelectedNode.Text))
                {
                    navRuleFolders.SelectedNode.BeginEdit();
                }
        }

        private void menuDeleteFolder_Click(object sender, EventArgs e)
        {
            DeleteFolder();
        }


        /// <summary>
        /// Menu items reuse the link handlers, passing null link arguments that those handlers do
        /// not read.
        /// </summary>
        private void menuCreateRule_Click(object sender, EventArgs e)
        {
            actionCreateRule_LinkClicked(sender, null);
        }

        private void menuDeleteProfile_Click(object sender, EventArgs e)
        {
            actionDeleteProfile_LinkClick(sender, null);
        }

        private void menuProperties_Click(object sender, EventArgs e)
        {
            actionEditFolder_LinkClicked(sender, null);
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actionDeleteRules_LinkClicked(sender, null);
        }

        /// <summary>
        /// Returns without action while the item is disabled; contextMenuRule_Opening enables it
        /// only when exactly one row is selected.
        /// </summary>
        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!propertiesToolStripMenuItem.Enabled)
            {
                return;
            }
            actionEditRule_LinkClicked(sender, null);
        }

        #endregion

        #region -= TREE MANAGEMENT MENUS =-
        /// <summary>
        /// Recomputes the tree panel's size after each expand and after each collapse.
        /// </summary>
        private void navProfiles_AfterExpand(object sender, TreeViewEventArgs e)
        {
            ResizeProfilesTree();
        }

        private void navProfiles_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            ResizeProfilesTree();
        }

        /// <summary>
        /// Expands every root node and all nodes beneath it.
        /// </summary>
        private void menuExpandAll_Click(object sender, EventArgs e)
        {
            foreach (TreeNode node in navRuleFolders.Nodes)
            {
                node.ExpandAll();
            }
        }

        /// <summary>
        /// Moves the selection to the selected node's parent, if there is one, before collapsing
        /// every root node.
        /// </summary>
        private void menuCollapseAll_Click(object sender, EventArgs e)
        {
            if (navRuleFolders.SelectedNode != null && navRuleFolders.SelectedNode.Parent != null)
            {
                navRuleFolders.SelectedNode = navRuleFolders.SelectedNode.Parent;
            }
            foreach (TreeNode node in navRuleFolders.Nodes)
            {
                node.Collapse();
            }
        }

        /// <summary>
        /// Switches the shared tree sorter to name order and resorts, keeping the selection;
        /// UpdateCM reads sortFolderTree for the check marks.
        /// </summary>
        private void menuSortByName_Click(object sender, EventArgs e)
        {
            sortFolderTree = true;
            (navRuleFolders.NodeSorter as NodeSorter).SortByName = sortFolderTree;
            SortNavProfiles(navRuleFolders.SelectedNode);
            ResizeProfilesTree();
        }

        /// <summary>
        /// Back to priority order, which is the order the page starts with.
        /// </summary>
        private void menuFolderSortByPriority_Click(object sender, EventArgs e)
        {
            sortFolderTree = false;
            (navRuleFolders.NodeSorter as NodeSorter).SortByName = sortFolderTree;
            SortNavProfiles(navRuleFolders.SelectedNode);
            ResizeProfilesTree();
        }

        /// <summary>
        /// One-shot resort: the timer turns itself off before sorting, so each enable gives a
        /// single sort after its 1 ms interval.
        /// </summary>
        private void timerSortTree_Tick(object sender, EventArgs e)
        {
            timerSortTree.Enabled = false;
            SortNavProfiles(navRuleFolders.SelectedNode);
            ResizeProfilesTree();
        }

        private void menuIncreasePriority_Click(object sender, EventArgs e)
        {
            ChangeFolderPriority(true);
        }

        private void menuDecreasePriority_Click(object sender, EventArgs e)
        {
            ChangeFolderPriority(false);
        }

        #endregion

        #region -= LVRULES MENUS =-

        /// <summary>
        /// Exceptions from reordering are logged instead of escaping from the menu click.
        /// </summary>
        private void increasePriorityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (!increasePriorityToolStripMenuItem.Enabled)
                {
                    return;
                }
                ChangeRulePriority(true);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
        }

        private void decreasePriorityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (!decreasePriorityToolStripMenuItem.Enabled)
                {
                    return;
                }
                ChangeRulePriority(false);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
        }

        /// <summary>
        /// Clicking the current sort column flips its direction; any other column becomes the sort
        /// column in ascending order. For example, clicking Priority while sorted by Priority
        /// ascending sorts it descending, and then clicking Name sorts names ascending.
        /// </summary>
        private void lvRules_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (ruleSorter.SortColumn == e.Column)
            {
                ruleSorter.SortAscending = !ruleSorter.SortAscending;
            }
            else
            {
                ruleSorter.SortColumn = e.Column;
                ruleSorter.SortAscending = true;
            }
            rulesList.Sort(ruleSorter);
            SetRulesSortColumn();
        }

        /// <summary>
        /// Cancels the rule menu when no row is selected. isEnabled ends true only when every
        /// selected rule is enabled, and isDisabled only when every one is disabled. A single
        /// selection shows only Enable or Disable, whichever would change its state. Several
        /// selections show the All items, each enabled only if some rule would change; e.g. three
        /// rules with one disabled enable both.
        /// </summary>
        private void contextMenuRule_Opening(object sender, CancelEventArgs e)
        {
            if (lvRules.SelectedIndices.Count == 0)
            {
                e.Cancel = true;
                return;
            }
            bool isEnabled = true, isDisabled = true;
            foreach (int i in lvRules.SelectedIndices)
            {
                if (rulesList[i].Enabled)
                {
                    isDisabled = false;
                }
                else
                {
                    isEnabled = false;
                }
            }
            enableToolStripMenuItem.Visible = lvRules.SelectedIndices.Count == 1 && !isEnabled;
            disableToolStripMenuItem.Visible = lvRules.SelectedIndices.Count == 1 && !isDisabled;
            enableAllToolStripMenuItem.Enabled = !isEnabled;
            disableAllToolStripMenuItem.Enabled = !isDisabled;
            enableAllToolStripMenuItem.Visible = lvRules.SelectedIndices.Count > 1;
            disableAllToolStripMenuItem.Visible = lvRules.SelectedIndices.Count > 1;

            increasePriorityToolStripMenuItem.Visible = lvRules.SelectedIndices.Count == 1;
            decreasePriorityToolStripMenuItem.Visible = lvRules.SelectedIndices.Count == 1;
            toolStripMenuItemSepPriority.Visible = lvRules.SelectedIndices.Count == 1;
            propertiesToolStripMenuItem.Enabled = lvRules.SelectedIndices.Count == 1;
        }

        /// <summary>
        /// Enable and Enable All are both wired to this handler, so for either item the guard reads
        /// the Enabled flag of the Enable item.
        /// </summary>
        private void enableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (!enableToolStripMenuItem.Enabled)
                {
                    return;
                }
                EnableRule(true);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
        }

        /// <summary>
        /// Disable and Disable All share this handler, with the same guard on the Disable item's
        /// flag.
        /// </summary>
        private void disableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (!disableToolStripMenuItem.Enabled)
                {
                    return;
                }
                EnableRule(false);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
        }

        #endregion

        #region -= LVRULES EVENTS =-

        /// <summary>
        /// Type-ahead in the virtual list: finds the first rule, from StartIndex on, whose name
        /// starts with the typed text. When none is found there, it searches again from row 0. A
        /// result of -1 means no match.
        /// </summary>
        private void lvRules_SearchForVirtualItem(object sender, SearchForVirtualItemEventArgs e)
        {
            if (e.IsTextSearch)
            {
                ruleToFind = e.Text;
                e.Index = rulesList.FindIndex(e.StartIndex, FindRule);
                if (e.Index == -1)
                {
                    e.Index = rulesList.FindIndex(FindRule);
                }
            }
        }

        #endregion

        /// <summary>
        /// Opens the help topic looked up under RulesTopicId; any failure is only logged.
        /// </summary>
        private void actionHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Common.UserManual.LaunchHelp( Common.UserManual.LoadHelpTopics( "RulesTopicId", false ) );
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
        }

        private void autoLabel_Resize(object sender, EventArgs e)
        {
            UpdateDescription(pageHeader.Description);
        }

        /// <summary>
        /// Toggles the find bar, and puts the cursor in the search box when the bar opens.
        /// </summary>
        private void actionFindRule_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            toolStripFind.Visible = !toolStripFind.Visible;

            if (toolStripFind.Visible)
                tcbLook.Focus();

            UpdateDescription(pageHeader.Description);
        }

        private void cbLogType_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F && e.Control)
            {
                actionFindRule_LinkClicked(sender, null);
            }
        }

        /// <summary>
        /// In the search box, Ctrl+F and Escape close the bar and Enter runs a search;
        /// SuppressKeyPress stops the box from handling these keys further.
        /// </summary>
        private void tcbLook_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F && e.Control)
            {
                toolStripFind.Visible = false;
                e.SuppressKeyPress = true;
                UpdateDescription(pageHeader.Description);
            }
            else if (e.KeyCode == Keys.Return)
            {
                SearchRule();
                e.SuppressKeyPress = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                toolStripFind.Visible = false;
                e.SuppressKeyPress = true;
                UpdateDescription(pageHeader.Description);
            }
        }

        /// <summary>
        /// The scope box reacts to the same keys, except Escape.
        /// </summary>
        private void tcbSource_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F && e.Control)
            {
                toolStripFind.Visible = false;
                e.SuppressKeyPress = true;
                UpdateDescription(pageHeader.Description);
            }
            else if (e.KeyCode == Keys.Return)
            {
                SearchRule();
                e.SuppressKeyPress = true;
            }
        }

        private void tbtnClose_Click(object sender, EventArgs e)
        {
            toolStripFind.Visible = false;
            UpdateDescription(pageHeader.Description);
        }

        private void tbtnFindNext_Click(object sender, EventArgs e)
        {
            SearchRule();
        }

        private void panelRight_Resize(object sender, EventArgs e)
        {
            UpdateDescription(pageHeader.Description);
        }
        #endregion

        private void addFolder_Click(object sender, EventArgs e)
        {
            CreateFolder();
        }
        #region -= DRAG AND DROP SUPPORT =-
        /// <summary>
        /// Returns the RuleFolder of the root above the selected node, or of the selected node
        /// itself when it is a root.
        /// </summary>
        private RuleFolder GetSelectedRootFolder()
        {
            TreeNode currentFolder = navRuleFolders.SelectedNode;
            while (currentFolder.Parent != null)
            {
                currentFolder = currentFolder.Parent;
            }
            return currentFolder.Tag as RuleFolder;
        }

        /// <summary>
        /// Applies a rule drop onto treeNode: rules are moved only for a Move effect and only onto
        /// a folder that is not a root. The drop target is then selected, which reloads the list,
        /// and the row selection is cleared.
        /// </summary>
        private void DragDropRules(List<Rule> list, TreeNode treeNode, DragDropEffects effect)
        {
            if (list != null && treeNode.Parent != null)
            {
                RuleFolder destinationFolder = treeNode.Tag as RuleFolder;
          
                
                if (effect == DragDropEffects.Move)
                {
                    MoveRulesToFolder( list, destinationFolder );
                }
            }
            navRuleFolders.SelectedNode = treeNode;
            lvRules.SelectedIndices.Clear();
        }

        private void CopyRulesToFolder(List<int> list, RuleFolder folder)
        {
        }

        /// <summary>
        /// Moves each rule by deleting it and saving it again under the new folder id, then shows
        /// the destination list. rules[0] is read, so at least one rule is required, and the audit
        /// names only the first rule's folder as the origin.
        /// </summary>
        private void MoveRulesToFolder( List<Rule> rules, RuleFolder folder)
        {
            string rulesMoved = "";

            string originFolder = RulesConfig.GetFullFolderName( rules [ 0 ].FolderId );

            foreach ( Rule rule in rules )
            {
                RulesConfig.DeleteRule( rule );
                    rule.FolderId = folder.Id;
                    RulesConfig.SaveSingleRule( rule );

                    rulesMoved = rulesMoved + ", " + rule.Name;
            }

            LoadRulesList( folder.Id );

            EventsManagerAudit.Audit.LogInfo(Properties.Resources.AuditMoveRule, rulesMoved.Trim(",".ToCharArray()).Trim(), originFolder, folder.Name , GetTypeString() );
            EventsManagerAudit.Audit.LogInfoDB(5, string.Format(Properties.Resources.AuditMoveRule, rulesMoved.Trim(",".ToCharArray()).Trim(), originFolder, folder.Name, GetTypeString()));
        }

        private void DragDropFolders(List<RuleFolder> list, TreeNode treeNode, DragDropEffects effect)
        {

        }

        private void CopyFoldersToFolder(List<RuleFolder> list, RuleFolder destinationFolder, TreeNode treeNode)
        {
        }
        private void MoveFoldersToFolder(List<RuleFolder> list, RuleFolder destinationFolder, TreeNode treeNode)
        {
        }

        /// <summary>
        /// Finds folder's node with GetFolderTreeNode and removes it when one is found.
        /// </summary>
        private void RemoveFolderFromTree(TreeNode treeNode, RuleFolder folder)
        {
            TreeNode itemNode = GetFolderTreeNode(treeNode, folder);
            if (itemNode != null)
            {
                treeNode.Nodes.Remove(itemNode);
            }
        }


        /// <summary>
        /// Stops any pending auto-expand and restores normal colors on the highlighted drop target.
        /// </summary>
        private void ClearDragSelection()
        {
            timerExpandNode.Enabled = false;
            if (dragOverNode != null)
            {
                dragOverNode.BackColor = SystemColors.Window;
                dragOverNode.ForeColor = SystemColors.WindowText;
                dragOverNode = null;
            }
        }

        /// <summary>
        /// Scrolls the node into view with one neighbor above it (previous sibling, or else the
        /// parent) and one below it (next sibling, or else the parent's next sibling), so some
        /// nodes around the drop target stay visible.
        /// </summary>
        private void EnsureVisible(TreeNode node)
        {
            node.EnsureVisible();
            if (node.PrevNode != null)
            {
                node.PrevNode.EnsureVisible();
            }
            else if (node.Parent != null)
            {
                node.Parent.EnsureVisible();
            }
            if (node.NextNode != null)
            {
                node.NextNode.EnsureVisible();
            }
            else if (node.Parent != null && node.Parent.NextNode != null)
            {
                node.Parent.NextNode.EnsureVisible();
            }
        }
        #endregion

        #region -= DRAG AND DROP =-

        /// <summary>
        /// Expands the hovered node. The 1000 ms timer is enabled only while rules hover over a
        /// root folder, so holding them there for a second opens it. The timer keeps ticking until
        /// ClearDragSelection turns it off.
        /// </summary>
        private void timerExpandNode_Tick(object sender, EventArgs e)
        {
            dragOverNode.Expand();
        }


        /// <summary>
        /// Starts a drag that carries the selected rules as a List&lt;Rule&gt;, the type the tree's
        /// drag handlers test for.
        /// </summary>
        private void lvRules_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (lvRules.SelectedIndices.Count > 0)
            {
                List<Rule> list = new List<Rule>();
                foreach (int i in lvRules.SelectedIndices)
                {
                    list.Add(rulesList[i]);
                }
                lvRules.DoDragDrop(list, DragDropEffects.Copy | DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Only non-root folders can be dragged; the payload is a one-item List&lt;RuleFolder&gt;.
        /// </summary>
        private void navProfiles_TreeItemDrag(object sender, EventArgs e)
        {
            if (navRuleFolders.SelectedNode.Parent != null)
            {
                List<RuleFolder> list = new List<RuleFolder>();
                list.Add(navRuleFolders.SelectedNode.Tag as RuleFolder);
                navRuleFolders.DoTreeDragAndDrop(list, DragDropEffects.Copy | DragDropEffects.Move);
            }
        }

        /// <summary>
        /// For a rule list, holding Ctrl during a left-button drag (KeyState bits 8 and 1) makes a
        /// copy, and anything else makes a move.
        /// </summary>
        private void navProfiles_TreeDragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(List<Rule>)))
            {
                e.Effect = ((e.KeyState & 9) == 9) ? DragDropEffects.Copy : DragDropEffects.Move;
            }
        }

        private void navProfiles_TreeDragLeave(object sender, EventArgs e)
        {
            ClearDragSelection();
        }

        /// <summary>
        /// Decides the drop effect while hovering. Only the indent, image or label of a node other
        /// than the selected one is a target; anywhere else clears the highlight and refuses the
        /// drop. Rules may not land on a root folder but start the expand timer there. Folders may
        /// not land on a non-root folder or on their current parent. Other targets copy or move
        /// depending on the keys.
        /// </summary>
        private void navProfiles_TreeDragOver(object sender, DragEventArgs e)
        {
            Point p = new Point(e.X, e.Y);
            p = navRuleFolders.TreePointToClient(p);
            TreeViewHitTestInfo info = navRuleFolders.TreeHitTest(p);
            if (info.Node != null && info.Node != navRuleFolders.SelectedNode)
            {
                if (info.Location == TreeViewHitTestLocations.Indent ||
                    info.Location == TreeViewHitTestLocations.Image ||
                    info.Location == TreeViewHitTestLocations.Label)
                {
                    // The effect and the highlight are recomputed only when the hovered node
                    // changes; the target is then highlighted and scrolled into view.
                    if (info.Node != dragOverNode)
                    {
                        ClearDragSelection();
                        if (e.Data.GetDataPresent(typeof(List<Rule>)) && info.Node.Parent == null)
                        {
                            e.Effect = DragDropEffects.None;
                            timerExpandNode.Enabled = true;
                        }
                        else if (e.Data.GetDataPresent(typeof(List<RuleFolder>)) &&
                            (info.Node.Parent != null || info.Node == navRuleFolders.SelectedNode.Parent))
                        {
                            e.Effect = DragDropEffects.None;
                        }
                        else
                        {
                            e.Effect = ((e.KeyState & 9) == 9) ? DragDropEffects.Copy : DragDropEffects.Move;
                        }
                        info.Node.BackColor = SystemColors.Highlight;
                        info.Node.ForeColor = SystemColors.HighlightText;
                        EnsureVisible(info.Node);
                        dragOverNode = info.Node;
                    }
                    return;
                }
            }
            ClearDragSelection();
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Repeats the hit test at the drop point, then applies rules (after a rights check with a
        /// message) or folders (after the folder rights check). Any exception is logged, and the
        /// highlight is cleared in every case.
        /// </summary>
        private void navProfiles_TreeDragDrop(object sender, DragEventArgs e)
        {
            try
            {
                Point p = new Point(e.X, e.Y);
                p = navRuleFolders.TreePointToClient(p);
                TreeViewHitTestInfo info = navRuleFolders.TreeHitTest(p);
                if (info.Node != null && info.Node != navRuleFolders.SelectedNode)
                {
                    if (info.Location == TreeViewHitTestLocations.Indent ||
                        info.Location == TreeViewHitTestLocations.Image ||
                        info.Location == TreeViewHitTestLocations.Label)
                    {
                        if (e.Data.GetDataPresent(typeof(List<Rule>)) && CanCreateRule(true))
                        {
                            DragDropRules((List<Rule>)e.Data.GetData(typeof(List<Rule>)), info.Node, e.Effect);
                        }
                        else if (e.Data.GetDataPresent(typeof(List<RuleFolder>)) && CanCreateFolder())
                        {
                            DragDropFolders((List<RuleFolder>)e.Data.GetData(typeof(List<RuleFolder>)), info.Node, e.Effect);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Exception: {0}", ex.Message);
            }
            ClearDragSelection();
        }
        #endregion

        /// <summary>
        /// Clears the row selection and shows the quick guide overlay on top of the page.
        /// </summary>
        private void actionQuickGuide_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            lvRules.SelectedIndices.Clear();
            quickGuide.Visible = true;
            quickGuide.BringToFront();
            EventsManagerAudit.AuditOperation.LogInfo("Scanning Profiles: Quick Guide Clicked", "");
        }

        /// <summary>
        /// Hides the overlay and sends it behind the other controls.
        /// </summary>
        private void quickGuide_closeControl(object sender, EventArgs e)
        {
            quickGuide.Visible = false;
            quickGuide.SendToBack();
        }

        /// <summary>
        /// Asks the page with id idComputers to select itself, passing initWizard as its argument.
        /// </summary>
        private void headerPanelBorder_ShowQLConsoleClick(object sender, EventArgs e)
        {
            //show Quicklaunch console
            Framework.SendRequest(ID, "idComputers", "select", false, new object[] { "initWizard" });
        }

        private void headerPanelBorder_ShowHelpClick(object sender, EventArgs e)
        {
            try
            {
                Common.UserManual.LaunchHelp( Common.UserManual.LoadHelpTopics( "RulesTopicId", false ) );
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
        }

        /// <summary>
        /// The Quick Launch link does the same as the header button.
        /// </summary>
        private void actionQuickLaunch_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            headerPanelBorder_ShowQLConsoleClick(sender, new EventArgs());
        }

        /// <summary>
        /// Opens the entry looked up under FaqLink, with the lookup flag set to true unlike the
        /// help topic; failures are only logged.
        /// </summary>
        private void actionLinkFaq_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Common.UserManual.LaunchHelp( Common.UserManual.LoadHelpTopics( "FaqLink", true ) );
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
        }


        private void menuCreateFolder_Click(object sender, EventArgs e)
        {
            CreateFolder();
        }

        private void lvRules_VirtualItemsSelectionRangeChanged(object sender, ListViewVirtualItemsSelectionRangeChangedEventArgs e)
        {
            // With a virtual list, selecting a range raises only this event, so the indices are
            // applied by hand and the single-selection handler is called to keep menus and actions
            // in step. A range reported as deselected is already cleared by the list (Mono reports
            // it after the clicked item is selected, so removing it would drop that item too).
            for (int i = e.StartIndex; i <= e.EndIndex; i++)
            {
                if (e.IsSelected)
                {
                    lvRules.SelectedIndices.Add(i);
                }
            }
            lvRules_SelectedIndexChanged(null, null);
        }


        /// <summary>
        /// Both find menu items toggle the find bar as the find link does.
        /// </summary>
        private void findRuleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actionFindRule_LinkClicked(sender, null);
        }

        private void findRuleToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            actionFindRule_LinkClicked(sender, null);
        }
    }
}
