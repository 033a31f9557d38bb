using System.Drawing;
using System.Windows.Forms;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// Draws the bar of a container page: the checked or hovered button highlighted.
    /// </summary>
    public class SecondaryToolStripRendered : ColorTableRenderer
    {
        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            ToolStripButton button = e.Item as ToolStripButton;
            if ((button != null && button.Checked) || e.Item.Selected)
                DrawSelected(e.Graphics, new Rectangle(Point.Empty, e.Item.Size));
        }
    }
}
