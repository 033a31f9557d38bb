namespace Tests
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Windows.Forms;
    using CalvaTro;
    using CalvaTro.UI;
    using CommonUtils;
    using Xunit;

    /// <summary>
    /// The product the tests host: its data folder is a temporary one
    /// </summary>
    public class TestProduct : IProductInformation
    {
        public static string Data;
        public static int Build = 1200;

        public string Name { get { return "Test Console"; } }
        public string DataPath { get { return Data; } }
        public string HomePath { get { return Home.Built + Path.DirectorySeparatorChar + "tests"; } }
        public int BuildNumber { get { return Build; } }
        public string AutocheckId { get { return "ESM"; } }
        public string LanguageId { get { return "en"; } }
        public string DownloadLocation { get { return "http://software.updates.example/download"; } }
    }

    /// <summary>
    /// The plugin page of the tests (the only [Page] in this assembly)
    /// </summary>
    [Page]
    public class TestPage : PageControl
    {
        public static string LastRequest;
        public static bool Closed;

        public override object OnRequest(string senderId, string method, params object[] list)
        {
            LastRequest = senderId + " " + method + " " + string.Join(",", list);
            return null;
        }

        public override void OnClose()
        {
            Closed = true;
        }
    }

    /// <summary>
    /// The console's framework: Controller and FrmMain joined as FormApplication joins them, with the
    /// framework configuration of each test. One Controller per process, as in the program.
    /// </summary>
    public class CalvaTroTests : IDisposable
    {
        static readonly Controller controller = new Controller(new TestProduct());
        readonly string data = Path.Combine(Path.GetTempPath(), "calvatro_" + Guid.NewGuid().ToString("N"));
        FrmMain form;

        const string Config = @"<Settings><Configuration>
  <Pages>
    <Module id='idMain' caption='Main' />
    <Module id='idPage' caption='Page' dll='Tests.dll' parent='idMain' />
  </Pages>
  <MenuItems>
    <MenuItem id='menuFile' caption='File' />
    <MenuItem id='menuOpen' caption='Open' parent='menuFile' action='select' moduleId='idPage' parameters='show' shortcut='CtrlO' />
    <MenuItem id='menuExit' caption='Exit' parent='menuFile' action='exit' beginGroup='1' />
    <MenuItem id='menuOrphan' caption='Orphan' parent='nosuchmenu' action='exit' />
  </MenuItems>
</Configuration></Settings>";

        public CalvaTroTests()
        {
            Directory.CreateDirectory(data);
            TestProduct.Data = data;
            form = new FrmMain(controller);
        }

        public void Dispose()
        {
            form.Dispose();
            Directory.Delete(data, true);
        }

        bool Start(string config)
        {
            if (config != null)
                File.WriteAllText(Path.Combine(data, "toolcfg_frameworkConfig.xml"), config);
            ResourceManager resources = new ResourceManager("esmui.Properties.Resources", typeof(esmui.ProductInformation).Assembly);
            if (!controller.Initialize(form, resources, null))
                return false;
            controller.BuildMainMenu();
            form.Show();
            Application.DoEvents();
            return true;
        }

        /// <summary>
        /// Runs the action with the file holding the content, then puts back what it held (or removes it)
        /// </summary>
        static void WithFile(string file, string content, Action action)
        {
            string saved = File.Exists(file) ? File.ReadAllText(file) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
            try
            {
                action();
            }
            finally
            {
                if (saved == null)
                    File.Delete(file);
                else
                    File.WriteAllText(file, saved);
            }
        }

        /// <summary>
        /// The menu item with this id (Mono's Items.Find does not look into drop-downs)
        /// </summary>
        ToolStripMenuItem Menu(string id)
        {
            foreach (ToolStripMenuItem top in form.MainMenuStrip.Items)
                foreach (ToolStripItem item in top.DropDownItems)
                    if (item.Name == id)
                        return (ToolStripMenuItem)item;
            return null;
        }

        /// <summary>
        /// The console's start in an application domain of its own, since it makes its own Controller
        /// and the services of the process
        /// </summary>
        public class InDomain : MarshalByRefObject
        {
            /// <summary>
            /// The size of the main window that a start which sets no size makes
            /// </summary>
            public System.Drawing.Size MainFormSize()
            {
                FormApplication<esmui.ProductInformation> application = new FormApplication<esmui.ProductInformation>();
                application.GetType().GetMethod("CreateMainForm", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(application, null);
                using (Form main = application.MainForm)
                    return main.Size;
            }

            /// <summary>
            /// Is a service disposed when the services are disposed as an IDisposable
            /// </summary>
            public bool DisposesTheServicesAsIDisposable()
            {
                bool disposed = false;
                System.ComponentModel.Component service = new System.ComponentModel.Component();
                service.Disposed += delegate { disposed = true; };
                ServicesManager.Instance.RegisterSingleton(service);
                using ((IDisposable)ServicesManager.Instance)
                {
                }
                return disposed;
            }
        }

        [Fact]
        public void MainWindowKeepsItsDefaultSizeWhenTheStartSetsNoneAndServicesAreDisposable()
        {
            using (Home home = new Home())
                home.In<InDomain>("home", start =>
                {
                    Assert.Equal(form.Size, start.MainFormSize());
                    Assert.True(start.DisposesTheServicesAsIDisposable());
                });
        }

        [Fact]
        public void BuildsPagesAndMenusFromTheConfiguration()
        {
            Assert.True(Start(Config));

            Assert.Equal(new[] { "idMain" }, controller.GetPages().ConvertAll(p => p.ID).ToArray());
            Assert.Equal(new[] { "idPage" }, controller.GetPages("idMain").ConvertAll(p => p.ID).ToArray());
            Assert.IsType<PagesControl>(controller.FindPage("idMain"));
            TestPage page = Assert.IsType<TestPage>(controller.FindPage("idPage"));
            Assert.Equal("idMain", page.MainPageId);

            ToolStripMenuItem file = Assert.IsType<ToolStripMenuItem>(Assert.Single(form.MainMenuStrip.Items));
            Assert.Equal(3, file.DropDownItems.Count);
            Assert.Equal("menuOpen", file.DropDownItems[0].Name);
            Assert.IsType<ToolStripSeparator>(file.DropDownItems[1]);
            Assert.Equal("menuExit", file.DropDownItems[2].Name);
            Assert.Equal(Keys.Control | Keys.O, Menu("menuOpen").ShortcutKeys);
            Assert.Null(Menu("menuOrphan"));
        }

        [Fact]
        public void MenuSelectSendsTheRequestAndExitClosesTheWindow()
        {
            Start(Config);
            TestPage.LastRequest = null;
            TestPage.Closed = false;

            Menu("menuOpen").PerformClick();
            Assert.Equal("mainFramework select show", TestPage.LastRequest);
            Assert.Same(controller.FindPage("idMain"), controller.FindPage("idPage").Parent);

            Menu("menuExit").PerformClick();
            Application.DoEvents();
            Assert.True(TestPage.Closed);
            Assert.False(form.Visible);
        }

        [Fact]
        public void RequestToAMissingRecipientAnswersNull()
        {
            Start(Config);
            Assert.Null(controller.SendRequest("test", "idNoSuchPage", "select", false, "show"));
        }

        [Fact]
        public void BottomNoteKeepsTheStrongerNoteUntilHidden()
        {
            Start(Config);
            bool visible;
            string text;
            BottomNoteType type;

            controller.ShowBottomNoteBar("error", BottomNoteType.Error, null);
            controller.ShowBottomNoteBar("warning", BottomNoteType.Warning, null);
            controller.GetBottomNoteBarInfo(out visible, out text, out type);
            Assert.True(visible);
            Assert.Equal("error", text);
            Assert.Equal(BottomNoteType.Error, type);

            controller.HideBottomNoteBar();
            controller.ShowBottomNoteBar("information", BottomNoteType.Information, null);
            controller.GetBottomNoteBarInfo(out visible, out text, out type);
            Assert.True(visible);
            Assert.Equal("information", text);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<Settings><Configuration><MenuItems /></Configuration></Settings>")]
        public void FailsToInitializeWithoutAUsableConfiguration(string config)
        {
            Assert.False(Start(config));
        }

        [Theory]
        [InlineData(1205, "", true)]
        [InlineData(1200, "", false)]
        [InlineData(1205, "<UpdatePackage><PatchID>1205</PatchID><CumulativePatch>true</CumulativePatch></UpdatePackage>", false)]
        [InlineData(1205, "<UpdatePackage><PatchID>1210</PatchID><CumulativePatch>false</CumulativePatch></UpdatePackage>", true)]
        [InlineData(10000, "<UpdatePackage><PatchID>9999</PatchID><CumulativePatch>true</CumulativePatch></UpdatePackage>", true)]
        [InlineData(10000, "<UpdatePackage><PatchID>10000</PatchID><CumulativePatch>true</CumulativePatch></UpdatePackage>" +
            "<UpdatePackage><PatchID>9999</PatchID><CumulativePatch>true</CumulativePatch></UpdatePackage>", false)]
        public void OffersANewerBuildOnlyAboveTheInstalledBuildAndCumulativePatches(int served, string history, bool offered)
        {
            Start(Config);
            WithFile(UpdaterLib.Configuration.UpdateHistoryFilePath, "<UpdateHistory>" + history + "</UpdateHistory>", () =>
            {
                // the reply of the update server, as CheckForUpdatesService hands it on
                typeof(FrmMain).GetField("productInformation", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, new TestProduct());
                typeof(FrmMain).GetMethod("checkForUpdatesService_BuildData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { served, null });
            });

            bool visible;
            string text;
            BottomNoteType type;
            controller.GetBottomNoteBarInfo(out visible, out text, out type);
            Assert.Equal(offered, visible);
        }

        [Fact]
        public void TheStartHandsTheSignedInUsersRightsToThePages()
        {
            Start(Config);
            WithFile(selmcrmi.UsersSettings.UsersManager.UsersFilePath, "<Users><User><Id>7</Id><Name>" + Environment.UserName +
                "</Name><Rights><Right key='Options.AutoUpdate' value='3' /></Rights></User></Users>",
                () => new esmui.AppInitializer().RunInitialization(controller));

            UserRightsPolicy rights = (UserRightsPolicy)controller.GetSharedObject("loginUserRightsPolicy");
            Assert.Equal(3, rights.GetRightPolicy("Options.AutoUpdate"));
            Assert.Equal(0, rights.GetRightPolicy("ProcessingRules.Windows"));
        }
    }
}
