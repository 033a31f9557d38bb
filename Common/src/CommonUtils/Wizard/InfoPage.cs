namespace CommonUtils.Wizard
{
    using System.Windows.Forms;
    using CommonUtils.PropertyPage;

    /// <summary>
    /// The picture band of a wizard's welcome and finish pages: its image at the top left on the
    /// control's background.
    /// </summary>
    public class InfoPage : PropertyPageHeader
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            if (Image != null)
                e.Graphics.DrawImage(Image, 0, 0, Image.Width, Image.Height);
        }
    }
}
