namespace MiscUtils.Progress
{
    using System;

    /// <summary>
    /// Publishes the progress of a console program as one line on its output, which a program that
    /// started it reads.
    /// </summary>
    public static class ProgressUtils
    {
        public static ProgressInfo ProgressInfo { get; set; }

        /// <summary>
        /// Writes "Progress: 40% [2/6] operation - secondary operation"
        /// </summary>
        public static void DisplayProgress()
        {
            ProgressInfo info = ProgressInfo;
            if (info == null)
                return;
            string line = string.Format("Progress: {0}% [{1}/{2}] {3}", info.ProgressValue, info.FinishedTasks, info.TotalTasks, info.Operation);
            if (!string.IsNullOrEmpty(info.SecondaryOperation))
                line += " - " + info.SecondaryOperation;
            Console.WriteLine(line);
        }
    }
}
