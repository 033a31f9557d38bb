namespace DLibCommon.Comparers
{
    using System;

    /// <summary>
    /// Orders string cell values as text, ordinal.
    /// </summary>
    public class ByteArrayStringComparer : ByteArrayComparer
    {
        public override int Compare(byte[] x, byte[] y)
        {
            if (x == null || y == null)
                return base.Compare(x, y);
            return string.CompareOrdinal(ByteConverter.ToString(x), ByteConverter.ToString(y));
        }
    }
}
