/*
 * Tests RulesConfig's folder tree and per-folder rule storage, and the ScanningProfilesPage
 * actions that change them. The constructor replaces the store file with the shipped
 * RulesConfig.xml. PageHost puts the page in a shown Form and calls its non-public methods and
 * fields by reflection, pumping window messages after each call. TestFramework hands the page a
 * rights policy with one value for "ProcessingRules.Windows"; the tests vary that value to check
 * which actions are allowed. RulesStoreCollection disables parallelization for every class in the
 * "RulesStore" collection, since they all rewrite this one file.
 */
namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using CalvaTro;
    using CalvaTro.UI;
    using CalvaTro.UI.ToolStrips;
    using CommonUtils;
    using ScanningProfiles;
    using selmcrmi.RulesConfig;
    using Xunit;

    /// <summary>
    /// The rule store file and the page's windows: run alone, after the tests that run in parallel.
    /// </summary>
    [CollectionDefinition("RulesStore", DisableParallelization = true)]
    public class RulesStoreCollection
    {
    }

    /// <summary>
    /// The rule store that the scanning profiles page (ScanningProfiles) works on, and the page's own jobs.
    /// </summary>
    [Collection("RulesStore")]
    public class ScanningProfilesTests
    {
        /// <summary>
        /// Also the string key of this root in RulesConfig.RuleFoldersTree.
        /// </summary>
        static readonly Guid WindowsRoot = new Guid("6b2d7e01-0000-4000-8000-000000000001");
        static readonly Guid CustomRules = new Guid("319c2272-4fac-42ef-b19a-3c28d12c128d");

        public ScanningProfilesTests()
        {
            // every test starts from the shipped default set
            Directory.CreateDirectory(selmcrmi.Config.DataFolder);
            // Overwriting, so folders and rules an earlier test added are gone.
            File.Copy(Path.Combine(Home.Built, "Data", "RulesConfig.xml"), StorePath, true);
        }

        static string StorePath
        {
            get { return Path.Combine(selmcrmi.Config.DataFolder, "RulesConfig.xml"); }
        }

        static RuleFolder NewFolder(Guid parent, string name, int priority)
        {
            RuleFolder folder = new RuleFolder { ParentId = parent, Name = name, Priority = priority };
            // Saved at once, so each helper's result is already in the store when the next line
            // reads it.
            RulesConfig.SaveSingleFolder(folder);
            return folder;
        }

        static Rule NewRule(Guid folder, string name, int priority)
        {
            // Enabled is set here; unlike the other fields it is not taken from the parameters.
            Rule rule = new Rule { FolderId = folder, Name = name, Priority = priority, Enabled = true };
            RulesConfig.SaveSingleRule(rule);
            return rule;
        }

        [Fact]
        public void RulesAreKeptPerFolderAndSurviveAReload()
        {
            RuleFolder folder = NewFolder(WindowsRoot, "Logons", 2);
            NewRule(folder.Id, "Failed logon", 1);
            Rule second = NewRule(folder.Id, "Locked account", 4);
            second.Classification = Rule.Classifications.Error;
            second.ActionType = Rule.ActionTypes.UseActionProfile;
            second.NOTTypeMatch = Rule.NOTTypes.NotOn;
            second.Filter.Lines.Add(new Filtering.FilterLine { FieldName = "event id", FieldOperator = Filtering.FieldOperator.Equal, StringValue = "4740" });
            // Saving the same rule again after changing it; the reload below shows it is updated,
            // not duplicated.
            RulesConfig.SaveSingleRule(second);
            NewRule(CustomRules, "Disk full", 7);

            List<Rule> rules = RulesConfig.GetRulesForFolder(folder.Id);
            Assert.Equal(2, rules.Count);
            // The highest priority among the folder's rules (1 and 4) is 4, not the count of 2.
            Assert.Equal(4, RulesConfig.GetMaxRulePriorityForFolder(folder.Id));
            // The windows root holds no rules directly, so the result is 0.
            Assert.Equal(0, RulesConfig.GetMaxRulePriorityForFolder(WindowsRoot));
            // The check ignores case. Passing Guid.Empty excludes no rule.
            Assert.True(RulesConfig.DoesRuleExistInFolder("failed LOGON", Guid.Empty, folder.Id));
            // Passing the rule's own Id excludes it, so a rule keeping its own name is not a
            // duplicate.
            Assert.False(RulesConfig.DoesRuleExistInFolder("Failed logon", rules[0].Id, folder.Id));
            // "Disk full" is in the custom folder, and the check covers only the folder given.
            Assert.False(RulesConfig.DoesRuleExistInFolder("Disk full", Guid.Empty, folder.Id));
            // The full name joins the root's name and the subfolder's with a backslash.
            Assert.Equal("Windows Event Log Rules\\Logons", RulesConfig.GetFullFolderName(folder.Id));
            Assert.NotNull(RulesConfig.GetObjForRule(second.Id));

            // the file read back on its own: the wizard's, the page's and the dialog's names for a value are one value
            RulesConfig stored;
            using (StreamReader reader = new StreamReader(StorePath))
                stored = (RulesConfig)new XmlSerializer(typeof(RulesConfig)).Deserialize(reader);
            Rule read = stored.Rules.Find(r => r.Id == second.Id);
            // The rule was saved as Error, UseActionProfile and NotOn, and reads back as High,
            // ProcessEventsWithProfile and OnlyInNOT.
            Assert.Equal(Rule.Classifications.High, read.Classification);
            Assert.Equal(Rule.ActionTypes.ProcessEventsWithProfile, read.ActionType);
            Assert.Equal(Rule.NOTTypes.OnlyInNOT, read.NOTTypeMatch);
            Assert.Equal("4740", Assert.Single(read.Filter.Lines).StringValue);
            Assert.Contains(stored.Folders, f => f.Id == folder.Id && f.ParentId == WindowsRoot);
        }

        [Fact]
        public void FoldersFormATreeWithUniqueNamesAndDeleteWithTheirRules()
        {
            Dictionary<string, RuleFolder> tree = RulesConfig.RuleFoldersTree;
            // One root for each default folder, each named as a key of MANDATORY_LOG_FORMATS.
            Assert.Equal(RulesConfig.DEFAULT_FOLDERS.Count, tree.Count);
            foreach (RuleFolder root in tree.Values)
                Assert.True(RulesConfig.MANDATORY_LOG_FORMATS.ContainsKey(root.Name));
            RuleFolder windows = tree[WindowsRoot.ToString()];
            Assert.Equal(CustomRules, Assert.Single(windows.SubFolders).Id);

            RuleFolder parent = NewFolder(WindowsRoot, "Servers", RulesConfig.GetMaxPriorityForFolder(windows) + 1);
            // The custom folder holds priority 1, so max + 1 gives 2.
            Assert.Equal(2, parent.Priority);
            RuleFolder child = NewFolder(parent.Id, "Domain controllers", 1);
            Rule inChild = NewRule(child.Id, "Policy change", 1);
            Rule kept = NewRule(CustomRules, "Kept", 1);
            Assert.True(RulesConfig.DoesFolderExist("servers", Guid.Empty));
            // Passing the folder's own Id excludes it from the name check.
            Assert.False(RulesConfig.DoesFolderExist("Servers", parent.Id));

            // Deleting the parent also removes its child folder and the child's rules; rules in
            // other folders stay.
            RulesConfig.DeleteFolder(parent);

            Assert.False(RulesConfig.DoesFolderExist("Domain controllers", Guid.Empty));
            Assert.Empty(RulesConfig.GetRulesForFolder(child.Id));
            Assert.Null(RulesConfig.GetObjForRule(inChild.Id));
            Assert.Single(RulesConfig.GetRulesForFolder(CustomRules));
            // With "Servers" gone, the highest priority under the windows root is back to the
            // custom folder's 1.
            Assert.Equal(1, RulesConfig.GetMaxPriorityForFolder(windows));
        }

        [Fact]
        public void PriorityMovesSwapAFolderAndARuleWithTheirNeighbour()
        {
            // Priority 3 leaves a gap after the custom folder's 1. The move below swaps the two
            // values rather than counting down by one.
            RuleFolder security = NewFolder(WindowsRoot, "Security", 3);
            NewRule(security.Id, "A", 1);
            Rule b = NewRule(security.Id, "B", 2);
            Rule c = NewRule(security.Id, "C", 3);
            using (PageHost host = new PageHost(7))
            {
                host.Call("SelectFolder", security.Id, null);
                // The selected folder moves up: Security takes 1, and the custom folder takes
                // Security's 3.
                host.Call("ChangeFolderPriority", true);
                // Index 2 is rule C. Moving it up swaps it with B, giving C 2 and B 3.
                host.Get<ListView>("lvRules").SelectedIndices.Add(2);
                host.Call("ChangeRulePriority", true);
            }
            Assert.Equal(1, RulesConfig.RuleFoldersTree[WindowsRoot.ToString()].SubFolders.Find(f => f.Id == security.Id).Priority);
            Assert.Equal(3, RulesConfig.RuleFoldersTree[WindowsRoot.ToString()].SubFolders.Find(f => f.Id == CustomRules).Priority);
            List<Rule> rules = RulesConfig.GetRulesForFolder(security.Id);
            Assert.Equal(2, rules.Find(r => r.Id == c.Id).Priority);
            Assert.Equal(3, rules.Find(r => r.Id == b.Id).Priority);
        }

        [Fact]
        public void CreatingNeedsRightsThreeAndDeletingSeven()
        {
            int folders = RulesConfig.RuleFoldersTree[WindowsRoot.ToString()].SubFolders.Count;
            using (PageHost host = new PageHost(1))
            {
                host.Call("SelectFolder", WindowsRoot, null);
                // With rights 1 the folder creation must not happen; the callback closes any form
                // that opens.
                new Ui { Answer = DialogResult.OK }.Run(() => host.Call("CreateFolder"), form => form.Close());
            }
            Assert.Equal(folders, RulesConfig.RuleFoldersTree[WindowsRoot.ToString()].SubFolders.Count);

            using (PageHost host = new PageHost(3))
            {
                host.Call("SelectFolder", WindowsRoot, null);
                host.Call("CreateFolder");
                // Rights 3 can create a folder but not delete it; "New Folder" is still there
                // after the confirmed delete.
                new Ui { Answer = DialogResult.Yes }.Run(() => host.Call("DeleteFolder"), form => form.Close());
            }
            Assert.True(RulesConfig.DoesFolderExist("New Folder", Guid.Empty));

            RuleFolder created = RulesConfig.RuleFoldersTree[WindowsRoot.ToString()].SubFolders.Find(f => f.Name == "New Folder");
            using (PageHost host = new PageHost(7))
            {
                host.Call("SelectFolder", created.Id, null);
                // With rights 7 the same confirmed delete removes the folder.
                new Ui { Answer = DialogResult.Yes }.Run(() => host.Call("DeleteFolder"), form => form.Close());
            }
            Assert.False(RulesConfig.DoesFolderExist("New Folder", Guid.Empty));
        }

        [Fact]
        public void APageOverAnEmptyStoreLoadsWithNoFolder()
        {
            // With no store file the page must still load, showing no folder.
            File.Delete(StorePath);
            using (PageHost host = new PageHost(3))
            {
                Assert.Empty(host.Get<TreeNavigationPanel>("navRuleFolders").Nodes);
                // the load ran to its end: the quick guide got its text
                Assert.NotEmpty(host.Get<CommonUtils.QSDMinimizeButton.QuickGuide>("quickGuide").Title);
            }
        }

        /// <summary>
        /// The page in a shown window, its framework handing out rights for "ProcessingRules.Windows".
        /// </summary>
        internal sealed class PageHost : IDisposable
        {
            readonly Form form = new Form();
            internal readonly ScanningProfilesPage page = new ScanningProfilesPage();

            public PageHost(int rights)
            {
                // the colour scheme is kept per thread; the program's one UI thread gets it when the class loads
                typeof(DisplayInformation).GetMethod("SetScheme", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                // Set before the page is added and shown, so the rights are in place when the page
                // loads.
                page.Framework = new TestFramework(rights);
                page.Dock = DockStyle.Fill;
                form.Controls.Add(page);
                form.Show();
                // Processes the messages queued by Show, so the page's load has run before the
                // constructor returns.
                Application.DoEvents();
            }

            public T Get<T>(string field)
            {
                // An unknown field name makes GetField return null, so GetValue throws
                // NullReferenceException.
                return (T)typeof(ScanningProfilesPage).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
            }

            public void Call(string method, params object[] args)
            {
                // The arguments must match the method's parameters. An exception inside the method
                // reaches the test wrapped in TargetInvocationException.
                typeof(ScanningProfilesPage).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, args);
                Application.DoEvents();
            }

            public void Dispose()
            {
                // Disposing the form also disposes the page in its Controls.
                form.Dispose();
            }
        }

        /// <summary>
        /// The host as the page sees it: the signed-in user's rights under "loginUserRightsPolicy".
        /// </summary>
        sealed class TestFramework : IFramework
        {
            readonly Dictionary<string, object> shared = new Dictionary<string, object>();

            public TestFramework(int rights)
            {
                UserRightsPolicy policy = new UserRightsPolicy();
                policy.Rights.Add(new UserRightsPolicy.Right { Key = "ProcessingRules.Windows", Value = rights });
                // The one shared object present at the start; the page reads its rights from it.
                shared["loginUserRightsPolicy"] = policy;
            }

            /// <summary>
            /// Every member except the shared-object pair does nothing or returns null. The
            /// exception is LoadString, which returns the name it was given.
            /// </summary>
            public ServicesManager ServicesManager { get { return null; } }
            public void SetStatusBar(string text, int progress, bool marquee) { }
            public void SetStatusBarEx(string text, byte section) { }
            public void SetStatusBarSaveImage(bool visible) { }
            public void ShowBottomNoteBar(string text, BottomNoteType type, EventHandler handler) { }
            public void HideBottomNoteBar() { }
            public void GetBottomNoteBarInfo(out bool visible, out string text, out BottomNoteType type) { visible = false; text = null; type = default(BottomNoteType); }
            public void SetSharedObject(string key, object value) { shared[key] = value; }
            /// <summary>
            /// Unknown keys give null instead of throwing.
            /// </summary>
            public object GetSharedObject(string key) { object value; return shared.TryGetValue(key, out value) ? value : null; }
            public object SendRequest(string senderId, string recipientId, string method, bool bringToFront, params object[] list) { return null; }
            public object SendRequest(string senderId, string recipientId, string method, bool bringToFront, bool loadPlugin, params object[] list) { return null; }
            public void BroadcastRequest(string senderId, string method, params object[] list) { }
            public void SelectPage(string id) { }
            public Control FindPage(string id) { return null; }
            public PageControl FindPagePart(string id) { return null; }
            public void SetMenuItemState(string id, bool enabled, bool visible) { }
            public void RefreshMainFormTitle() { }
            public string LoadString(string name) { return name; }
        }
    }
}
