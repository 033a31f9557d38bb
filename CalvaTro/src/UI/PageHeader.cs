/*
 * Paints a header by hand: an optional image at the top left, the title beside it, and the
 * description word-wrapped in the space left below the title. Every setter invalidates, so a
 * change shows on the next paint, and the layout is worked out again from the current size on each
 * paint.
 */
namespace CalvaTro.UI
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The header of a page's content: an image, a title and a description under it.
    /// </summary>
    public class PageHeader : UserControl
    {
        private string title = "";
        private string description = "";
        private Image imageMain;
        private Font titleFont;
        private Font descriptionFont;
        private Color titleColor = SystemColors.ControlText;

        public PageHeader()
        {
            // ResizeRedraw is needed because the description box is derived from Width and Height;
            // without it a resize would keep the old wrapping on screen.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public string Title
        {
            get { return title; }
            set { title = value ?? ""; Invalidate(); }
        }

        public string Description
        {
            get { return description; }
            set { description = value ?? ""; Invalidate(); }
        }

        public Image ImageMain
        {
            get { return imageMain; }
            set { imageMain = value; Invalidate(); }
        }

        public Font TitleFont
        {
            // An unset title or description font falls back to the control's own Font.
            get { return titleFont ?? Font; }
            set { titleFont = value; Invalidate(); }
        }

        public Font DescriptionFont
        {
            get { return descriptionFont ?? Font; }
            set { descriptionFont = value; Invalidate(); }
        }

        public Color TitleColor
        {
            get { return titleColor; }
            set { titleColor = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int left = 8;
            if (imageMain != null)
            {
                e.Graphics.DrawImage(imageMain, left, 8, 32, 32);
                left += 40;
            }
            // The description box starts 2 pixels below the title, which is drawn at y 6. With an
            // image, left is 48, and a 20-pixel title gives a box at (48, 28) that is Width - 56
            // wide and Height - 30 high.
            int titleHeight = TextRenderer.MeasureText(title, TitleFont).Height;
            TextRenderer.DrawText(e.Graphics, title, TitleFont, new Point(left, 6), titleColor);
            Rectangle rest = new Rectangle(left, 8 + titleHeight, Width - left - 8, Height - 10 - titleHeight);
            TextRenderer.DrawText(e.Graphics, description, DescriptionFont, rest, ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
        }
    }
}
