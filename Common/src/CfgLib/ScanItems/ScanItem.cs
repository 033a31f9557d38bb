namespace CfgLib.ScanItems
{
    using System;

    /// <summary>
    /// A request of the console to scan a computer (or check a log folder) now.
    /// </summary>
    [Serializable]
    public class ScanItem
    {
        public enum ItemType
        {
            Computer,
            LogFolder
        }

        public ItemType Type;
        /// <summary>
        /// The computer id, or the log folder id
        /// </summary>
        public Guid ItemId;
        /// <summary>
        /// Collect from the start, not from the last collected event
        /// </summary>
        public bool Reset;
        /// <summary>
        /// The computer of a log folder
        /// </summary>
        public Guid MachineId;
    }
}
