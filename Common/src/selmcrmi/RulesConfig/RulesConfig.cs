namespace selmcrmi.RulesConfig
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;
    using MiscUtils.Object;
    using selmcrmi.ESMSettings.Data;

    /// <summary>
    /// The store of the rule folders and event processing rules, kept in Data\RulesConfig.xml.
    /// Every call reads the file, so all programs that use the rules see the last saved state.
    /// </summary>
    public class RulesConfig
    {
        #region -= FOLDERS THE PROGRAMS NAME =-

        /// <summary>
        /// Name of a folder showing the rules of all folders; no such folder is shipped
        /// </summary>
        public const string FOLDER_ALL = "All Rules";

        /// <summary>
        /// The root folders, one per log format
        /// </summary>
        public static readonly Dictionary<string, string> MANDATORY_LOG_FORMATS = new Dictionary<string, string>
        {
            { "Windows Event Log Rules", "windows" },
            { "Syslog Rules", "syslog" },
            { "Text Log Rules", "text" },
            { "SQL Server Rules", "sql" },
            { "SNMP Trap Rules", "snmp" },
            { "Oracle Rules", "oracle" },
            { "Monitoring Rules", "monitoring" }
        };

        public static readonly List<string> DEFAULT_FOLDERS = new List<string>(MANDATORY_LOG_FORMATS.Keys);

        /// <summary>
        /// Folders that cannot be renamed, edited or deleted: the default folders and the custom rules folder
        /// </summary>
        public static readonly List<string> LOCKED_FOLDERS = new List<string>(DEFAULT_FOLDERS) { "Custom Rules" };

        #endregion

        #region -= FILE =-

        private static readonly object _lock = new object();

        [XmlArrayItem("Folder")]
        public List<RuleFolder> Folders = new List<RuleFolder>();

        [XmlArrayItem("Rule")]
        public List<Rule> Rules = new List<Rule>();

        [XmlArrayItem("Obj")]
        public List<DObj> Objs = new List<DObj>();

        private static string FilePath
        {
            get { return Path.Combine(Config.DataFolder, "RulesConfig.xml"); }
        }

        private static RulesConfig Load()
        {
            lock (_lock)
            {
                return ObjectUtils.ObjectFromXMLFileOrNew<RulesConfig>(FilePath);
            }
        }

        private void Save()
        {
            lock (_lock)
                ObjectUtils.ObjectToXMLFile(FilePath, this);
        }

        private RuleFolder FindFolder(Guid id)
        {
            return Folders.Find(delegate(RuleFolder f) { return f.Id == id; });
        }

        /// <summary>
        /// Adds the item or replaces the stored one with its id, stamps its time and saves the file.
        /// </summary>
        private void Put<T>(List<T> list, T item, Guid id, Predicate<T> sameId)
        {
            int index = list.FindIndex(sameId);
            if (index < 0)
                list.Add(item);
            else
                list[index] = item;
            Touch(id);
            Save();
        }

        private void Touch(Guid id)
        {
            DObj obj = Objs.Find(delegate(DObj o) { return o.Id == id; });
            if (obj == null)
            {
                obj = new DObj();
                obj.Id = id;
                Objs.Add(obj);
            }
            obj.LastModTime = DateTime.UtcNow;
        }

        private static DObj GetObj(Guid id)
        {
            return Load().Objs.Find(delegate(DObj o) { return o.Id == id; });
        }

        private static bool SameName(string x, string y)
        {
            return string.Compare(x.Trim(), y.Trim(), StringComparison.OrdinalIgnoreCase) == 0;
        }

        #endregion

        #region -= FOLDERS =-

        /// <summary>
        /// The root folders by id, each with its sub folders filled in.
        /// </summary>
        public static Dictionary<string, RuleFolder> RuleFoldersTree
        {
            get
            {
                RulesConfig config = Load();
                Dictionary<string, RuleFolder> roots = new Dictionary<string, RuleFolder>();
                foreach (RuleFolder folder in config.Folders)
                {
                    RuleFolder parent = config.FindFolder(folder.ParentId);
                    if (parent != null)
                        parent.SubFolders.Add(folder);
                    else
                        roots.Add(folder.Id.ToString(), folder);
                }
                return roots;
            }
        }

        /// <summary>
        /// Adds the folder, or replaces the stored one with the same id.
        /// </summary>
        public static void SaveSingleFolder(RuleFolder folder)
        {
            RulesConfig config = Load();
            config.Put(config.Folders, folder, folder.Id, delegate(RuleFolder f) { return f.Id == folder.Id; });
        }

        /// <summary>
        /// Deletes the folder with its sub folders and all their rules.
        /// </summary>
        public static void DeleteFolder(RuleFolder folder)
        {
            RulesConfig config = Load();
            List<Guid> ids = new List<Guid>();
            ids.Add(folder.Id);
            for (int i = 0; i < ids.Count; i++)
            {
                foreach (RuleFolder child in config.Folders)
                    if (child.ParentId == ids[i])
                        ids.Add(child.Id);
            }
            foreach (Rule rule in config.Rules)
                if (ids.Contains(rule.FolderId))
                    ids.Add(rule.Id);
            config.Folders.RemoveAll(delegate(RuleFolder f) { return ids.Contains(f.Id); });
            config.Rules.RemoveAll(delegate(Rule r) { return ids.Contains(r.Id); });
            config.Objs.RemoveAll(delegate(DObj o) { return ids.Contains(o.Id); });
            config.Save();
        }

        /// <summary>
        /// The path of the folder from its root, e.g. "Windows Event Log Rules\Custom Rules".
        /// </summary>
        public static string GetFullFolderName(Guid folderId)
        {
            RulesConfig config = Load();
            string name = "";
            for (RuleFolder folder = config.FindFolder(folderId); folder != null; folder = config.FindFolder(folder.ParentId))
                name = name.Length == 0 ? folder.Name : folder.Name + "\\" + name;
            return name;
        }

        /// <summary>
        /// The highest priority among the sub folders of the parent; 0 when it has none.
        /// </summary>
        public static int GetMaxPriorityForFolder(RuleFolder parent)
        {
            int max = 0;
            foreach (RuleFolder folder in Load().Folders)
                if (folder.ParentId == parent.Id && folder.Priority > max)
                    max = folder.Priority;
            return max;
        }

        /// <summary>
        /// Is there a folder with this name, other than the one with skipId?
        /// </summary>
        public static bool DoesFolderExist(string name, Guid skipId)
        {
            return Load().Folders.Exists(delegate(RuleFolder f) { return f.Id != skipId && SameName(f.Name, name); });
        }

        public static DObj GetObjForFolder(Guid folderId)
        {
            return GetObj(folderId);
        }

        #endregion

        #region -= RULES =-

        /// <summary>
        /// The rules that are directly in the folder.
        /// </summary>
        public static List<Rule> GetRulesForFolder(Guid folderId)
        {
            return Load().Rules.FindAll(delegate(Rule r) { return r.FolderId == folderId; });
        }

        /// <summary>
        /// Adds the rule, or replaces the stored one with the same id.
        /// </summary>
        public static void SaveSingleRule(Rule rule)
        {
            RulesConfig config = Load();
            config.Put(config.Rules, rule, rule.Id, delegate(Rule r) { return r.Id == rule.Id; });
        }

        public static void DeleteRule(Rule rule)
        {
            RulesConfig config = Load();
            config.Rules.RemoveAll(delegate(Rule r) { return r.Id == rule.Id; });
            config.Objs.RemoveAll(delegate(DObj o) { return o.Id == rule.Id; });
            config.Save();
        }

        /// <summary>
        /// The highest priority of the rules in the folder; 0 when it has none.
        /// </summary>
        public static int GetMaxRulePriorityForFolder(Guid folderId)
        {
            int max = 0;
            foreach (Rule rule in GetRulesForFolder(folderId))
                if (rule.Priority > max)
                    max = rule.Priority;
            return max;
        }

        /// <summary>
        /// Is there a rule with this name in any folder, other than the one with skipId?
        /// </summary>
        public static bool DoesRuleExists(string name, Guid skipId)
        {
            return Load().Rules.Exists(delegate(Rule r) { return r.Id != skipId && SameName(r.Name, name); });
        }

        /// <summary>
        /// Is there a rule with this name in the folder, other than the one with skipId?
        /// </summary>
        public static bool DoesRuleExistInFolder(string name, Guid skipId, Guid folderId)
        {
            return GetRulesForFolder(folderId).Exists(delegate(Rule r) { return r.Id != skipId && SameName(r.Name, name); });
        }

        public static DObj GetObjForRule(Guid ruleId)
        {
            return GetObj(ruleId);
        }

        #endregion
    }
}
