using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaTro.UI
{
    /// <summary>
    /// Base of the plugin pages: a navigation column on the left (its panels go into
    /// navigationControl), a splitter and the page content. The framework sets Framework, ID and
    /// MainPageId after loading the plugin, and calls OnRequest, OnSelect, OnLeave and OnClose.
    /// </summary>
    [ToolboxItem(false)]
    public class PageControl : UserControl, IPage
    {
        protected Panel navigationControl;
        protected Panel panelPlaceHolder;
        protected Splitter splitter;
        protected Panel panelPageContent;

        public PageControl()
        {
            InitializeComponent();
        }

        #region Interface IPage

        public string Caption { get; set; }

        public IFramework Framework { get; set; }

        public Icon Icon { get; set; }

        public string ID { get; set; }

        public string MainPageCaption { get; set; }

        /// <summary>
        /// The ID of the container page this page is shown in; null for a top-level page.
        /// </summary>
        public string MainPageId { get; set; }

        /// <summary>
        /// The width of the navigation column.
        /// </summary>
        public int SplitterPosition
        {
            get { return navigationControl.Width; }
            set { navigationControl.Width = value; }
        }

        public string ToolTipText { get; set; }

        public virtual bool ContainsPagePart(string id)
        {
            return false;
        }

        public virtual void OnLeave()
        {
        }

        public virtual void OnSelect()
        {
        }

        public virtual void SelectPagePart(string id)
        {
        }

        #endregion

        /// <summary>
        /// A request from another page or from the main menu ("select" with the menu item's
        /// parameters). Returns the answer, null for none.
        /// </summary>
        public virtual object OnRequest(string senderId, string method, params object[] list)
        {
            return null;
        }

        /// <summary>
        /// The main window is closing.
        /// </summary>
        public virtual void OnClose()
        {
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.navigationControl = new System.Windows.Forms.Panel();
            this.panelPlaceHolder = new System.Windows.Forms.Panel();
            this.splitter = new System.Windows.Forms.Splitter();
            this.panelPageContent = new System.Windows.Forms.Panel();
            this.navigationControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // navigationControl
            // 
            this.navigationControl.AutoScroll = true;
            this.navigationControl.BackColor = System.Drawing.SystemColors.Window;
            this.navigationControl.Controls.Add(this.panelPlaceHolder);
            this.navigationControl.Dock = System.Windows.Forms.DockStyle.Left;
            this.navigationControl.Name = "navigationControl";
            this.navigationControl.Size = new System.Drawing.Size(232, 400);
            // 
            // panelPlaceHolder
            // 
            this.panelPlaceHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPlaceHolder.Name = "panelPlaceHolder";
            // 
            // splitter
            // 
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size(3, 400);
            // 
            // panelPageContent
            // 
            this.panelPageContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPageContent.Name = "panelPageContent";
            // 
            // PageControl
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panelPageContent);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.navigationControl);
            this.Name = "PageControl";
            this.Size = new System.Drawing.Size(640, 400);
            this.navigationControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
