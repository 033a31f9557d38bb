namespace DLibCommon.Interfaces
{
    using System.Collections.Generic;
    using DLibCommon.Meta;

    /// <summary>
    /// A database of the store, identified by (path, name): the tables "events" and "descriptions".
    /// </summary>
    public interface IDBase
    {
        /// <summary>
        /// Identifier given when the database was created
        /// </summary>
        string Id { get; }

        DBaseMetadata Metadata { get; }

        /// <summary>
        /// The table, or null when the database has none of that name
        /// </summary>
        IDTable GetTable(string name);

        /// <summary>
        /// The named locks held on the database, with their counts
        /// </summary>
        IEnumerable<KeyValuePair<string, int>> GetLocks();

        int GetLockCount(string name);
    }
}
