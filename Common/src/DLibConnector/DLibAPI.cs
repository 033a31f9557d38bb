namespace DLibConnector
{
    using System;

    /// <summary>
    /// Entry to the event store (DLib). Only what the console's compatibility check calls.
    /// </summary>
    public static class DLibAPI
    {
        /// <summary>the in-process event store</summary>
        public static DLibServer Server = new DLibServer();

        /// <summary>
        /// True when the event store at host works with this build. The in-process store is this
        /// build's own, and it serves this machine only.
        /// </summary>
        public static bool GetDependencies(string host, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (string.Equals(host, DLibCommon.DLibClient.ServerHost, StringComparison.OrdinalIgnoreCase))
                return true;
            errorMessage = "No event store of this build runs on " + host + ".";
            return false;
        }
    }

    /// <summary>
    /// The in-process event store.
    /// </summary>
    public class DLibServer
    {
        /// <summary>answers when the store is up</summary>
        public void Ping()
        {
        }
    }
}
