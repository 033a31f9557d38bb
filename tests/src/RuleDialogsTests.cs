/*
 * Drives the rule wizard, the rule properties dialog and the action profile store through real
 * Windows Forms, then reads the store back to see what was saved. The constructor overwrites
 * ActionProfiles.xml, RulesConfig.xml and LogTables.xml in the data folder with the copies in the
 * built home's Data folder. Dialogs are opened either through a ScanningProfilesTests.PageHost
 * given a rights value, or directly on a Rule object. Every change ends up in RulesConfig.xml. The
 * class is in the "RulesStore" collection, whose definition disables parallelization, so it never
 * runs alongside ScanningProfilesTests, which rewrites the same file.
 */
namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using CommonUtils.Wizard;
    using DLibCommon.Interfaces;
    using DLibCommon.Row;
    using DLibConnector;
    using Filtering;
    using ScanningProfiles;
    using ScanningProfiles.Wizards;
    using selmcrmi.ProfilesSettings;
    using selmcrmi.RulesConfig;
    using Xunit;
    using static Ui;

    /// <summary>
    /// The rule dialogs of the scanning profiles page (ScanningProfiles) and the action profiles store.
    /// </summary>
    [Collection("RulesStore")]
    public class RuleDialogsTests
    {
        /// <summary>
        /// The same folder that ScanningProfilesTests expects to be the one subfolder of the
        /// windows root in the shipped file.
        /// </summary>
        static readonly Guid CustomRules = new Guid("319c2272-4fac-42ef-b19a-3c28d12c128d");

        public RuleDialogsTests()
        {
            // every test starts from the shipped data
            Directory.CreateDirectory(selmcrmi.Config.DataFolder);
            // Overwriting, so edits an earlier test made to these files are replaced.
            foreach (string file in new[] { "ActionProfiles.xml", "RulesConfig.xml", "LogTables.xml" })
                File.Copy(Path.Combine(Home.Built, "Data", file), Path.Combine(selmcrmi.Config.DataFolder, file), true);
        }

        static void Click(Control parent, string name)
        {
            Find<Button>(parent, name).PerformClick();
        }

        static Rule StoredRule(Guid folder, string name)
        {
            // List.Find returns null when no rule has exactly this name. This comparison is
            // case-sensitive, unlike the store's own name checks.
            return RulesConfig.GetRulesForFolder(folder).Find(r => r.Name == name);
        }

        [Fact]
        public void ActionProfileIsStoredAndReadBackByIdAndByName()
        {
            ActionProfile profile = new ActionProfile { Name = "Mail admins", SendEmailNotification = true, RunFile = true, RunFilePath = "/bin/true" };
            profile.EmailNotificationUsers.Add(Guid.NewGuid());
            // The store assigns the Id; the assert below checks it is no longer Guid.Empty.
            ProfilesManager.AddActionProfile(profile);
            Assert.NotEqual(Guid.Empty, profile.Id);

            // The lookup ignores case: "mail ADMINS" finds "Mail admins".
            ActionProfile byName = ProfilesManager.GetActionProfileByName("mail ADMINS");
            Assert.Equal(profile.Id, byName.Id);
            // Archive was never set, so it must read back false while the two flags that were set
            // read true.
            Assert.True(byName.SendEmailNotification && byName.RunFile && !byName.Archive);
            Assert.Equal(profile.EmailNotificationUsers, byName.EmailNotificationUsers);

            byName.Name = "Mail the admins";
            byName.Archive = true;
            ProfilesManager.UpdateActionProfile(byName);
            ActionProfile byId = ProfilesManager.GetActionProfileById(profile.Id);
            Assert.Equal("Mail the admins", byId.Name);
            Assert.True(byId.Archive);
            // After the rename, the old name finds nothing.
            Assert.Null(ProfilesManager.GetActionProfileByName("Mail admins"));
            // The expected 2 is this profile plus what the copied ActionProfiles.xml already
            // holds.
            Assert.Equal(2, ProfilesManager.GetActionProfiles().Count);
            // Updating an Id the store does not hold is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => ProfilesManager.UpdateActionProfile(new ActionProfile { Id = Guid.NewGuid() }));
        }

        [Fact]
        public void WizardSavesTheRuleWithItsLogsConditionsAndANewActionProfile()
        {
            // Saved with priority 4, so the new rule's final priority of 2 shows the folder's
            // priorities were renumbered before it was placed.
            RulesConfig.SaveSingleRule(new Rule { FolderId = CustomRules, Name = "Older", Priority = 4 });
            int stayedOn = -1;
            Ui ui = new Ui { Answer = DialogResult.No };
            // Rights 3, the level the other class's test shows is needed for creating.
            using (ScanningProfilesTests.PageHost host = new ScanningProfilesTests.PageHost(3))
            ui.Run(() =>
            {
                host.Call("SelectFolder", CustomRules, null);
                // RuleFoldersTree is keyed by the root's Guid as a string; SubFolders[0] is the
                // custom rules folder selected above.
                host.Call("CreateRule", RulesConfig.RuleFoldersTree["6b2d7e01-0000-4000-8000-000000000001"].SubFolders[0]);
            }, form =>
            {
                // One callback serves both forms. The action profile dialog opens when the
                // wizard's "<new action profile>" item is picked, and it is filled and accepted
                // here before the wizard goes on.
                DEditActionProfile profile = form as DEditActionProfile;
                if (profile != null)
                {
                    Find<TextBox>(profile, "edName").Text = "Mail on lockout";
                    profile.actionsControl.Archive = true;
                    profile.actionsControl.SendEmail = true;
                    ((Button)profile.AcceptButton).PerformClick();
                    return;
                }
                Wizard steps = Find<Wizard>(form, "wizard");
                Find<TextBox>(form, "edName").Text = "Account locked";
                steps.Next();                                   // to the log formats: windows, fixed
                steps.Next();                                   // to the logs
                Find<TreeView>(form, "logsCheckTreeView").Nodes[0].Nodes["Security"].Checked = true;
                steps.Next();                                   // to the conditions
                steps.Next();                                   // none: asked, answered No
                // 3 means the conditions page (name 0, formats 1, logs 2, conditions 3) is still
                // showing, so declining the question kept the wizard from moving on.
                stayedOn = steps.Pages.FindIndex(page => page.Visible);
                Control editor = Find<Control>(form, "queryRestrictionsEditor");
                Click(editor, "btnAdd");
                // Only the value column is set; the "event id" field and Equal operator asserted
                // later come from the new row as added.
                Find<DataGridView>(editor, "grid").Rows[0].Cells[3].Value = "4740";
                steps.Next();                                   // to the classification
                steps.Next();                                   // to the actions
                Find<RadioButton>(form, "rbUseActionProfile").Checked = true;
                ComboBox profiles = Find<ComboBox>(form, "cbActionProfile");
                profiles.SelectedIndex = profiles.Items.Count - 1;   // <new action profile>
                steps.Next();                                   // to the finish page
                steps.Next();                                   // finish
            });

            // The wizard stayed on the conditions page.
            Assert.Equal(3, stayedOn);
            Assert.Single(ui.Messages);
            Rule saved = StoredRule(CustomRules, "Account locked");
            // Formats were never changed in the wizard, yet only "windows" is stored.
            Assert.Equal(new[] { "windows" }, saved.LogFormats);
            Assert.Equal(new[] { "Security" }, saved.LogNames);
            FilterLine line = Assert.Single(saved.Filter.Lines);
            Assert.Equal("event id", line.FieldName);
            Assert.Equal(FieldOperator.Equal, line.FieldOperator);
            Assert.Equal("4740", line.StringValue);
            Assert.Equal(Rule.ActionTypes.Profile, saved.ActionType);
            ActionProfile created = ProfilesManager.GetActionProfileById(saved.ActionProfileId);
            Assert.Equal("Mail on lockout", created.Name);
            // RunFile was not ticked in the new profile, so it must stay false.
            Assert.True(created.Archive && created.SendEmailNotification && !created.RunFile);
            Assert.True(saved.Enabled);
            Assert.Equal(2, saved.Priority);                    // after Older, renumbered when the folder opened
        }

        [Fact]
        public void RulePropertiesRefuseDuplicateNamesUnbalancedBracketsAndThresholdsOutOfRange()
        {
            RulesConfig.SaveSingleRule(new Rule { FolderId = CustomRules, Name = "Existing", Priority = 1 });
            // The target already has a condition line, and ActionType Default, so it can be edited
            // in place.
            Rule rule = new Rule { FolderId = CustomRules, Name = "Target", Priority = 2, ActionType = Rule.ActionTypes.Default };
            rule.LogFormats.Add("windows");
            rule.Filter.Lines.Add(new FilterLine { FieldName = "event id", StringValue = "4625" });
            RulesConfig.SaveSingleRule(rule);

            DRuleProperties dlg = new DRuleProperties();
            // Called before Initialize, on the dialog before it is shown.
            dlg.ResetMandatoryFormat();
            dlg.Initialize(false, false, rule);
            Ui ui = new Ui();
            List<string> tabs = new List<string>();
            // The callback fills the dialog three times with one fault each, pressing OK after
            // each, and records which tab is selected after the first two refusals.
            DialogResult result = ui.Show(dlg, form =>
            {
                TabControl tabProperties = Find<TabControl>(form, "tabProperties");
                Button ok = (Button)form.AcceptButton;
                // "existing" differs from the stored "Existing" only in case; the duplicate check
                // still refuses it and shows the General tab.
                Find<TextBox>(form, "edName").Text = "existing";
                ok.PerformClick();
                tabs.Add(tabProperties.SelectedTab.Name);
                Find<TextBox>(form, "edName").Text = "Target renamed";

                Find<ComboBox>(form, "cbModeThreshold").SelectedIndex = 1;   // per event: 2..1000 occurrences
                // 1 is below the 2..1000 range of the per-event mode, so OK is refused and the
                // Threshold tab is shown.
                Find<TextBox>(form, "edThresholdOccurences").Text = "1";
                ok.PerformClick();
                tabs.Add(tabProperties.SelectedTab.Name);
                Find<TextBox>(form, "edThresholdOccurences").Text = "5";

                DataGridView grid = Find<DataGridView>(form, "grid");
                grid.Rows[0].Cells[0].Value = "1";                           // "(" with no ")"
                ok.PerformClick();
                // Cells[4] takes the closing bracket count; with the brackets balanced, this OK is
                // accepted and the dialog returns OK.
                grid.Rows[0].Cells[4].Value = "1";
                ok.PerformClick();
            });

            Assert.Equal(DialogResult.OK, result);
            // Three refusals, one for each fault, in the order they were made.
            Assert.Equal(3, ui.Messages.Count);
            Assert.Contains("exists", ui.Messages[0]);
            Assert.Contains("occurrences", ui.Messages[1]);
            Assert.Contains("brackets", ui.Messages[2]);
            // Only two tabs are recorded: the bracket refusal is not followed by a tab check.
            Assert.Equal(new[] { "tabPageGeneral", "tabPageThreshold" }, tabs);
            // The dialog writes its results into the Rule object it was given.
            Assert.Equal("Target renamed", rule.Name);
            Assert.True(rule.ThresholdEnabled);
            // Combo index 1 is stored as ThresholdMode 0.
            Assert.Equal(0, rule.ThresholdMode);
            Assert.Equal(5, rule.ThresholdOccurences);
            // The interval was never set in the dialog; 60 is what it holds after this edit.
            Assert.Equal(60, rule.ThresholdInterval);
            Assert.Equal(1, rule.Filter.Lines[0].OpenedBracketsCount);
            Assert.Equal(1, rule.Filter.Lines[0].ClosedBracketsCount);
        }

        [Fact]
        public void AddingAConditionKeepsTheBracketsOfTheFirstLine()
        {
            Rule rule = new Rule { FolderId = CustomRules, Name = "Grouped", Priority = 1 };
            rule.LogFormats.Add("windows");
            // The first line carries one opening and one closing bracket; adding a line must not
            // move them.
            rule.Filter.Lines.Add(new FilterLine { FieldName = "event id", StringValue = "4625", OpenedBracketsCount = 1, ClosedBracketsCount = 1 });
            RulesConfig.SaveSingleRule(rule);
            Ui ui = new Ui();
            using (ScanningProfilesTests.PageHost host = new ScanningProfilesTests.PageHost(3))
                ui.Run(() => host.page.OnRequest("idWinBrowser", "editRule", rule), form =>
                {
                    Find<TabControl>(form, "tabProperties").SelectedTab = Find<TabPage>(form, "tabPageConditions");
                    // Adds a second condition line to the grid.
                    Click(form, "btnAdd");
                    ((Button)form.AcceptButton).Focus();        // leaves the grid
                    ((Button)form.AcceptButton).PerformClick();
                    form.Close();                               // refused: stays open
                });

            // No message was raised.
            Assert.Empty(ui.Messages);
            // Read from the store after the dialog closed; the first line's brackets are still 1
            // and 1.
            FilterLine first = StoredRule(CustomRules, "Grouped").Filter.Lines[0];
            Assert.Equal(1, first.OpenedBracketsCount);
            Assert.Equal(1, first.ClosedBracketsCount);
        }

        [Fact]
        public void CreateRuleRequestMakesARuleForTheEventAndEditRuleOpensItInItsFolder()
        {
            // A database in a fresh temp folder gives the request a real row; the finally block
            // removes the folder.
            string folder = Path.Combine(Path.GetTempPath(), "dlib_" + Guid.NewGuid().ToString("N"));
            try
            {
                IDTable events = DLibAPI.DBaseOpen(new DConnectionInfo { Path = folder, Name = "events" }).GetTable("events");
                DRow row = events.NewRow();
                row.SetValue("log format", "windows");
                row.SetValue("log name", "Security");
                // The event id is stored as a number; the rule's condition line holds it as the
                // text "4625".
                row.SetValue("event id", 4625);
                Ui ui = new Ui();
                // right 1: the dialog opens read-only; its OK gives the rights message and saves nothing
                using (ScanningProfilesTests.PageHost host = new ScanningProfilesTests.PageHost(1))
                    ui.Run(() => host.page.OnRequest("idWinBrowser", "createRule", row), form => ((Button)form.AcceptButton).PerformClick());
                // Exactly one message, and it mentions rights.
                Assert.Contains("rights", Assert.Single(ui.Messages));
                Assert.Empty(RulesConfig.GetRulesForFolder(CustomRules));
                // Cleared so the later empty check covers only the runs with rights 3.
                ui.Messages.Clear();
                using (ScanningProfilesTests.PageHost host = new ScanningProfilesTests.PageHost(3))
                {
                    ui.Run(() => host.page.OnRequest("idWinBrowser", "createRule", row), form => ((Button)form.AcceptButton).PerformClick());
                    // The request itself chose the custom rules folder and named the rule from the
                    // id and log name; no folder was selected first.
                    Rule made = StoredRule(CustomRules, "Event 4625 in Security");
                    Assert.Equal(Rule.Classifications.High, made.Classification);
                    Assert.Equal(Rule.ActionTypes.ProcessEventsWithDefaultActions, made.ActionType);
                    Assert.True(made.Enabled && !made.ThresholdEnabled);
                    Assert.Equal(new[] { "windows" }, made.LogFormats);
                    Assert.Equal(new[] { "Security" }, made.LogNames);
                    FilterLine line = Assert.Single(made.Filter.Lines);
                    Assert.Equal("event id", line.FieldName);
                    Assert.Equal("4625", line.StringValue);
                    // Accepting the dialog saved one rule, not a copy per step.
                    Assert.Single(RulesConfig.GetRulesForFolder(CustomRules));

                    // a syslog rule edited on request while a windows folder is selected keeps its format
                    Rule syslog = new Rule { FolderId = new Guid("6b2d7e01-0000-4000-8000-000000000002"), Name = "Kernel", Priority = 1 };
                    syslog.LogFormats.Add("syslog");
                    syslog.Filter.Lines.Add(new FilterLine { FieldName = "message", StringValue = "panic" });
                    RulesConfig.SaveSingleRule(syslog);
                    ui.Run(() => host.page.OnRequest("idWinBrowser", "editRule", syslog), form =>
                    {
                        Find<TextBox>(form, "edDescription").Text = "kernel panics";
                        ((Button)form.AcceptButton).PerformClick();
                    });
                }
                Assert.Empty(ui.Messages);
                Rule edited = StoredRule(new Guid("6b2d7e01-0000-4000-8000-000000000002"), "Kernel");
                Assert.Equal("kernel panics", edited.Description);
                // The syslog format survived the edit.
                Assert.Equal(new[] { "syslog" }, edited.LogFormats);
            }
            finally
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
