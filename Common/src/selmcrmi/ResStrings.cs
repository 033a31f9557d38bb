namespace selmcrmi
{
    using System.IO;
    using System.Xml;

    /// <summary>
    /// The product's texts, grouped by module (the program or library that shows them), kept in
    /// &lt;data&gt;\toolcfg_strings.xml as &lt;strings&gt;&lt;module name="..."&gt;&lt;string id="IDS_..."&gt;text&lt;/string&gt;...
    /// </summary>
    public class ResStrings
    {
        /// <summary>
        /// The module whose texts this object gives
        /// </summary>
        public string Module { get; private set; }

        public void SetModule(string module)
        {
            Module = module;
        }

        /// <summary>
        /// The text of the id in the module, or null when the module has no such text
        /// </summary>
        public string GetString(string id)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(Config.DataFolder, "toolcfg_strings.xml"));
            foreach (XmlElement text in doc.SelectNodes("/strings/module/string"))
                if (((XmlElement)text.ParentNode).GetAttribute("name") == Module && text.GetAttribute("id") == id)
                    return text.InnerText;
            return null;
        }
    }
}
