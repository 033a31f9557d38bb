/*
 * A panel with fixed pixel positions: a large title, a description, a link and a Close button
 * stacked down its left side. The link passes NavigateTo to the shell. The button only raises
 * closeControl, leaving any hiding to whoever listens.
 */
namespace CommonUtils.QSDMinimizeButton
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using Logger;

    /// <summary>
    /// A panel introducing a page: a title, a description, a link opening the guide and a close button.
    /// </summary>
    public class QuickGuide : UserControl
    {
        private readonly Label labelTitle = new Label();
        private readonly Label labelDescription = new Label();
        private readonly LinkLabel linkOpen = new LinkLabel();
        private readonly Button buttonClose = new Button();

        /// <summary>
        /// Raised when the user closes the guide
        /// </summary>
        public event EventHandler closeControl;

        public QuickGuide()
        {
            // The title keeps the control's font family but uses 14 points.
            labelTitle.Font = new Font(Font.FontFamily, 14F);
            labelTitle.SetBounds(20, 20, 500, 30);
            labelDescription.SetBounds(20, 60, 500, 80);
            linkOpen.Text = "Open the quick guide";
            linkOpen.SetBounds(20, 150, 300, 20);
            linkOpen.LinkClicked += delegate { Open(); };
            buttonClose.Text = "Close";
            buttonClose.SetBounds(20, 180, 80, 25);
            buttonClose.Click += delegate { if (closeControl != null) closeControl(this, EventArgs.Empty); };
            Controls.AddRange(new Control[] { labelTitle, labelDescription, linkOpen, buttonClose });
        }

        public string Title
        {
            get { return labelTitle.Text; }
            set { labelTitle.Text = value; }
        }

        public string Description
        {
            get { return labelDescription.Text; }
            set { labelDescription.Text = value; }
        }

        /// <summary>
        /// The document the link opens
        /// </summary>
        public string NavigateTo { get; set; }

        private void Open()
        {
            try
            {
                // Process.Start hands the string to the shell, so it can name a document or a URL.
                // An unset NavigateTo or a failed launch throws; it is logged as a warning here
                // instead of leaving the link's click handler.
                Process.Start(NavigateTo);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogExceptionAsWarning(ex);
            }
        }
    }
}
