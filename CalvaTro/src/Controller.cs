/*
 * Coordinates the main form and the plugin pages, which call back into it through IFramework.
 * Initialize loads the XML settings through DataLoaderService and then builds two lists: pagesList
 * for pages and containers, and pagesParts for parts. PluginLoaderService loads each plugin entry
 * lazily, the first time it is looked up with initialization on. Selection, request routing and
 * broadcasts all resolve ids against these two lists, and menu items built from the settings send
 * their clicks back through the same request path. Initialize must run before any lookup, menu or
 * status call, because those use settings, mainForm and resourceManager.
 */
using System;
using Logger;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Diagnostics;

using CalvaTro.UI;
using CalvaTro.Services;
using CalvaTro.Data;

namespace CalvaTro 
{
    internal class Controller: IFramework
    {
        #region Members
        /// <summary>
        /// Filled by LoadData through an out parameter, and null until Initialize has loaded the
        /// configuration.
        /// </summary>
        Settings settings;
        FrmMain mainForm;
        /// <summary>
        /// Holds top-level pages and containers in configuration order; BuildData clears and
        /// refills it.
        /// </summary>
        List<PageData> pagesList;
        /// <summary>
        /// Holds page parts, which are looked up apart from pages and shown inside a parent page.
        /// </summary>
        List<PageData> pagesParts;
        IProductInformation productInformation;
        ResourceManager resourceManager;

        IAppInitializer applicationInitializer;
        /// <summary>
        /// Lets pages exchange objects by key; setting a key again replaces its earlier value.
        /// </summary>
        Dictionary<string, object> sharedObjects;
        #endregion

        #region Constructor
        /// <summary>
        /// Services are registered first, so this instance is available as IFramework from the
        /// services manager before any field below is set.
        /// </summary>
        public Controller(IProductInformation productInformation)
        {
            RegisterServices();

            pagesList = new List<PageData>();
            pagesParts = new List<PageData>();
            this.productInformation = productInformation;
            sharedObjects = new Dictionary<string, object>();
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Returns false and stops if the configuration fails to load, leaving both page lists
        /// empty. The main form's pagesControl is wired to this controller only after BuildData has
        /// filled the lists it will query.
        /// </summary>
        public bool Initialize(FrmMain mainForm, ResourceManager resManager, IAppInitializer applicationInitializer)
        {
            LANDETROLog.LogInfo("Initializing...");
            this.mainForm = mainForm;
            resourceManager = resManager;
            this.applicationInitializer = applicationInitializer;

            LANDETROLog.LogInfo("Loading configuration file...");
            if (!LoadData())
                return false;

            LANDETROLog.LogInfo("Loading plugins...");
            BuildData();
            mainForm.pagesControl.Framework = this;
            
            LANDETROLog.LogInfo("Initialized successfully.");
            return true;
        }

        /// <summary>
        /// Always returns the process-wide ServicesManager singleton, not a per-controller
        /// instance.
        /// </summary>
        public ServicesManager ServicesManager
        {
            get { return ServicesManager.Instance; }
        }

        private void RegisterServices()
        {
            ServicesManager.RegisterSingleton<IFramework>(this);
            ServicesManager.RegisterService(typeof(DataLoaderService));
            ServicesManager.RegisterService(typeof(PluginLoaderService));
            ServicesManager.RegisterService(typeof(CheckForUpdatesService));
        }

        /// <summary>
        /// Reads toolcfg_frameworkConfig.xml from the product's data directory into settings and
        /// hands the loader's boolean result straight back to Initialize.
        /// </summary>
        private bool LoadData()
        {
            DataLoaderService dataLoaderService = (DataLoaderService)ServicesManager.GetService(typeof(DataLoaderService));
            return dataLoaderService.LoadData(productInformation.DataPath + @"\toolcfg_frameworkConfig.xml", out settings);
        }

        /// <summary>
        /// Modules with a dll become plugin pages that load later, while modules without one become
        /// container pages created right away. PageParts may be absent from the settings, and then
        /// no parts are built.
        /// </summary>
        private void BuildData()
        {
            pagesList.Clear();
            pagesParts.Clear();
            PluginLoaderService pluginLoader = (PluginLoaderService)ServicesManager.GetService(typeof(PluginLoaderService));

            PageData page;

            //build pages list
            foreach (SettingsConfigurationModule module in settings.Configuration.Pages)
            {
                if ((!String.IsNullOrEmpty(module.dll)))
                {
                    page = BuildPageData(module, pluginLoader);
                    pagesList.Add(page);
                }
                else
                {
                    //create a PagesControl
                    pagesList.Add(CreateMainPage(module.id, module.caption, module.icon));
                }
            }

            //build parts list
            foreach (SettingsConfigurationModule module in settings.Configuration.PageParts ?? new SettingsConfigurationModule[0])
            {
                page = BuildPageData(module, pluginLoader);
                pagesParts.Add(page);
            }
        }

        /// <summary>
        /// Copies metadata only; the plugin is not loaded here, so PageControl stays null and
        /// IsInitialized stays false until InitializePage runs.
        /// </summary>
        private PageData BuildPageData(SettingsConfigurationModule module, PluginLoaderService loaderService)
        {
            LANDETROLog.LogInfo(">> " + module.dll);
            PageData page = new PageData();
            //Basic data
            page.BasicData.ID = module.id;
            page.BasicData.Caption = module.caption;
            page.BasicData.ParentID = module.parent;
            //Specific data
            page.PageControl = null;
            page.IsInitialized = false;
            page.PageDll = module.dll;
            if (!String.IsNullOrEmpty(module.icon))
            {
                page.BasicData.Icon = LoadIcon(module.icon);
            }
            
            return page;
        }

        private Icon LoadIcon(string name)
        {
            object icon = resourceManager.GetObject(name);
            return (Icon)icon;
        }

        /// <summary>
        /// Looks the resource up in the current thread's UI culture; if the resource is not a
        /// string, the cast throws.
        /// </summary>
        public string LoadString(string name)
        {
            object text = resourceManager.GetObject(name, Thread.CurrentThread.CurrentUICulture);
            return (String)text;
        }

        /// <summary>
        /// Container pages need no plugin, so they are marked initialized with an empty dll name.
        /// ParentID is never set here, so containers count as top-level in GetPages().
        /// </summary>
        private PageData CreateMainPage(string id, string caption, string icon)
        {
            PagesControl pagesControl = new PagesControl();
            pagesControl.IsMainBar = false;
            pagesControl.Framework = this;
            pagesControl.Caption = caption;
            pagesControl.ID = id;

            PageData result = new PageData();

            result.BasicData.ID = id;
            result.BasicData.Caption = caption;
            result.IsInitialized = true;
            result.PageDll = "";
            result.PagesControl = pagesControl; 
            if (!String.IsNullOrEmpty(icon))
            {
                result.BasicData.Icon = LoadIcon(icon);
            }
            return result;
        }

        /// <summary>
        /// Loads the plugin from HomePath plus the dll name, then gives the control its id and
        /// parent id. IsInitialized is set even when loading returns null, so a plugin that fails
        /// is not tried again and its control stays null.
        /// </summary>
        private void InitializePage(PageData page)
        {
            LANDETROLog.LogInfo("Loading plugin {0}...", page.PageDll);
            PluginLoaderService loader = ServicesManager.GetService(typeof(PluginLoaderService)) as PluginLoaderService;
            page.PageControl = loader.LoadPlugin(productInformation.HomePath + "\\" + page.PageDll);
            if (page.PageControl != null)
            {
                page.PageControl.Framework = this;
                page.PageControl.ID = page.BasicData.ID;
                page.PageControl.MainPageId = page.BasicData.ParentID;
                LANDETROLog.LogInfo("Plugin initialized.");
            } else
            {
                LANDETROLog.LogInfo("Plugin failed to initialize.");
            }
            page.IsInitialized = true;
        }

        

        #endregion

        #region Pages

        #region Find pages and parts
        public List<BasicPageData> GetPages()
        {
            return GetPages(null);
        }

        /// <summary>
        /// Compares ParentID exactly. A null mainPageId returns the entries that have no parent,
        /// such as the containers made by CreateMainPage.
        /// </summary>
        public List<BasicPageData> GetPages(string mainPageId)
        {
            List<BasicPageData> result  = new List<BasicPageData>();
            foreach (PageData page in pagesList)
            {
                if (page.BasicData.ParentID == mainPageId)
                    result.Add(page.BasicData);
            }
            return result;
        }

        public Control FindPage(string id)
        {
            return FindPage(id, true);
        }

        /// <summary>
        /// Search key read by both static FindPageByIdPredicate overloads; every lookup assigns it
        /// just before calling List.Find.
        /// </summary>
        static string findCriteria = null;
        /// <summary>
        /// Returns the page's control, which is either a plugin PageControl or a container
        /// PagesControl; with initialize set, an unloaded plugin page is loaded first. Returns null
        /// when no page has that id, which includes ids that belong to parts.
        /// </summary>
        public Control FindPage(string id, bool initialize)
        {
            findCriteria = id;
            PageData page = pagesList.Find(FindPageByIdPredicate);
            if (page != null)
            {
                if (initialize && !page.IsInitialized)
                    InitializePage(page);
                return page.Control;
            }
            else return null;
        }

        public PageControl GetPagePart(string id)
        {
            return FindPagePart(id);
        }

        public PageControl FindPagePart(string id)
        {
            return FindPagePart(id, true);
        }
        
        /// <summary>
        /// Same lookup as FindPage but over pagesParts, and it returns only a PageControl. The
        /// result is null when the id is unknown or the plugin failed to load.
        /// </summary>
        public PageControl FindPagePart(string id, bool initialize)
        {
            findCriteria = id;
            PageData part = pagesParts.Find(FindPageByIdPredicate);
            if (part != null)
            {
                if (initialize && !part.IsInitialized)
                    InitializePage(part);
                return part.PageControl;
            }
            else return null;
        }
        #endregion

        #region Select page or pagePart
        /// <summary>
        /// For a plugin page with a parent, the form shows the parent container and the container
        /// then shows the page. Pages without a parent, and containers, are shown directly.
        /// FindPage loads the plugin if needed, and ids that match no page fall through to
        /// SelectPagePart.
        /// </summary>
        public void SelectPage(string id)
        {
            Control page = FindPage(id);
            if (page != null)
            {
                if (page is PageControl)
                {
                    PageControl pageControl = page as PageControl;
                    //find parent
                    if (!String.IsNullOrEmpty(pageControl.MainPageId))
                    {
                        PagesControl mainPage = FindPage(pageControl.MainPageId) as PagesControl;
                        //show main page
                        mainForm.SelectPage(pageControl.MainPageId);
                        mainPage.SelectPage(id);
                    } else
                    {
                        //show page
                        mainForm.SelectPage(id);
                    }
                }
                else if (page is PagesControl)
                {
                    //show page
                    mainForm.SelectPage(id);
                }
            } else
            {
                SelectPagePart(id);
            }
        }

        /// <summary>
        /// Shows the part's parent page first by recursing through SelectPage, then asks that page
        /// to activate the part. Returns false when the part or its parent cannot be found, or when
        /// the parent does not implement IPage.
        /// </summary>
        private bool SelectPagePart(string id)
        {
            findCriteria = id;
            PageData pagePart = pagesParts.Find(FindPageByIdPredicate);
            if (pagePart != null)
            {
                // first show main control
                IPage page = FindPage(pagePart.BasicData.ParentID) as IPage;
                if (page != null)
                {
                    SelectPage(page.ID);
                    // now activate the pagePart
                    page.SelectPagePart(id);
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region UnloadPlugins
        /// <summary>
        /// Calls OnClose on each loaded plugin page in pagesList; containers and entries in
        /// pagesParts are not visited.
        /// </summary>
        public void UnloadPages()
        {
            foreach (PageData page in pagesList)
            {
                if (page.PageControl != null)
                {
                    page.PageControl.OnClose();
                }
            }
        }
        #endregion

        #region Find Predicates
        /// <summary>
        /// Both overloads compare against findCriteria, so the caller must set it before passing
        /// the predicate.
        /// </summary>
        static bool FindPageByIdPredicate(PageData data)
        {
            return data.BasicData.ID == findCriteria;
        }
        static bool FindPageByIdPredicate(BasicPageData data)
        {
            return data.ID == findCriteria;
        }
        #endregion

        #region SendRequest
        /// <summary>
        /// Always allows the recipient's plugin to be loaded.
        /// </summary>
        public object SendRequest(string senderId, string recipientId, string method, bool bringToFront, params object[] list)
        {
            return SendRequest(senderId, recipientId, method, bringToFront, true, list);
        }

        /// <summary>
        /// With bringToFront the recipient is selected first, which also loads it. Pages are
        /// searched before parts; an id that maps to a container is not a PageControl, so the
        /// search goes on into the parts. Returns the recipient's OnRequest result, or null when no
        /// PageControl recipient exists.
        /// </summary>
        public object SendRequest(string senderId, string recipientId, string method, bool bringToFront, bool loadPlugin, params object[] list)
        {
            LANDETROLog.LogInfo("Sending request '{2}' from '{0}' to '{1}'", senderId, recipientId, method);
            if (bringToFront)
                SelectPage(recipientId);

            Control recipient = FindPage(recipientId, loadPlugin);
            if ((recipient != null) && (recipient is PageControl))
            {
                return (recipient as PageControl).OnRequest(senderId, method, list);
            }

            recipient = FindPagePart(recipientId, loadPlugin);
            if ((recipient != null) && (recipient is PageControl))
            {
                return (recipient as PageControl).OnRequest(senderId, method, list);
            }

            LANDETROLog.LogInfo("The recipient with the ID {0} was not found", recipientId);
            return null;
        }

        /// <summary>
        /// Delivers only to pages and parts that are already initialized and hold a PageControl, so
        /// no plugin is loaded. Each call is wrapped on its own, so an exception from one recipient
        /// is logged and the others still get the request.
        /// </summary>
        public void BroadcastRequest(string senderId, string method, params object[] list)
        {
            LANDETROLog.LogInfo("Broadcasting request '{0}' from '{1}'...", method, senderId);
            
            //send to pages
            foreach (PageData page in pagesList)
            {
                if (page.IsInitialized)
                {
                    if (page.Control is PageControl)
                    {
                        LANDETROLog.LogInfo("Sending request to {0}", (page.Control as PageControl).ID);
                        try
                        {
                            (page.Control as PageControl).OnRequest(senderId, method, list);
                        } catch (Exception e)
                        {
                            LANDETROLog.LogError(e.Message);
                        }
                    }
                }
            }
            //send to page parts
            foreach (PageData page in pagesParts)
            {
                if (page.IsInitialized && page.Control is PageControl)
                {
                    LANDETROLog.LogInfo("Sending request to {0}",(page.Control as PageControl).ID);
                    try 
                    {
                        (page.Control as PageControl).OnRequest(senderId, method, list);
                    } catch (Exception e)
                    {
                        LANDETROLog.LogError(e.Message);
                    }
                }
            }
            LANDETROLog.LogInfo("Broadcasting done.");
        }

        #endregion

        #endregion


        #region Status and menus
        public void SetStatusBar(string text, int progress, bool marquee)
        {
            mainForm.SetStatus(text, progress, marquee);
        }

        public void SetStatusBarEx(string text, Byte section)
        {
            mainForm.SetStatusEx(text, section);
        }

        public void ShowBottomNoteBar(string text, BottomNoteType type, EventHandler handler)
        {
            mainForm.ShowBottomNoteBar(text, type, handler);
        }

        public void HideBottomNoteBar()
        {
            mainForm.HideBottomNoteBar();
        }

        public void GetBottomNoteBarInfo(out bool Visible, out string Text, out BottomNoteType Type)
        {
            mainForm.GetBottomNoteBarInfo(out Visible, out Text, out Type);
        }

        public void SetSharedObject(string key, object value)
        {
 	        sharedObjects[key] = value;
        }

        /// <summary>
        /// Returns null for a key that was never set, by catching the missing-key exception; a key
        /// stored with a null value also gives null.
        /// </summary>
        public object GetSharedObject(string key)
        {
            try
            {
                return sharedObjects[key];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Searches the main menu by name, including nested items, and acts only on the first
        /// match. That item's owner is used as the parent drop-down, so the item must sit under a
        /// ToolStripMenuItem.
        /// </summary>
        public void SetMenuItemState(string id, bool enabled, bool visible)
        {
            ToolStripItem[] items = mainForm.MainMenuStrip.Items.Find(id, true);
            if (items.Length > 0)
            {
                items[0].Available = visible;
                items[0].Enabled = enabled;
                ToolStripMenuItem parentItem = (items[0] as ToolStripMenuItem).OwnerItem as ToolStripMenuItem;
                //show all separators
                foreach (ToolStripItem item in parentItem.DropDownItems)
                {
                    // Separators hidden by earlier calls are made visible again here, so the check
                    // below starts fresh each time.
                    if (item is ToolStripSeparator)
                        item.Visible = true;
                }
                //avoid two neighbouring separators around the hidden item
                if (!visible)
                {
                    // Example: with items A, sep1, X, sep2, B, hiding X makes sep1 the nearest
                    // available item before it and sep2 the nearest after it. sep1 is then made
                    // unavailable, so only one separator shows between A and B.
                    ToolStripItem previous = null;
                    ToolStripItem next = null;
                    for (int i = parentItem.DropDownItems.IndexOf(items[0]) - 1; i >= 0; i--)
                    {
                        if (parentItem.DropDownItems[i].Available)
                        {
                            previous = parentItem.DropDownItems[i];
                            break;
                        }
                    }
                    for (int i = parentItem.DropDownItems.IndexOf(items[0]) + 1; i < parentItem.DropDownItems.Count; i++)
                    {
                        if (parentItem.DropDownItems[i].Available)
                        {
                            next = parentItem.DropDownItems[i];
                            break;
                        }
                    }
                    // Only the preceding separator is hidden, and only when available items lie on
                    // both sides and both of them are separators.
                    if ((previous != null) && (next != null) && (previous is ToolStripSeparator) && (next is ToolStripSeparator))
                        previous.Available = false;
                }
            }
        }

        public void SetStatusBarSaveImage(bool visible)
        {
            mainForm.SetStatusSaveImage(visible);
        }

        public void RefreshMainFormTitle()
        {
            mainForm.Text = productInformation.Name;
        }

        #endregion

        
        /// <summary>
        /// Returns the initializer passed to Initialize; it is null before Initialize runs.
        /// </summary>
        internal IAppInitializer AppInitializer
        {
            get
            {
                return applicationInitializer;
            }
        }

        #region Main menu
        /// <summary>
        /// Clears the menu first, so a repeated call rebuilds it from the settings instead of
        /// appending. Items are added in configuration order, and a child can attach only to a
        /// parent that was added earlier.
        /// </summary>
        public void BuildMainMenu()
        {
            mainForm.MainMenuStrip.Items.Clear();
            if (settings.Configuration.MenuItems == null)
                return;

            foreach (SettingsConfigurationMenuItem item in settings.Configuration.MenuItems)
            {
                // beginGroup counts only when it is marked as specified and equals 1.
                AddMenuItem(item.id, new MenuActionData(item.action, item.parameters, item.moduleId), item.parent, item.caption,
                    item.beginGroupSpecified && item.beginGroup == 1, item.shortcut);
            }
        }

        /// <summary>
        /// Items whose action type is None get no click handler. The parent is searched for at
        /// every level; if it is not found, a warning is logged and the item is dropped.
        /// </summary>
        private void AddMenuItem(string key, MenuActionData action, string parent, string caption, bool startsGroup, string shortcut)
        {
            LANDETROLog.LogInfo("Adding menu item {0} - {1}...", key, caption);
            ToolStripMenuItem menuItem = new ToolStripMenuItem(caption);
            menuItem.Name = key;
            menuItem.ShortcutKeys = GetMenuItemShortcut(shortcut);
            menuItem.Tag = action;
            if (key == "menuFeedback")
            {
                menuItem.Alignment = ToolStripItemAlignment.Right;
                menuItem.Font = new Font(menuItem.Font, FontStyle.Bold);
            }
            if (action.ActionType != MenuActionType.None)
                menuItem.Click += new EventHandler(menuItem_Click);

            if (String.IsNullOrEmpty(parent))
            {
                mainForm.MainMenuStrip.Items.Add(menuItem);
                LANDETROLog.LogInfo("Menu item added.");
                return;
            }

            ToolStripItem[] parents = mainForm.MainMenuStrip.Items.Find(parent, true);
            if (parents.Length > 0)
            {
                // The separator is added before the item, so the item opens a new group in the
                // parent's drop-down.
                if (startsGroup)
                    AddMenuSeparator(parents[0] as ToolStripMenuItem);
                (parents[0] as ToolStripMenuItem).DropDownItems.Add(menuItem);
                LANDETROLog.LogInfo("Menu item added.");
                return;
            }

            LANDETROLog.LogWarning("Failed to find the parent menu item {0}", parent);
        }

        private void menuItem_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem)
            {
                ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
                // The action reaches the handler through Tag, which AddMenuItem set.
                MenuActionData action = menuItem.Tag as MenuActionData;
                ExecuteAction(action);
            }
        }

        /// <summary>
        /// A parent that is not a ToolStripMenuItem arrives here as null and gets no separator.
        /// </summary>
        private void AddMenuSeparator(ToolStripMenuItem parent)
        {
            ToolStripSeparator separator = new ToolStripSeparator();
            if (parent != null)
                parent.DropDownItems.Add(separator);
        }

        /// <summary>
        /// Parses the text case-insensitively as a Shortcut name and casts the result to Keys,
        /// whose values match; for example, 'ctrls' becomes Ctrl+S. Empty or unparsable text gives
        /// Keys.None.
        /// </summary>
        private Keys GetMenuItemShortcut(string shortcut)
        {
            if (!String.IsNullOrEmpty(shortcut))
            {
                try
                {
                    return (Keys)Enum.Parse(typeof(Shortcut), shortcut, true);
                }
                catch
                {
                }
            }
            return Keys.None;
        }

        /// <summary>
        /// Execute replaces %INSTALLDIR% in the parameters with HomePath, starts the result, and
        /// ignores any failure to start it. Select and Call both send a 'select' request with the
        /// parameters to the module; Select brings the module to the front and Call does not. None
        /// does nothing.
        /// </summary>
        private void ExecuteAction(MenuActionData action)
        {
            switch (action.ActionType)
            {
                case MenuActionType.Exit:
                    mainForm.Close();
                    break;
                case MenuActionType.Execute:
                    try
                    {
                        Process.Start(action.Parameters.Replace("%INSTALLDIR%", productInformation.HomePath));
                    }
                    catch
                    {
                    }
                    break;
                case MenuActionType.Select:
                    SendRequest("mainFramework", action.ModuleId, "select", true, action.Parameters);
                    break;
                case MenuActionType.Call:
                    SendRequest("mainFramework", action.ModuleId, "select", false, action.Parameters);
                    break;
            }
        }
        #endregion
    }
}
