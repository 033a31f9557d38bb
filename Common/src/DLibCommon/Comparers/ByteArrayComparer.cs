namespace DLibCommon.Comparers
{
    using System.Collections.Generic;

    /// <summary>
    /// Orders cell values byte by byte, a missing value first.
    /// </summary>
    public class ByteArrayComparer : IComparer<byte[]>
    {
        public virtual int Compare(byte[] x, byte[] y)
        {
            if (x == null || y == null)
                return (x == null ? 0 : 1) - (y == null ? 0 : 1);
            for (int i = 0; i < x.Length && i < y.Length; i++)
            {
                if (x[i] != y[i])
                    return x[i] - y[i];
            }
            return x.Length - y.Length;
        }
    }
}
