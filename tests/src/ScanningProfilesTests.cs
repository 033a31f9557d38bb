namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;
    using selmcrmi.RulesConfig;
    using Xunit;

    /// <summary>
    /// The rule store that the scanning profiles page (008) works on, and the page's own jobs.
    /// </summary>
    [Collection("RulesStore")]
    public class ScanningProfilesTests
    {
        static readonly Guid WindowsRoot = new Guid("6b2d7e01-0000-4000-8000-000000000001");
        static readonly Guid CustomRules = new Guid("319c2272-4fac-42ef-b19a-3c28d12c128d");

        public ScanningProfilesTests()
        {
            // every test starts from the shipped default set
            Directory.CreateDirectory(selmcrmi.Config.DataFolder);
            File.Copy(Path.Combine(Home.Built, "Data", "RulesConfig.xml"), StorePath, true);
        }

        static string StorePath
        {
            get { return Path.Combine(selmcrmi.Config.DataFolder, "RulesConfig.xml"); }
        }

        static RuleFolder NewFolder(Guid parent, string name, int priority)
        {
            RuleFolder folder = new RuleFolder { ParentId = parent, Name = name, Priority = priority };
            RulesConfig.SaveSingleFolder(folder);
            return folder;
        }

        static Rule NewRule(Guid folder, string name, int priority)
        {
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
            RulesConfig.SaveSingleRule(second);
            NewRule(CustomRules, "Disk full", 7);

            List<Rule> rules = RulesConfig.GetRulesForFolder(folder.Id);
            Assert.Equal(2, rules.Count);
            Assert.Equal(4, RulesConfig.GetMaxRulePriorityForFolder(folder.Id));
            Assert.Equal(0, RulesConfig.GetMaxRulePriorityForFolder(WindowsRoot));
            Assert.True(RulesConfig.DoesRuleExistInFolder("failed LOGON", Guid.Empty, folder.Id));
            Assert.False(RulesConfig.DoesRuleExistInFolder("Failed logon", rules[0].Id, folder.Id));
            Assert.False(RulesConfig.DoesRuleExistInFolder("Disk full", Guid.Empty, folder.Id));
            Assert.Equal("Windows Event Log Rules\\Logons", RulesConfig.GetFullFolderName(folder.Id));
            Assert.NotNull(RulesConfig.GetObjForRule(second.Id));

            // the file read back on its own: the wizard's, the page's and the dialog's names for a value are one value
            RulesConfig stored;
            using (StreamReader reader = new StreamReader(StorePath))
                stored = (RulesConfig)new XmlSerializer(typeof(RulesConfig)).Deserialize(reader);
            Rule read = stored.Rules.Find(r => r.Id == second.Id);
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
            Assert.Equal(RulesConfig.DEFAULT_FOLDERS.Count, tree.Count);
            foreach (RuleFolder root in tree.Values)
                Assert.True(RulesConfig.MANDATORY_LOG_FORMATS.ContainsKey(root.Name));
            RuleFolder windows = tree[WindowsRoot.ToString()];
            Assert.Equal(CustomRules, Assert.Single(windows.SubFolders).Id);

            RuleFolder parent = NewFolder(WindowsRoot, "Servers", RulesConfig.GetMaxPriorityForFolder(windows) + 1);
            Assert.Equal(2, parent.Priority);
            RuleFolder child = NewFolder(parent.Id, "Domain controllers", 1);
            Rule inChild = NewRule(child.Id, "Policy change", 1);
            Rule kept = NewRule(CustomRules, "Kept", 1);
            Assert.True(RulesConfig.DoesFolderExist("servers", Guid.Empty));
            Assert.False(RulesConfig.DoesFolderExist("Servers", parent.Id));

            RulesConfig.DeleteFolder(parent);

            Assert.False(RulesConfig.DoesFolderExist("Domain controllers", Guid.Empty));
            Assert.Empty(RulesConfig.GetRulesForFolder(child.Id));
            Assert.Null(RulesConfig.GetObjForRule(inChild.Id));
            Assert.Single(RulesConfig.GetRulesForFolder(CustomRules));
            Assert.Equal(1, RulesConfig.GetMaxPriorityForFolder(windows));
        }
    }
}
