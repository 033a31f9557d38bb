namespace SyslogDataProtocols
{
    /// <summary>
    /// Its name is the message that stops the syslog listener.
    /// </summary>
    public class SyslogStopServer
    {
    }
}
