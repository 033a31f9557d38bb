/*
 * Wraps a borderless TreeView inside a navigation panel and exposes its properties and events, so
 * pages work with the tree through the panel. Each tree event is passed on with the panel as
 * sender and the original event arguments, and the drag events are renamed with a Tree prefix. A
 * right click also selects the clicked node, so a context menu acts on that node.
 */
namespace CalvaTro.UI
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A navigation panel holding a tree view; the tree's events are raised by the panel.
    /// </summary>
    public class TreeNavigationPanel : NavigationPanel
    {
        private readonly TreeView tree = new TreeView();

        public event TreeViewEventHandler AfterSelect;
        public event TreeViewEventHandler AfterExpand;
        public event TreeViewEventHandler AfterCollapse;
        public event NodeLabelEditEventHandler AfterLabelEdit;
        public event DragEventHandler TreeDragEnter;
        public event DragEventHandler TreeDragOver;
        public event DragEventHandler TreeDragDrop;
        public event EventHandler TreeDragLeave;
        public event EventHandler TreeItemDrag;

        public TreeNavigationPanel()
        {
            tree.BorderStyle = BorderStyle.None;
            // HideSelection false keeps the selected node highlighted while focus is elsewhere on
            // the page.
            tree.HideSelection = false;
            tree.AllowDrop = true;
            // The tree starts 28 pixels down, leaving the top band of the panel free, with
            // 12-pixel margins on either side and 4 at the bottom. The anchors keep those margins
            // as the panel resizes.
            tree.SetBounds(12, 28, Width - 24, Height - 32);
            tree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(tree);

            // Each handler checks for subscribers at the moment the event fires, so handlers added
            // after construction still receive it.
            tree.AfterSelect += delegate(object sender, TreeViewEventArgs e) { if (AfterSelect != null) AfterSelect(this, e); };
            tree.AfterExpand += delegate(object sender, TreeViewEventArgs e) { if (AfterExpand != null) AfterExpand(this, e); };
            tree.AfterCollapse += delegate(object sender, TreeViewEventArgs e) { if (AfterCollapse != null) AfterCollapse(this, e); };
            tree.AfterLabelEdit += delegate(object sender, NodeLabelEditEventArgs e) { if (AfterLabelEdit != null) AfterLabelEdit(this, e); };
            tree.DragEnter += delegate(object sender, DragEventArgs e) { if (TreeDragEnter != null) TreeDragEnter(this, e); };
            tree.DragOver += delegate(object sender, DragEventArgs e) { if (TreeDragOver != null) TreeDragOver(this, e); };
            tree.DragDrop += delegate(object sender, DragEventArgs e) { if (TreeDragDrop != null) TreeDragDrop(this, e); };
            tree.DragLeave += delegate(object sender, EventArgs e) { if (TreeDragLeave != null) TreeDragLeave(this, e); };
            // ItemDragEventArgs is passed on through a plain EventHandler, so subscribers must
            // cast e to read the dragged item.
            tree.ItemDrag += delegate(object sender, ItemDragEventArgs e) { if (TreeItemDrag != null) TreeItemDrag(this, e); };
            // the node under a right click is the one the context menu works on
            tree.NodeMouseClick += delegate(object sender, TreeNodeMouseClickEventArgs e) { if (e.Button == MouseButtons.Right) tree.SelectedNode = e.Node; };
        }

        public TreeNodeCollection Nodes
        {
            get { return tree.Nodes; }
        }

        /// <summary>
        /// Setting it selects the node, which raises AfterSelect
        /// </summary>
        public TreeNode SelectedNode
        {
            get { return tree.SelectedNode; }
            set { tree.SelectedNode = value; }
        }

        public IComparer NodeSorter
        {
            get { return tree.TreeViewNodeSorter; }
            // Assigning a sorter to a TreeView also sorts its nodes with it.
            set { tree.TreeViewNodeSorter = value; }
        }

        public ImageList Images
        {
            get { return tree.ImageList; }
            set { tree.ImageList = value; }
        }

        public bool LabelEdit
        {
            get { return tree.LabelEdit; }
            set { tree.LabelEdit = value; }
        }

        public bool HotTracking
        {
            get { return tree.HotTracking; }
            set { tree.HotTracking = value; }
        }

        public bool ShowLines
        {
            get { return tree.ShowLines; }
            set { tree.ShowLines = value; }
        }

        public bool ShowRootLines
        {
            get { return tree.ShowRootLines; }
            set { tree.ShowRootLines = value; }
        }

        public ContextMenuStrip TreeContextMenu
        {
            get { return tree.ContextMenuStrip; }
            set { tree.ContextMenuStrip = value; }
        }

        public void Sort()
        {
            tree.Sort();
        }

        /// <summary>
        /// Gives the tree the height left to it (at least a few rows).
        /// </summary>
        public void AutoResize(int width, int maxHeight)
        {
            // maxHeight is used unless it is below the tree's top plus four rows. With the tree at
            // 28 and 16-pixel rows the floor is 92, so a maxHeight of 60 gives 92 and a maxHeight
            // of 300 gives 300.
            Height = Math.Max(tree.Top + 4 * tree.ItemHeight, maxHeight);
        }

        public void DoTreeDragAndDrop(object data, DragDropEffects allowedEffects)
        {
            // DoDragDrop blocks until the drag ends; the effect it returns is not passed back to
            // the caller.
            tree.DoDragDrop(data, allowedEffects);
        }

        /// <summary>
        /// A screen point in the tree's coordinates
        /// </summary>
        public Point TreePointToClient(Point point)
        {
            // Call this before TreeHitTest: drag events report screen coordinates, while HitTest
            // expects the tree's client coordinates.
            return tree.PointToClient(point);
        }

        public TreeViewHitTestInfo TreeHitTest(Point point)
        {
            return tree.HitTest(point);
        }
    }
}
