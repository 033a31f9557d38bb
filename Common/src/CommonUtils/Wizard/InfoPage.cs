namespace CommonUtils.Wizard
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The picture band of a wizard's welcome and finish pages: its image at the top left on the
    /// control's background.
    /// </summary>
    public class InfoPage : Control
    {
        private Image _image;

        public InfoPage()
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

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_image != null)
                e.Graphics.DrawImage(_image, 0, 0, _image.Width, _image.Height);
        }
    }
}
