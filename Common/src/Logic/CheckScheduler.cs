namespace Logic
{
    using Logger;

    /// <summary>
    /// The scheduler of the monitoring checks. The shipped parts define no check, so it only keeps whether it runs.
    /// </summary>
    public class CheckScheduler
    {
        public static readonly CheckScheduler Instance = new CheckScheduler();

        public bool Running { get; private set; }

        private CheckScheduler()
        {
        }

        public void Start()
        {
            Running = true;
            LANDETROLog.LogInfo("Checks scheduler running");
        }

        public void Stop()
        {
            Running = false;
        }
    }
}
