namespace CollectorProtocols
{
    /// <summary>
    /// Its name is the message that carries a batch of ScanOrder to the collector of the newer event log format.
    /// </summary>
    public class VistaProtocols
    {
    }
}
