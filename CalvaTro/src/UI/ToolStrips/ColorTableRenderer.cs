using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// Base of the console's strip renderers: the background is a vertical gradient of the
    /// current colour table, with a dark line along the bottom.
    /// </summary>
    public abstract class ColorTableRenderer : ToolStripProfessionalRenderer
    {
        protected ColorTableRenderer()
        {
            this.RoundedEdges = false;
        }

        protected static IColorTable Colors
        {
            get { return DisplayInformation.ColorTable ?? new DefaultColorTable(); }
        }

        protected static void FillGradient(Graphics g, Rectangle r, Color begin, Color end)
        {
            if (r.Width <= 0 || r.Height <= 0)
                return;
            using (LinearGradientBrush brush = new LinearGradientBrush(r, begin, end, LinearGradientMode.Vertical))
                g.FillRectangle(brush, r);
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            FillGradient(e.Graphics, e.AffectedBounds, Colors.BackgroundBegin, Colors.BackgroundEnd);
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            Rectangle r = e.ToolStrip.ClientRectangle;
            using (Pen pen = new Pen(Colors.BorderDark))
                e.Graphics.DrawLine(pen, r.Left, r.Bottom - 1, r.Right, r.Bottom - 1);
        }

        /// <summary>
        /// Fills an item's bounds with the selection gradient and frames it.
        /// </summary>
        protected static void DrawSelected(Graphics g, Rectangle r)
        {
            FillGradient(g, r, Colors.SelectedBegin, Colors.SelectedEnd);
            using (Pen pen = new Pen(Colors.BorderDark))
                g.DrawRectangle(pen, r.Left, r.Top, r.Width - 1, r.Height - 1);
        }
    }
}
