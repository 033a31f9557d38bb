namespace Logic
{
    using Logger;

    /// <summary>
    /// The rule engine's scheduler. The shipped parts only stop it, when the service stops.
    /// </summary>
    public static class LogicProcessor
    {
        public static bool Stopped { get; private set; }

        public static void StopProcessing()
        {
            Stopped = true;
            LANDETROLog.LogInfo("Logic processor stopped");
        }
    }
}
