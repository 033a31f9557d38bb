/*
 * A control that paints everything itself: an optional image at the top left, the Text
 * word-wrapped and vertically centred to its right, and a dark line on the bottom row. Setting
 * Image or changing Text invalidates the control, so the next paint shows the change.
 */
namespace CommonUtils.PropertyPage
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The head of a property page tab: an image, the text beside it, a line beneath.
    /// </summary>
    public class PropertyPageHeader : Control
    {
        private Image _image;

        public PropertyPageHeader()
        {
            // UserPaint with double buffering and ResizeRedraw repaints the whole surface on each
            // resize without flicker.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public Image Image
        {
            get { return _image; }
            set
            {
                _image = value;
                Invalidate();
            }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int left = 0;
            if (_image != null)
            {
                e.Graphics.DrawImage(_image, 0, 0, _image.Width, _image.Height);
                // The text starts 10 pixels right of the image; a 32-pixel image puts it at 42.
                left = _image.Width + 10;
            }
            // The text rectangle stops 4 pixels above the bottom, which keeps wrapped text off the
            // line drawn there.
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(left, 0, Width - left, Height - 4), ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
        }
    }
}
