namespace UpdaterLib
{
    using System.Xml;

    /// <summary>
    /// Names of the product (signature, long name, ...), kept in Data\branding.xml as one element each.
    /// </summary>
    public class Branding
    {
        /// <summary>
        /// The value of the named property; null when the file does not name it.
        /// </summary>
        public string GetProperty(string name)
        {
            XmlNode node = selmcrmi.Config.DataFileNode("branding.xml", "/*/" + name);
            return node == null ? null : node.InnerText;
        }

        /// <summary>
        /// The product's long name and signature, e.g. "Events Manager (ESM)"
        /// </summary>
        public override string ToString()
        {
            return GetProperty("ProductNameLong") + " (" + GetProperty("ProductSignature") + ")";
        }
    }
}
