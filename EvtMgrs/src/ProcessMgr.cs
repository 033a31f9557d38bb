using EvtMgrs;
using Logger;

namespace LANDETRO.Selenium.Events
{
    /// <summary>
    /// Loads and unloads what is kept per scanned machine. Nothing is read ahead on load: the object
    /// handles of a machine are learned from its events, and unloading forgets them.
    /// </summary>
    public class ProcessMgr
    {
        public void LoadDataForMachine(string _machine)
        {
            LANDETROLog.LogInfo("Data loaded for machine {0}", _machine);
        }

        public void UnloadDatatForMachine(string _machine)
        {
            EvtManagers.GetObjectMgr().ResetHandlesForMachine(_machine);
            LANDETROLog.LogInfo("Data unloaded for machine {0}", _machine);
        }
    }
}
