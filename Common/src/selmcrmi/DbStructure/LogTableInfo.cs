namespace selmcrmi.DbStructure
{
    /// <summary>
    /// A log kind that the event store holds (its table name in the older product).
    /// </summary>
    public class LogTableInfo
    {
        public System.Guid Id { get; set; }

        public string Name { get; set; }
    }
}
