using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CalvaTro.UI;
using CalvaTro.Data;
using CalvaTro.UI.ToolStrips;



namespace CalvaTro.UI
{
	/// <summary>
	/// Manages the main pages.
	/// </summary>
	[ToolboxItem(false)]
	internal class PagesControl : UserControl, IPage
	{
		#region Private members

		/// <summary>
		/// The page currently shown. Null until a page has been found and activated.
		/// </summary>
		Control activePage;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip toolStrip;

		#endregion

		#region Constructors
		public PagesControl()
		{
			InitializeComponent();
            // Must be set before the control loads and before pages are added, because Load picks
            // the renderer from it and AddPage picks the button type.
            IsMainBar = true;

		}
		#endregion

		#region Interface IPage

	
		/// <summary>
		/// The caption of the parent page (leave it null).
		/// </summary>
		public string Caption { get; set; }

		/// <summary>
		/// Framework to which this page belongs.
		/// </summary>
		public IFramework Framework { get; set; }

		/// <summary>
		/// The Icon of parent page (leave it null).
		/// </summary>
		public Icon Icon
		{
			get { return null; }
			set { }
		}

		/// <summary>
		/// Unique page ID.
		/// </summary>
		public string ID { get; set; }

		/// <summary>
		/// <c>true</c> if this instance is the main navigation bar of the application.
		/// </summary>
		public bool IsMainBar { private get; set; }

		/// <summary>
		/// The caption of the parent page (leave it null).
		/// </summary>
		public string MainPageCaption
		{
			get { return null; }
			set { }
		}

		/// <summary>
		/// The ID of the parent page (leave it null).
		/// </summary>
        public string MainPageId
        {
            get { return null; }
            set { }
        }
		/// <summary>
		/// The position of splitter control (if it exists) in the opened page.
		/// </summary>
		/// <remarks>
		/// If this control does not have a splitter, be sure to return -1 (default behaviour of parent setter 
		/// is to do nothing; if the setter is called and this control doesn't have a splitter, just return -1 
		/// to the getter).
		/// </remarks>
		public int SplitterPosition { get { return (activePage is IPage) ? (activePage as IPage).SplitterPosition : -1; } set { if (activePage is IPage) (activePage as IPage).SplitterPosition = value; } }

		/// <summary>
		/// Returns empty string. This page is not meant to be displayed in a tab.
		/// </summary>
		public string ToolTipText 
		{
			get { return string.Empty; }
			set { }
		}

		/// <summary>
		/// <c>false</c>
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public bool ContainsPagePart(string id)
		{
			return false;
		}


		/// <summary>
		/// Loads pages.
		/// </summary>
        public void LoadPages()
        {
            // Loads only when Framework is a Controller. Buttons follow the order returned by
            // GetPages, and the first page is activated. Each call adds the buttons again.
            Controller frameworkController = Framework as Controller;
            if (frameworkController == null)
            {
                return;
            }

            List<BasicPageData> pages = frameworkController.GetPages(this.ID);

            foreach (BasicPageData page in pages)
            {
                AddPage(page);
            }

            if (pages.Count > 0)
            {
                ActivatePage(pages[0].ID);
            }
        }


        public void OnLeave()
        {
            if (activePage == null)
            {
                return;
            }

            IPage page = activePage as IPage;
            if (page != null)
            {
                page.OnLeave();
            }
        }


        public void OnSelect()
        {
            if (activePage == null)
            {
                return;
            }

            IPage page = activePage as IPage;
            if (page != null)
            {
                page.OnSelect();
            }
        }

        public void SelectPage(string pageId)
        {
            this.ActivatePage(pageId);
        }

		public void SelectPagePart(string id)
		{
			
		}
#endregion

		private void ActivatePage(string id)
        {
            #region Avoid reentrance

            //  Avoid reentrance...

            IPage page = activePage as IPage;
            // Selecting the page already shown does nothing. A shown page that is not an IPage is
            // never skipped here.
            if (page != null && activePage != null && page.ID == id)
            {
                return;
            }
			
            #endregion

            this.UseWaitCursor = true;

            // Buttons are checked before the page is looked up, so the button for id stays checked
            // even if no page is found.
            SetToolbarCheckState(id);

			// Taken from the outgoing page and applied to the incoming one so both keep the same
			// split. -1 means the outgoing page had no splitter, and the new page keeps its own
			// position.
			int currentSplitterPosition = this.SplitterPosition;

            Control oldPage = activePage;

            if (activePage != null && page != null)
            {
                page.OnLeave();
                // The outgoing page's Framework must be set, or this throws.
                page.Framework.SetStatusBar(String.Empty, -1, false);
            }



            Controller frameworkController = Framework as Controller;
            // Without a Controller, activePage stays the old page, which is then shown and
            // selected again. If FindPage returns null, the old page is hidden and nothing
            // replaces it.
            if (frameworkController != null)
            {
                activePage = frameworkController.FindPage(id);
            }

            if (activePage != null)
            {
                activePage.Parent = this;

                if (!this.Contains(activePage))
                {
                    IContainer container = this.Container;
                    if (container != null)
                    {
                        container.Add(activePage);
                    }
                }

                activePage.Dock = DockStyle.Fill;
                activePage.Visible = true;
                // The front control is docked last, so the filled page takes the space left by the
                // toolbar.
                activePage.BringToFront();
                activePage.Refresh();

				if (currentSplitterPosition != -1)
					this.SplitterPosition = currentSplitterPosition;

                IPage actPage = activePage as IPage;
                if (actPage != null)
                {
                    actPage.OnSelect();
                }
            }

            // The old page is only hidden, not removed or disposed.
            if (oldPage != null && oldPage != activePage)
            {
                oldPage.Hide();
            }

            this.UseWaitCursor = false;
        }


		/// <summary>
		/// Tag carries the page ID that clicks and SetToolbarCheckState match against.
		/// </summary>
		private void AddPage(BasicPageData page)
		{
            ToolStripButton btn;
			if (IsMainBar)
			{

                btn = new TabStripButton();
			}
			else
			{

                btn = new ToolStripButton();
                btn.Font = new Font(btn.Font, FontStyle.Bold);
               
			}
            btn.Text = page.Caption;
			btn.Click += OnToolbarButtonClick;

			if (page.Icon != null)
                btn.Image = page.Icon.ToBitmap();

			btn.Tag = page.ID;

            toolStrip.Items.Add(btn);
		}

		/// <summary>
		/// Activates the page depending on the pressed toolbar button.
		/// </summary>
		private void OnToolbarButtonClick(object sender, EventArgs e)
		{
			ToolStripButton btn = sender as ToolStripButton;
			
			// Clicking the checked button does nothing, but Invalidate still repaints the strip.
			if (btn != null && !btn.Checked && btn.Tag != null)
			{
				ActivatePage(btn.Tag as string);
			}
            toolStrip.Invalidate();
		}


        private void PagesControlLoad(object sender, EventArgs e)
        {
            if (IsMainBar)
            {
                toolStrip.Renderer = new TabToolStripRenderer();
            }
            else
            {
                toolStrip.Renderer = new SecondaryToolStripRendered();
            }


            // Framework must be assigned before the control loads, otherwise no pages are loaded
            // here.
            if (Framework != null)
            {
                LoadPages();
            }
        }

        private void SetToolbarCheckState(string id)
        {
            // Every item is cast to ToolStripButton, so any other item type in the strip throws.
            // An unknown id unchecks all buttons.
            foreach (ToolStripButton btn in toolStrip.Items)                
            {
                if ((btn.Tag as string) != id)
                {
                    btn.Checked = false;
                }
                else
                {
                    if (btn is TabStripButton)
                    {
                        (btn as TabStripButton).TabSelected = true;
                    
                    }
                    btn.Checked = true;
                }
            }
        }

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PagesControl));
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.SuspendLayout();
			// 
			// toolStrip
			// 
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			resources.ApplyResources(this.toolStrip, "toolStrip");
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.ShowItemToolTips = false;
			// 
			// PagesControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.toolStrip);
			this.DoubleBuffered = true;
			this.Name = "PagesControl";
			this.Load += new System.EventHandler(this.PagesControlLoad);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

    }
}
