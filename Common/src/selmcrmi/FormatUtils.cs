namespace selmcrmi
{
    /// <summary>
    /// Formats the programs use to show values.
    /// </summary>
    public static class FormatUtils
    {
        /// <summary>
        /// Date and time, e.g. 2024-03-02 08:30:00
        /// </summary>
        public const string FormatDateTime = "yyyy-MM-dd HH:mm:ss";
    }
}
