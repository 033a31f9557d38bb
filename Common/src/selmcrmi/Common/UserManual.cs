namespace selmcrmi.Common
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// The user manual: topic ids mapped to pages in &lt;data folder&gt;\HelpTopics.xml, opened in the browser.
    /// </summary>
    public static class UserManual
    {
        /// <summary>
        /// The page of a topic. A link is given as written in the file (a web address, or a path under
        /// the data folder starting with a separator); a manual topic as the full path of its page in
        /// &lt;data folder&gt;\Help.
        /// </summary>
        public static string LoadHelpTopics(string topicId, bool isLink)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(Config.DataFolder, "HelpTopics.xml"));
            foreach (XmlElement topic in doc.DocumentElement.GetElementsByTagName("Topic"))
            {
                if (topic.GetAttribute("id") == topicId)
                {
                    string page = topic.InnerText.Trim();
                    return isLink ? page : Path.Combine(Path.Combine(Config.DataFolder, "Help"), page);
                }
            }
            throw new ArgumentException("Unknown help topic: " + topicId);
        }

        /// <summary>
        /// Opens a page of the manual (or a link) with the program the system has for it
        /// </summary>
        public static void LaunchHelp(string page)
        {
            Logger.LANDETROLog.LogInfo("Opening help {0}", page);
            Process.Start(page);
        }
    }
}
