namespace LANDETRO.Selenium.Events
{
    /// <summary>
    /// Handed out by EvtManagers.GetAdminUsersMgr; no member of it is called.
    /// </summary>
    public class AdminUsersMgr
    {
    }
}
