/*
 * A clickable task tile painted by hand: an optional image at its natural size, a title to its
 * right and a word-wrapped description under the title. Mouse enter and leave set a hot flag and
 * repaint, so the title can be underlined while hovered when HotTrack is on. A click anywhere on
 * the control raises Clicked.
 */
namespace CalvaTro.UI
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A task of a task pad: an image, a title and a description beneath it; a click anywhere on it
    /// runs the task.
    /// </summary>
    public class TaskPadItem : UserControl
    {
        public delegate void ClickedDelegate();

        /// <summary>
        /// The user clicked the task.
        /// </summary>
        public event ClickedDelegate Clicked;

        private string title = "";
        private string description = "";
        private Image imageMain;
        private bool hot;

        public TaskPadItem()
        {
            // UserPaint with AllPaintingInWmPaint and double buffering lets OnPaint draw the whole
            // control itself. ResizeRedraw repaints when the width, and with it the wrapping,
            // changes.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            this.Cursor = Cursors.Hand;
            this.TitleFont = this.Font;
            this.DescriptionFont = this.Font;
            this.TitleColor = SystemColors.HotTrack;
            this.DescriptionColor = SystemColors.ControlText;
            // int.MaxValue leaves the description limited only by the control's width.
            this.MaximumDescriptionWidth = int.MaxValue;
        }

        public string Title
        {
            get { return this.title; }
            set { this.title = value ?? ""; this.Invalidate(); }
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value ?? ""; this.Invalidate(); }
        }

        public Image ImageMain
        {
            get { return this.imageMain; }
            set { this.imageMain = value; this.Invalidate(); }
        }

        public Font TitleFont { get; set; }

        public Font DescriptionFont { get; set; }

        public Color TitleColor { get; set; }

        public Color DescriptionColor { get; set; }

        /// <summary>
        /// Underlines the title while the mouse is over the item.
        /// </summary>
        public bool HotTrack { get; set; }

        /// <summary>
        /// The widest the description is drawn, in pixels.
        /// </summary>
        public int MaximumDescriptionWidth { get; set; }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Clicked is raised after the base handler, so Click subscribers run first; nothing
            // happens when Clicked has no subscriber.
            if (this.Clicked != null)
                this.Clicked();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            this.hot = true;
            this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.hot = false;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int left = this.Padding.Left;
            int top = this.Padding.Top;
            if (this.imageMain != null)
            {
                e.Graphics.DrawImage(this.imageMain, left, top, this.imageMain.Width, this.imageMain.Height);
                // Text begins 10 pixels right of the image: with Padding.Left 4 and a 32-pixel
                // image, left becomes 46.
                left += this.imageMain.Width + 10;
            }
            int width = Math.Max(0, this.Width - left - this.Padding.Right);
            // A new Font is built on each paint and disposed at the end of the using block; it is
            // underlined only when HotTrack is on and the mouse is over the item, and TitleFont
            // itself is left as it was.
            using (Font titleFont = new Font(this.TitleFont, this.HotTrack && this.hot ? this.TitleFont.Style | FontStyle.Underline : this.TitleFont.Style))
            {
                Size size = TextRenderer.MeasureText(this.title, titleFont);
                TextRenderer.DrawText(e.Graphics, this.title, titleFont, new Point(left, top), this.TitleColor);
                top += size.Height + 4;
            }
            // The description box is capped by MaximumDescriptionWidth, and its height cannot go
            // below zero. A 300-wide item with left 46 and Padding.Right 4 gives width 250, and a
            // cap of 200 narrows it to 200.
            Rectangle text = new Rectangle(left, top, Math.Min(width, this.MaximumDescriptionWidth), Math.Max(0, this.Height - top));
            TextRenderer.DrawText(e.Graphics, this.description, this.DescriptionFont, text, this.DescriptionColor, TextFormatFlags.WordBreak);
        }
    }
}
