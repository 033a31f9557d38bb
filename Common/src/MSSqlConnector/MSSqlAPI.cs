namespace MSSqlConnector
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using DLibCommon.Meta;

    /// <summary>
    /// Connects to SQL Server and maps event store columns to SQL columns.
    /// </summary>
    public static class MSSqlAPI
    {
        /// <summary>
        /// Event store column name -> SQL column name
        /// </summary>
        public static Dictionary<string, string> CreateColumnMap(IEnumerable<ColumnDefinition> columns)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            foreach (ColumnDefinition column in columns)
            {
                if (column.DLibColumnName != null)
                    map[column.DLibColumnName] = column.SqlColumnName;
            }
            return map;
        }

        /// <summary>
        /// Opens a connection to the database; on success message tells where it is connected,
        /// else what failed.
        /// </summary>
        public static bool CreateMSSqlClient(ConnectionInfo connInfo, string database, string table, out string message, out MSSqlClient client)
        {
            client = null;
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = connInfo.ServerInstance;
            builder.InitialCatalog = database;
            builder.IntegratedSecurity = connInfo.UseWindowsAuthentication;
            if (!connInfo.UseWindowsAuthentication)
            {
                builder.UserID = connInfo.Username;
                builder.Password = connInfo.Password;
            }

            SqlConnection connection = new SqlConnection(builder.ConnectionString);
            try
            {
                connection.Open();
            }
            catch (Exception ex)
            {
                message = string.Format("Cannot connect to SQL Server {0}, database {1}: {2}", connInfo.ServerInstance, database, ex.Message);
                return false;
            }

            client = new MSSqlClient(connection, table);
            message = string.Format("Connected to SQL Server {0}, database {1}, table {2}.", connInfo.ServerInstance, database, table);
            return true;
        }

        /// <summary>
        /// One SQL column per event store column (spaces become '_'), plus a "description" text
        /// column when addDescription is set.
        /// </summary>
        public static bool ConvertColumnList(List<DColInfo> dlibColumns, ref List<ColumnDefinition> sqlColumns, bool addDescription, string descriptionIdColumn)
        {
            if (dlibColumns == null || sqlColumns == null)
                return false;
            foreach (DColInfo column in dlibColumns)
                sqlColumns.Add(new ColumnDefinition() { DLibColumnName = column.Name, SqlColumnName = column.Name.Replace(' ', '_'), DLibColumnType = column.Type });
            if (addDescription)
                sqlColumns.Add(new ColumnDefinition() { SqlColumnName = "description", DLibColumnType = TypeCode.String });
            return true;
        }
    }
}
