namespace MSSqlConnector
{
    using System;

    /// <summary>
    /// A column of the SQL table and the event store column it gets its values from (none for the
    /// description column).
    /// </summary>
    public class ColumnDefinition
    {
        public string DLibColumnName { get; set; }

        public string SqlColumnName { get; set; }

        public TypeCode DLibColumnType { get; set; }

        /// <summary>
        /// The SQL Server type: unsigned and small types go to a signed type wide enough for them
        /// </summary>
        public string SqlType
        {
            get
            {
                switch (DLibColumnType)
                {
                    case TypeCode.Byte:
                    case TypeCode.Int16:
                        return "smallint";
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                        return "int";
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                        return "bigint";
                    case TypeCode.Double:
                        return "float";
                    case TypeCode.DateTime:
                        return "datetime";
                    default:
                        return DLibColumnName == null ? "nvarchar(max)" : "nvarchar(4000)";
                }
            }
        }

        /// <summary>
        /// The .NET type of the column in an insert DataTable
        /// </summary>
        public Type DataType
        {
            get
            {
                switch (SqlType)
                {
                    case "smallint":
                        return typeof(short);
                    case "int":
                        return typeof(int);
                    case "bigint":
                        return typeof(long);
                    case "float":
                        return typeof(double);
                    case "datetime":
                        return typeof(DateTime);
                    default:
                        return typeof(string);
                }
            }
        }
    }
}
