/*
 * Holds the runtime state of one configured page or part: its metadata, its loaded control, its
 * plugin dll name and whether loading has run. One control field backs three typed views, so
 * setting PageControl, PagesControl or Control replaces the same value.
 */
using System.Windows.Forms;
using CalvaTro.UI;

namespace CalvaTro.Data
{
    internal class PageData
    {
        #region Fields
        BasicPageData basicData;

        Control control;

        bool isInitialized;
        string pageDll;
        #endregion

        #region Properties
        /// <summary>
        /// Created on first read, so reading BasicData never returns null, even after it has been
        /// set to null.
        /// </summary>
        public BasicPageData BasicData
        {
            get 
            {
                if (basicData == null)
                    basicData = new BasicPageData();
                return basicData;
            }
            set { basicData = value; }
        }

        /// <summary>
        /// Returns null when the stored control is not a PageControl, for example when nothing is
        /// loaded yet, even though Control may still hold a value.
        /// </summary>
        public PageControl PageControl
        {
            get {
                if (control is CalvaTro.UI.PageControl)
                    return control as CalvaTro.UI.PageControl;
                else
                    return null;
            }
            set { control = value; }
        }

        public PagesControl PagesControl
        {
            get
            {
                if (control is CalvaTro.UI.PagesControl)
                    return control as CalvaTro.UI.PagesControl;
                else
                    return null;
            }
            set { control = value; }
        }

        public Control Control
        {
            get { return control; }
            set { control = value; }
        }
         
        public bool IsInitialized
        {
            get { return isInitialized;  }
            set { isInitialized = value; }
        }

        public string PageDll
        {
            get { return pageDll; }
            set { pageDll = value; }
        }
        #endregion
    }
}
