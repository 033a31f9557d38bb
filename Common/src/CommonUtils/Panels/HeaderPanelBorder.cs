namespace CommonUtils.Panels
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The bar on top of a page: links to the quick launch console and to help, a border beneath.
    /// </summary>
    public class HeaderPanelBorder : UserControl
    {
        public event EventHandler ShowQLConsoleClick;
        public event EventHandler ShowHelpClick;

        public HeaderPanelBorder()
        {
            LinkLabel help = CreateLink("Help");
            help.LinkClicked += delegate { if (ShowHelpClick != null) ShowHelpClick(this, EventArgs.Empty); };
            LinkLabel console = CreateLink("Quick Launch Console");
            console.LinkClicked += delegate { if (ShowQLConsoleClick != null) ShowQLConsoleClick(this, EventArgs.Empty); };
            Controls.Add(console);
            Controls.Add(help);
        }

        private LinkLabel CreateLink(string text)
        {
            LinkLabel link = new LinkLabel();
            link.Text = text;
            link.AutoSize = true;
            link.Dock = DockStyle.Right;
            link.Padding = new Padding(6, 7, 6, 0);
            link.LinkBehavior = LinkBehavior.HoverUnderline;
            link.LinkColor = Color.RoyalBlue;
            return link;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
        }
    }
}
