namespace Synchronizer
{
    using landetro.NSM2012.Core;
    using Logger;

    /// <summary>
    /// The synchronizer of the processing service. Nothing in the shipped parts gives it anything to
    /// synchronize, so it only keeps whether it runs.
    /// </summary>
    public class SyncEngine
    {
        private readonly ServiceProvider serviceProvider;

        public bool Running { get; private set; }

        public SyncEngine(ServiceProvider sp)
        {
            serviceProvider = sp;
        }

        public void StartSyncEngine()
        {
            Running = true;
            LANDETROLog.LogInfo("Sync engine running");
        }

        public void StopSyncEngine()
        {
            Running = false;
        }
    }
}
