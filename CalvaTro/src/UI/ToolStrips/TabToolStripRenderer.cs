/*
 * Draws the main bar's buttons as tabs: the checked button is filled white and framed on its left,
 * top and right, and a hovered unchecked button gets the selection look.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// Draws the main bar: the checked button as an open tab joined to the page below it.
    /// </summary>
    public class TabToolStripRenderer : ColorTableRenderer
    {
        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            ToolStripButton button = e.Item as ToolStripButton;
            Rectangle r = new Rectangle(Point.Empty, e.Item.Size);
            if (button != null && button.Checked)
            {
                using (SolidBrush brush = new SolidBrush(Color.White))
                    e.Graphics.FillRectangle(brush, r);
                // The bottom edge is left open so the tab appears joined to the content beneath
                // it.
                using (Pen pen = new Pen(Colors.BorderDark))
                    e.Graphics.DrawLines(pen, new Point[] { new Point(0, r.Bottom), new Point(0, 0), new Point(r.Right - 1, 0), new Point(r.Right - 1, r.Bottom) });
            }
            else if (e.Item.Selected)
            {
                DrawSelected(e.Graphics, r);
            }
        }
    }
}
