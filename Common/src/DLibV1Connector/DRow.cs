namespace DLibV1Connector
{
    using System.Collections.Generic;

    /// <summary>
    /// A row of the older format: one value per column, plus values of columns added later.
    /// </summary>
    public class DRow
    {
        public List<byte[]> Values { get; } = new List<byte[]>();

        public Dictionary<short, byte[]> DynValues { get; } = new Dictionary<short, byte[]>();
    }

    /// <summary>
    /// A handle on a row, by its number.
    /// </summary>
    public class PseudoRow
    {
        public long Id { get; set; }
    }
}
