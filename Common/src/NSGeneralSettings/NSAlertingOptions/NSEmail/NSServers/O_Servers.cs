namespace NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers
{
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// The mail servers that alerts are sent through, kept in Data\GeneralSettings.xml under
    /// AlertingOptions/Email/Servers (one Server element each, by its key).
    /// </summary>
    public static class O_Servers
    {
        /// <summary>
        /// The servers as the file holds them now
        /// </summary>
        public static D_Servers _DObj
        {
            get { return new D_Servers(); }
        }

        internal static XmlElement Load(string key)
        {
            XmlElement servers = (XmlElement)selmcrmi.Config.DataFileNode("GeneralSettings.xml", "/GeneralSettings/AlertingOptions/Email/Servers");
            if (servers == null || key == null)
                return servers;
            foreach (XmlElement server in servers.GetElementsByTagName("Server"))
            {
                if (server.GetAttribute("key") == key)
                    return server;
            }
            return null;
        }
    }

    /// <summary>
    /// The configured mail servers by key, in the order of the file.
    /// </summary>
    public class D_Servers
    {
        public readonly Dictionary<string, C_Server> Objs = new Dictionary<string, C_Server>();

        public D_Servers()
        {
            XmlElement servers = O_Servers.Load(null);
            if (servers == null)
                return;
            foreach (XmlElement server in servers.GetElementsByTagName("Server"))
                Objs[server.GetAttribute("key")] = new C_Server(server);
        }
    }

    /// <summary>
    /// One mail server of the alerting options.
    /// </summary>
    public class C_Server
    {
        public string Name;
        public int Port;
        public string SenderEmail;
        public string SenderDisplayName;

        /// <summary>
        /// The server with this key; empty values when there is none
        /// </summary>
        public C_Server(string key) : this(O_Servers.Load(key))
        {
        }

        internal C_Server(XmlElement server)
        {
            if (server == null)
                return;
            Name = Value(server, "Name");
            int.TryParse(Value(server, "Port"), out Port);
            SenderEmail = Value(server, "SenderEmail");
            SenderDisplayName = Value(server, "SenderDisplayName");
        }

        private static string Value(XmlElement server, string name)
        {
            XmlNode node = server.SelectSingleNode(name);
            return node == null ? "" : node.InnerText;
        }
    }
}
