namespace CommonUtils.Wizard
{
    using System;

    public delegate void PageEventHandler(object sender, PageEventArgs e);

    /// <summary>
    /// The page a wizard is about to show. A handler of CloseFromNext may set another page, such as
    /// the current one to stay on it.
    /// </summary>
    public class PageEventArgs : EventArgs
    {
        public PageEventArgs(WizardPage page)
        {
            Page = page;
        }

        public WizardPage Page { get; set; }
    }
}
