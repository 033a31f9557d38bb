/*
 * Renders the main menu. The bar itself gets the colour-table gradient and no border, while
 * dropdowns fall back to the stock professional drawing for their background and border.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// Draws the main menu: a selected or open top-level item highlighted.
    /// </summary>
    public class MenuStripRenderer : ColorTableRenderer
    {
        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            // Only a top-level item that is hovered or open gets the selection look; items inside
            // dropdowns always use the base drawing.
            if (e.Item.IsOnDropDown || !(e.Item.Selected || e.Item.Pressed))
            {
                base.OnRenderMenuItemBackground(e);
                return;
            }
            DrawSelected(e.Graphics, new Rectangle(Point.Empty, e.Item.Size));
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            if (e.ToolStrip is ToolStripDropDown)
                base.OnRenderToolStripBackground(e);
            else
                FillGradient(e.Graphics, e.AffectedBounds, Colors.BackgroundBegin, Colors.BackgroundEnd);
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            if (e.ToolStrip is ToolStripDropDown)
                base.OnRenderToolStripBorder(e);
        }
    }
}
