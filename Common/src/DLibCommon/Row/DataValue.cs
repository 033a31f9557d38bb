/*
 * Holds one value of a flattened row and converts it only when cast, through System.Convert with
 * the invariant culture, so the stored type need not match the one asked for.
 */
namespace DLibCommon.Row
{
    using System;
    using System.Globalization;

    /// <summary>
    /// A typed value of a flattened row; cast it to the type wanted.
    /// </summary>
    public class DataValue
    {
        internal DataValue(object value)
        {
            Value = value;
        }

        internal object Value { get; private set; }

        /// <summary>
        /// A stored string is parsed as invariant text, and a value outside the target's range,
        /// such as 40000 cast to short, makes Convert throw OverflowException.
        /// </summary>
        public static explicit operator short(DataValue v) { return Convert.ToInt16(v.Value, CultureInfo.InvariantCulture); }

        public static explicit operator int(DataValue v) { return Convert.ToInt32(v.Value, CultureInfo.InvariantCulture); }

        public static explicit operator long(DataValue v) { return Convert.ToInt64(v.Value, CultureInfo.InvariantCulture); }

        public static explicit operator double(DataValue v) { return Convert.ToDouble(v.Value, CultureInfo.InvariantCulture); }

        public static explicit operator DateTime(DataValue v) { return Convert.ToDateTime(v.Value, CultureInfo.InvariantCulture); }

        /// <summary>
        /// Goes through ToString, so a null value gives an empty string, not null.
        /// </summary>
        public static explicit operator string(DataValue v) { return v.ToString(); }

        public override string ToString()
        {
            return Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }
}
