namespace CollectorProtocols
{
    /// <summary>
    /// A task of the service provider: the queue its messages are handled on.
    /// </summary>
    public class MainTask
    {
        /// <summary>
        /// The main task, "Main"
        /// </summary>
        public static readonly MainTask Default = new MainTask("Main");

        public string Name { get; private set; }

        private MainTask(string name)
        {
            Name = name;
        }
    }
}
