/*
 * Turns typed values into byte arrays and back. FromObject picks a writer from the value's
 * TypeCode, and ToObject picks a reader from the column's TypeCode. Every integer reader goes
 * through ToInt64, which chooses the width from the array's length, so a reader need not match the
 * width the writer used. An unsupported type code throws NotSupportedException in both directions.
 */
namespace DLibCommon
{
    using System;
    using System.Text;

    /// <summary>
    /// Converts the store's cell values to and from bytes. Integers are little endian and are
    /// read back by their length, so a cell written from a narrower integer reads as a wider one.
    /// Strings are UTF-8; dates are their ticks.
    /// </summary>
    public static class ByteConverter
    {
        public static byte[] ToByteArray(byte value) { return new byte[] { value }; }

        public static byte[] ToByteArray(short value) { return BitConverter.GetBytes(value); }

        public static byte[] ToByteArray(int value) { return BitConverter.GetBytes(value); }

        public static byte[] ToByteArray(long value) { return BitConverter.GetBytes(value); }

        public static byte[] ToByteArray(double value) { return BitConverter.GetBytes(value); }

        /// <summary>
        /// Only the ticks are stored, so the DateTime's Kind is lost; new DateTime(ticks) on read
        /// gives Unspecified.
        /// </summary>
        public static byte[] ToByteArray(DateTime value) { return BitConverter.GetBytes(value.Ticks); }

        /// <summary>
        /// A null string gives a null array, not an empty one.
        /// </summary>
        public static byte[] ToByteArray(string value) { return value == null ? null : Encoding.UTF8.GetBytes(value); }

        /// <summary>
        /// An empty array throws IndexOutOfRangeException; any bytes after the first are ignored.
        /// </summary>
        public static byte ToByte(byte[] value) { return value[0]; }

        public static int ToInt32(byte[] value) { return (int)ToInt64(value); }

        public static long ToInt64(byte[] value)
        {
            // One byte reads as unsigned, so {0xFF} gives 255. Two and four bytes read as signed,
            // so {0xFF,0xFF} gives -1. Any other length is read as eight bytes, which needs at
            // least eight.
            switch (value.Length)
            {
                case 1: return value[0];
                case 2: return BitConverter.ToInt16(value, 0);
                case 4: return BitConverter.ToInt32(value, 0);
                default: return BitConverter.ToInt64(value, 0);
            }
        }

        public static string ToString(byte[] value) { return Encoding.UTF8.GetString(value); }

        /// <summary>
        /// The value of a cell of a column of the given type
        /// </summary>
        internal static object ToObject(byte[] value, TypeCode type)
        {
            switch (type)
            {
                case TypeCode.Byte: return value[0];
                case TypeCode.Int16: return (short)ToInt64(value);
                // A ushort is written as a 4-byte int, so 65535 is read back through the 4-byte
                // case as 65535 before the cast.
                case TypeCode.UInt16: return (ushort)ToInt64(value);
                case TypeCode.Int32: return ToInt32(value);
                case TypeCode.UInt32: return (uint)ToInt64(value);
                case TypeCode.Int64: return ToInt64(value);
                case TypeCode.UInt64: return (ulong)ToInt64(value);
                // This case has no length dispatch, so the array must hold at least eight bytes.
                case TypeCode.Double: return BitConverter.ToDouble(value, 0);
                case TypeCode.DateTime: return new DateTime(BitConverter.ToInt64(value, 0));
                case TypeCode.String: return ToString(value);
                default: throw new NotSupportedException("Column type " + type + " is not supported.");
            }
        }

        /// <summary>
        /// The bytes of a value of one of the column types
        /// </summary>
        internal static byte[] FromObject(object value)
        {
            // GetType needs a non-null value; a null argument throws NullReferenceException here.
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Byte: return ToByteArray((byte)value);
                case TypeCode.Int16: return ToByteArray((short)value);
                case TypeCode.UInt16: return ToByteArray((int)(ushort)value);
                case TypeCode.Int32: return ToByteArray((int)value);
                // A uint is widened to an 8-byte long, so 4000000000 keeps its value instead of
                // turning negative as an int would.
                case TypeCode.UInt32: return ToByteArray((long)(uint)value);
                case TypeCode.Int64: return ToByteArray((long)value);
                case TypeCode.UInt64: return ToByteArray((long)(ulong)value);
                case TypeCode.Double: return ToByteArray((double)value);
                case TypeCode.DateTime: return ToByteArray((DateTime)value);
                case TypeCode.String: return ToByteArray((string)value);
                default: throw new NotSupportedException("Value type " + value.GetType() + " is not supported.");
            }
        }
    }
}
