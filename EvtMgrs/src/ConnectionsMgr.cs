namespace LANDETRO.Selenium.Events
{
    /// <summary>
    /// Handed out by EvtManagers.GetConnectionsMgr; no member of it is called.
    /// </summary>
    public class ConnectionsMgr
    {
    }
}
