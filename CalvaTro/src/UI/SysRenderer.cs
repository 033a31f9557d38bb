/*
 * Two tool strip renderers with square edges. Built with boldSelection, SysRenderer leaves the
 * background of hovered or checked buttons unpainted, draws their text bold and draws other item
 * text regular. Without boldSelection it only turns off rounded edges. SysRendererEx turns
 * boldSelection off and paints its own gradient over each button's normal background.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CalvaTro.UI
{
    public class SysRenderer : ToolStripProfessionalRenderer
    {
        bool boldSelection = false;
        public SysRenderer(bool boldSelection)
        {
            this.RoundedEdges = false;
            this.boldSelection = boldSelection;
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            // With boldSelection on, hovered or checked buttons return before any background is
            // drawn.
            if (boldSelection)
                if (e.Item as ToolStripButton != null)
                    if ((e.Item.Selected == true) || ((e.Item as ToolStripButton).Checked == true))
                        return;
            base.OnRenderButtonBackground(e);   
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            Font itemFont = e.TextFont;
            if (boldSelection)
            {

                // Regular is forced as well, so an item whose own font is bold shows bold only
                // while hovered or checked.
                if (e.Item as ToolStripButton != null && ((e.Item.Selected == true) || ((e.Item as ToolStripButton).Checked == true)))
                {
                    e.TextFont = new Font(e.TextFont, FontStyle.Bold);
                }
                else
                    e.TextFont = new Font(e.TextFont, FontStyle.Regular);
            }


            base.OnRenderItemText(e);    
            // The font made above for this paint only
            if (e.TextFont != itemFont)
                e.TextFont.Dispose();
        }
    }

    class SysRendererEx : SysRenderer
    {
        public SysRendererEx()
            : base(false)
        {
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderButtonBackground(e);
            if (e.Item as ToolStripButton != null)
            {
                Rectangle r = e.Item.ContentRectangle;
                // The content rectangle grows 2 pixels left and up and 3 wider and taller: (10, 5,
                // 40, 16) becomes (8, 3, 43, 19).
                r = new Rectangle(r.Left - 2, e.Item.ContentRectangle.Top - 2, e.Item.ContentRectangle.Width + 3, e.Item.ContentRectangle.Height + 3);
                // A hovered button gets the gradient in one direction plus a border; otherwise the
                // two colors are swapped and no border is drawn.
                if (e.Item.Selected == true)
                {
                    using (LinearGradientBrush brush = new LinearGradientBrush(r, Color.FromArgb(255, 171, 83), Color.FromArgb(255, 220, 150), LinearGradientMode.Vertical))
                    {
                        e.Graphics.FillRectangle(brush, r);
                        e.Graphics.DrawRectangle(SystemPens.WindowText, r);
                    }
                }
                else
                {
                    using (LinearGradientBrush brush = new LinearGradientBrush(r, Color.FromArgb(255, 220, 150), Color.FromArgb(255, 171, 83), LinearGradientMode.Vertical))
                    {
                        e.Graphics.FillRectangle(brush, r);
                    }
                }
            }
        }
    }

}
