namespace MiscUtils.Progress
{
    /// <summary>
    /// The state of a long operation: tasks done of all tasks, a percentage and what runs now.
    /// </summary>
    public class ProgressInfo
    {
        public int TotalTasks { get; set; }

        public int FinishedTasks { get; set; }

        /// <summary>
        /// Percent done, 0 to 100
        /// </summary>
        public int ProgressValue { get; set; }

        public string Operation { get; set; }

        public string SecondaryOperation { get; set; }
    }
}
