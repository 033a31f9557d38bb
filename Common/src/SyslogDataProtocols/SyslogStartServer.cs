namespace SyslogDataProtocols
{
    /// <summary>
    /// Its name is the message that starts the syslog listener.
    /// </summary>
    public class SyslogStartServer
    {
    }
}
