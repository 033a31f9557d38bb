namespace CalvaTro.UI
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A titled navigation panel listing action links beneath the title; a link that starts a group
    /// gets some space above it, a hidden link takes no room.
    /// </summary>
    public class ActionsNavigationPanel : NavigationPanel
    {
        private const int LinksTop = 26;
        private const int LinksLeft = 12;
        private const int GroupSpace = 8;

        private readonly List<ActionLinkLabel> actionsList = new List<ActionLinkLabel>();

        /// <summary>
        /// The links of the panel, in the order they are shown.
        /// </summary>
        public List<ActionLinkLabel> ActionsList
        {
            get { return this.actionsList; }
        }

        /// <summary>
        /// Puts the links of ActionsList on the panel and lays them out again.
        /// </summary>
        public void RefreshList()
        {
            foreach (ActionLinkLabel link in this.actionsList)
            {
                if (link.Parent != this)
                {
                    link.AutoSize = true;
                    this.Controls.Add(link);
                }
            }
            this.PerformLayout();
        }

        /// <summary>
        /// Fits the height of the panel to its shown links.
        /// </summary>
        public void AutoResize()
        {
            int bottom = LinksTop;
            foreach (ActionLinkLabel link in this.actionsList)
            {
                if (link.Parent == this && link.Visible)
                    bottom = Math.Max(bottom, link.Bottom);
            }
            this.Height = bottom + GroupSpace;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.RefreshList();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            this.PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int top = LinksTop;
            foreach (ActionLinkLabel link in this.actionsList)
            {
                if (link.Parent != this || !link.Visible)
                    continue;
                if (link.StartsGroup && top > LinksTop)
                    top += GroupSpace;
                link.Location = new Point(LinksLeft, top);
                top += link.Height + 4;
            }
        }
    }
}
