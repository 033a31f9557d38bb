namespace landetro.NSM2012.Core
{
    /// <summary>
    /// A handler that the service provider loads from the dependency file and hands the messages named there.
    /// </summary>
    public interface IMessageHandler
    {
        /// <summary>
        /// Handles one message; the answer goes back to a synchronous caller
        /// </summary>
        object ProcessData(string name, object data);
    }
}
