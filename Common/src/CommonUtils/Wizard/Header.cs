namespace CommonUtils.Wizard
{
    using System.Drawing;
    using System.Windows.Forms;
    using CommonUtils.PropertyPage;

    /// <summary>
    /// The head band of a wizard's inner pages: its text (first line bold, the rest beneath), the
    /// image at the right, a line beneath.
    /// </summary>
    public class Header : PropertyPageHeader
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            int right = Width;
            if (Image != null)
            {
                right = Width - Image.Width - 8;
                e.Graphics.DrawImage(Image, right, (Height - Image.Height) / 2, Image.Width, Image.Height);
            }
            string[] lines = (Text ?? "").Split(new[] { '\n' }, 2);
            using (Font bold = new Font(Font, FontStyle.Bold))
                TextRenderer.DrawText(e.Graphics, lines[0].Trim(), bold, new Rectangle(12, 8, right - 12, 18), ForeColor, TextFormatFlags.Left);
            if (lines.Length > 1)
                TextRenderer.DrawText(e.Graphics, lines[1].Trim(), Font, new Rectangle(24, 28, right - 24, Height - 30), ForeColor, TextFormatFlags.WordBreak);
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
        }
    }
}
