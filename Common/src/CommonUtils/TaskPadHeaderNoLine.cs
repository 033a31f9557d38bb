/*
 * Draws one title string in 14-point dark-blue Verdana, vertically centred and cut with an
 * ellipsis when too wide; setting Title stores the text and repaints the control.
 */
namespace CommonUtils
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The title of a task pad, in large type, without a line beneath.
    /// </summary>
    public class TaskPadHeaderNoLine : UserControl
    {
        private string _title = "";

        public TaskPadHeaderNoLine()
        {
            // ResizeRedraw repaints on every resize, so the ellipsis follows the current width;
            // double buffering keeps the redraw from flickering.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            Font = new Font("Verdana", 14F);
            ForeColor = Color.FromArgb(0, 51, 153);
        }

        public string Title
        {
            get { return _title; }
            set
            {
                // A null title is stored as "" so OnPaint always has a string to draw.
                _title = value ?? "";
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The text starts 13 pixels in, and the width is reduced by the same 13 so the right
            // edge stays at the control's edge.
            TextRenderer.DrawText(e.Graphics, _title, Font, new Rectangle(13, 0, Width - 13, Height), ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
