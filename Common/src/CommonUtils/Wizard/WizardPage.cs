namespace CommonUtils.Wizard
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// One page of a Wizard.
    /// </summary>
    public class WizardPage : Panel
    {
        /// <summary>
        /// Next on this page finishes the wizard (so does Next on the last page)
        /// </summary>
        public bool IsFinishPage { get; set; }

        /// <summary>
        /// Raised when Next leaves this page; the handler may change the page that comes next
        /// </summary>
        public event PageEventHandler CloseFromNext;

        /// <summary>
        /// Raised when Next brings the wizard to this page
        /// </summary>
        public event EventHandler ShowFromNext;

        internal void OnCloseFromNext(PageEventArgs e)
        {
            if (CloseFromNext != null)
                CloseFromNext(this, e);
        }

        internal void OnShowFromNext()
        {
            if (ShowFromNext != null)
                ShowFromNext(this, EventArgs.Empty);
        }
    }
}
