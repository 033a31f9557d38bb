namespace DLibCommon
{
    using System;

    /// <summary>
    /// Client side of the event store.
    /// </summary>
    public static class DLibClient
    {
        /// <summary>the machine that runs the event store: this one</summary>
        public static string ServerHost = Environment.MachineName;
    }
}
