namespace ScanningProfiles.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The page's strings and images (Resources.resx).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("ScanningProfiles.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        private static Bitmap Image(string name)
        {
            return (Bitmap)ResourceManager.GetObject(name, resourceCulture);
        }

        internal static string ActionIgnoreEvents { get { return ResourceManager.GetString("ActionIgnoreEvents", resourceCulture); } }
        internal static string ActionProfile { get { return ResourceManager.GetString("ActionProfile", resourceCulture); } }
        internal static string ActionUseDefaults { get { return ResourceManager.GetString("ActionUseDefaults", resourceCulture); } }
        internal static string AuditChangeFolderPriority { get { return ResourceManager.GetString("AuditChangeFolderPriority", resourceCulture); } }
        internal static string AuditChangeRulePriority { get { return ResourceManager.GetString("AuditChangeRulePriority", resourceCulture); } }
        internal static string AuditCreateFolder { get { return ResourceManager.GetString("AuditCreateFolder", resourceCulture); } }
        internal static string AuditCreateRule { get { return ResourceManager.GetString("AuditCreateRule", resourceCulture); } }
        internal static string AuditCreateRuleSet { get { return ResourceManager.GetString("AuditCreateRuleSet", resourceCulture); } }
        internal static string AuditDeleteFolder { get { return ResourceManager.GetString("AuditDeleteFolder", resourceCulture); } }
        internal static string AuditDeleteRule { get { return ResourceManager.GetString("AuditDeleteRule", resourceCulture); } }
        internal static string AuditMoveRule { get { return ResourceManager.GetString("AuditMoveRule", resourceCulture); } }
        internal static string AuditRenameRuleSet { get { return ResourceManager.GetString("AuditRenameRuleSet", resourceCulture); } }
        internal static string AuditStateChangedRule { get { return ResourceManager.GetString("AuditStateChangedRule", resourceCulture); } }
        internal static string AuditUpdateRule { get { return ResourceManager.GetString("AuditUpdateRule", resourceCulture); } }
        internal static string AuditUpdateRuleSet { get { return ResourceManager.GetString("AuditUpdateRuleSet", resourceCulture); } }
        internal static string DeleteFolderQuestion { get { return ResourceManager.GetString("DeleteFolderQuestion", resourceCulture); } }
        internal static string DeleteRuleQuestion { get { return ResourceManager.GetString("DeleteRuleQuestion", resourceCulture); } }
        internal static string Disabled { get { return ResourceManager.GetString("Disabled", resourceCulture); } }
        internal static string Enabled { get { return ResourceManager.GetString("Enabled", resourceCulture); } }
        internal static string Equal { get { return ResourceManager.GetString("Equal", resourceCulture); } }
        internal static string FindSourceAllFolders { get { return ResourceManager.GetString("FindSourceAllFolders", resourceCulture); } }
        internal static string FindSourceCurrentFolder { get { return ResourceManager.GetString("FindSourceCurrentFolder", resourceCulture); } }
        internal static string GreaterThan { get { return ResourceManager.GetString("GreaterThan", resourceCulture); } }
        internal static string ImportanceCritical { get { return ResourceManager.GetString("ImportanceCritical", resourceCulture); } }
        internal static string ImportanceHigh { get { return ResourceManager.GetString("ImportanceHigh", resourceCulture); } }
        internal static string ImportanceLow { get { return ResourceManager.GetString("ImportanceLow", resourceCulture); } }
        internal static string ImportanceMedium { get { return ResourceManager.GetString("ImportanceMedium", resourceCulture); } }
        internal static string ImportanceNoise { get { return ResourceManager.GetString("ImportanceNoise", resourceCulture); } }
        internal static string InvalidFolderName { get { return ResourceManager.GetString("InvalidFolderName", resourceCulture); } }
        internal static string LessThan { get { return ResourceManager.GetString("LessThan", resourceCulture); } }
        internal static string NewFolderName { get { return ResourceManager.GetString("NewFolderName", resourceCulture); } }
        internal static string NewProfile { get { return ResourceManager.GetString("NewProfile", resourceCulture); } }
        internal static string NotEnoughRights { get { return ResourceManager.GetString("NotEnoughRights", resourceCulture); } }
        internal static string OperatorContains { get { return ResourceManager.GetString("OperatorContains", resourceCulture); } }
        internal static string OperatorEqual { get { return ResourceManager.GetString("OperatorEqual", resourceCulture); } }
        internal static string OperatorLike { get { return ResourceManager.GetString("OperatorLike", resourceCulture); } }
        internal static string OperatorNotContains { get { return ResourceManager.GetString("OperatorNotContains", resourceCulture); } }
        internal static string OperatorNotEqual { get { return ResourceManager.GetString("OperatorNotEqual", resourceCulture); } }
        internal static string ProcessingRules { get { return ResourceManager.GetString("ProcessingRules", resourceCulture); } }
        internal static string ProfileExists { get { return ResourceManager.GetString("ProfileExists", resourceCulture); } }
        internal static string Properties { get { return ResourceManager.GetString("Properties", resourceCulture); } }
        internal static string QuickGuideDescription { get { return ResourceManager.GetString("QuickGuideDescription", resourceCulture); } }
        internal static string QuickGuideTitle { get { return ResourceManager.GetString("QuickGuideTitle", resourceCulture); } }
        internal static string RuleNameFromEvent { get { return ResourceManager.GetString("RuleNameFromEvent", resourceCulture); } }
        internal static string RuleNotFound { get { return ResourceManager.GetString("RuleNotFound", resourceCulture); } }
        internal static string RulesCount { get { return ResourceManager.GetString("RulesCount", resourceCulture); } }
        internal static string RulesListEmpty { get { return ResourceManager.GetString("RulesListEmpty", resourceCulture); } }
        internal static string ValueInSet { get { return ResourceManager.GetString("ValueInSet", resourceCulture); } }
        internal static string ValueNotInSet { get { return ResourceManager.GetString("ValueNotInSet", resourceCulture); } }

        internal static Bitmap AddRule { get { return Image("AddRule"); } }
        internal static Bitmap Find_icon16 { get { return Image("Find_icon16"); } }
        internal static Bitmap deleteMS { get { return Image("deleteMS"); } }
        internal static Bitmap disable { get { return Image("disable"); } }
        internal static Bitmap disable_all { get { return Image("disable_all"); } }
        internal static Bitmap edit { get { return Image("edit"); } }
        internal static Bitmap enable_all { get { return Image("enable_all"); } }
        internal static Bitmap enable_icon { get { return Image("enable_icon"); } }
        internal static Bitmap icoFolder { get { return Image("icoFolder"); } }
        internal static Bitmap newfolder { get { return Image("newfolder"); } }
        internal static Bitmap priority_decrease { get { return Image("priority_decrease"); } }
        internal static Bitmap priority_increase { get { return Image("priority_increase"); } }
        internal static Bitmap propertiesMS { get { return Image("propertiesMS"); } }
        internal static string AuditCreateActionProfile { get { return ResourceManager.GetString("AuditCreateActionProfile", resourceCulture); } }
        internal static string AuditCreateCustomLog { get { return ResourceManager.GetString("AuditCreateCustomLog", resourceCulture); } }
        internal static string AuditUpdateActionProfile { get { return ResourceManager.GetString("AuditUpdateActionProfile", resourceCulture); } }
        internal static string InvalidBrackets { get { return ResourceManager.GetString("InvalidBrackets", resourceCulture); } }
        internal static string InvalidProfileSelection { get { return ResourceManager.GetString("InvalidProfileSelection", resourceCulture); } }
        internal static string InvalidRuleName { get { return ResourceManager.GetString("InvalidRuleName", resourceCulture); } }
        internal static string InvalidThresholdIntervalRules { get { return ResourceManager.GetString("InvalidThresholdIntervalRules", resourceCulture); } }
        internal static string InvalidThresholdIntervals { get { return ResourceManager.GetString("InvalidThresholdIntervals", resourceCulture); } }
        internal static string InvalidThresholdOccRules { get { return ResourceManager.GetString("InvalidThresholdOccRules", resourceCulture); } }
        internal static string InvalidThresholdOccurances { get { return ResourceManager.GetString("InvalidThresholdOccurances", resourceCulture); } }
        internal static string Mode1Desciption { get { return ResourceManager.GetString("Mode1Desciption", resourceCulture); } }
        internal static string Mode2Desciption { get { return ResourceManager.GetString("Mode2Desciption", resourceCulture); } }
        internal static string NewActionProfile { get { return ResourceManager.GetString("NewActionProfile", resourceCulture); } }
        internal static string NoFiltersConfigured { get { return ResourceManager.GetString("NoFiltersConfigured", resourceCulture); } }
        internal static string NoLogsConfigured { get { return ResourceManager.GetString("NoLogsConfigured", resourceCulture); } }
        internal static string RuleExists { get { return ResourceManager.GetString("RuleExists", resourceCulture); } }
        internal static string RuleName { get { return ResourceManager.GetString("RuleName", resourceCulture); } }
        internal static Bitmap ieframe48 { get { return Image("ieframe48"); } }
        internal static Bitmap profile32 { get { return Image("profile32"); } }
    }
}
