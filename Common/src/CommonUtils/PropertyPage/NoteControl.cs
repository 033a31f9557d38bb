namespace CommonUtils.PropertyPage
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A note on a property page: a small image and its text (Title), wrapped beside it.
    /// </summary>
    public class NoteControl : Control
    {
        private Image _image;
        private string _title = "";

        public NoteControl()
        {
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

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value ?? "";
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int left = 0;
            if (_image != null)
            {
                e.Graphics.DrawImage(_image, 0, 0, _image.Width, _image.Height);
                left = _image.Width + 6;
            }
            TextRenderer.DrawText(e.Graphics, _title, Font, new Rectangle(left, 0, Width - left, Height), ForeColor, TextFormatFlags.WordBreak);
        }
    }
}
