/*
 * A header strip with two link labels kept at its right end and a one-pixel dark line on its
 * bottom row. Each link click is raised as the matching public event, with the panel as sender.
 * The positions are computed by hand in OnLayout on every layout pass.
 */
namespace CommonUtils.Panels
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The bar on top of a page: links to the quick launch console and to help at its right end,
    /// a border beneath.
    /// </summary>
    public class HeaderPanelBorder : UserControl
    {
        public event EventHandler ShowQLConsoleClick;
        public event EventHandler ShowHelpClick;

        private readonly LinkLabel console;
        private readonly LinkLabel help;

        public HeaderPanelBorder()
        {
            console = CreateLink("Quick Launch Console");
            console.LinkClicked += delegate { if (ShowQLConsoleClick != null) ShowQLConsoleClick(this, EventArgs.Empty); };
            help = CreateLink("Help");
            help.LinkClicked += delegate { if (ShowHelpClick != null) ShowHelpClick(this, EventArgs.Empty); };
        }

        private LinkLabel CreateLink(string text)
        {
            LinkLabel link = new LinkLabel();
            link.Text = text;
            link.AutoSize = true;
            link.LinkBehavior = LinkBehavior.HoverUnderline;
            link.LinkColor = Color.RoyalBlue;
            Controls.Add(link);
            return link;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // CreateLink adds each link to Controls while the constructor runs, which can raise
            // layout before help is assigned; without this return, help.Width would throw.
            if (help == null)
                return;
            // Help ends 10 pixels from the right edge and is centred vertically; the console link
            // ends 14 pixels to its left, on the same top. For a 400-wide panel and a 30-wide help
            // link, help starts at 360.
            help.Location = new Point(Width - help.Width - 10, (Height - help.Height) / 2);
            console.Location = new Point(help.Left - console.Width - 14, help.Top);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Height - 1 is the last visible pixel row, so the line lies on the bottom edge.
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
        }
    }
}
