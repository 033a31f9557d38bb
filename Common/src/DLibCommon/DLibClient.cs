namespace DLibCommon
{
    using System;

    /// <summary>
    /// The store's client side. The store runs in-process, so its server is this machine.
    /// </summary>
    public static class DLibClient
    {
        /// <summary>
        /// Name of the machine that serves the store
        /// </summary>
        public static string ServerHost
        {
            get { return Environment.MachineName; }
        }
    }
}
