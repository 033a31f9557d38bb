namespace selmcrmi.RulesConfig
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// A folder of event processing rules (a "scanning profile" in the console).
    /// </summary>
    public class RuleFolder
    {
        [XmlAttribute]
        public Guid Id = Guid.NewGuid();

        /// <summary>
        /// The parent folder; Guid.Empty for a root folder
        /// </summary>
        [XmlAttribute]
        public Guid ParentId;

        [XmlAttribute]
        public string Name = "";

        [XmlAttribute]
        public string Description = "";

        /// <summary>
        /// Order among the sibling folders, 1 first
        /// </summary>
        [XmlAttribute]
        public int Priority;

        /// <summary>
        /// The child folders, filled by RulesConfig.RuleFoldersTree
        /// </summary>
        [XmlIgnore]
        public List<RuleFolder> SubFolders = new List<RuleFolder>();

        public override string ToString()
        {
            return Name;
        }
    }
}
