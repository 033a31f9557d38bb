namespace DLibCommon.Meta
{
    using System;

    /// <summary>
    /// A column of a table: its name and the type of its values.
    /// </summary>
    public class DColInfo
    {
        public string Name { get; set; }

        public TypeCode Type { get; set; }
    }
}
