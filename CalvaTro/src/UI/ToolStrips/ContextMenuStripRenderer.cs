/*
 * Renders page context menus on top of ColorTableRenderer: a plain window-coloured background
 * instead of the gradient, a full rectangle border in the table's dark border colour, and the
 * selection look behind the hovered item.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// Draws the context menus of the pages: a plain window background, the hovered item
    /// highlighted.
    /// </summary>
    public class ContextMenuStripRenderer : ColorTableRenderer
    {
        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            e.Graphics.FillRectangle(SystemBrushes.Window, e.AffectedBounds);
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            Rectangle r = e.ToolStrip.ClientRectangle;
            using (Pen pen = new Pen(Colors.BorderDark))
                e.Graphics.DrawRectangle(pen, r.Left, r.Top, r.Width - 1, r.Height - 1);
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            // Disabled items get no highlight, even while hovered.
            if (e.Item.Selected && e.Item.Enabled)
                DrawSelected(e.Graphics, new Rectangle(Point.Empty, e.Item.Size));
        }
    }
}
