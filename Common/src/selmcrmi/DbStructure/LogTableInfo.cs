namespace selmcrmi.DbStructure
{
    /// <summary>
    /// A log kind that the event store holds (its table name in the older product).
    /// </summary>
    public class LogTableInfo
    {
        public string Name { get; set; }
    }
}
