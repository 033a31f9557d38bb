namespace DbImportExport
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Linq;
    using DLibConnector;

    /// <summary>
    /// Name tables for moving data of the older product (its SQL database, older store and export
    /// files) into the event store.
    /// </summary>
    public static class FieldMappings
    {
        /// <summary>
        /// Position of a value in the system tags string -> column.
        /// </summary>
        public class SysTags : ArrayList
        {
            public SysTags()
            {
                AddRange(new[] { "computer", "user sid", "user name", "domain" });
            }
        }

        /// <summary>
        /// Older column name -> store column, without regard to case: each store column under its
        /// own name and with '_' for spaces (the older SQL spelling, e.g. EVENT_ID).
        /// </summary>
        public static Dictionary<string, string> NameMapper()
        {
            Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // the event store's columns, which older data fills
            foreach (string column in FileDBase.StandardTables.Values.SelectMany(columns => columns).Select(info => info.Name))
            {
                map[column] = column;
                map[column.Replace(' ', '_')] = column;
            }
            return map;
        }

        /// <summary>
        /// Applied after NameMapper on an imported table's own columns: the older tables' computer
        /// is the machine the log was collected from.
        /// </summary>
        public static Dictionary<string, string> ImportOpNameMapper()
        {
            return new Dictionary<string, string>() { { "computer", "monitored machine" } };
        }

        /// <summary>
        /// Key of an extended tag -> column
        /// </summary>
        public static Dictionary<string, string> HashToNameMapper()
        {
            return new Dictionary<string, string>()
            {
                { "usr", "user name" }, { "dom", "domain" }, { "wks", "workstation" }, { "ip", "source address" },
                { "proc", "process name" }, { "lgn", "logon type" }
            };
        }

        /// <summary>
        /// Key of an extended tag of SQL Server audit records -> column
        /// </summary>
        public static Dictionary<string, string> SqlExtTagMapper()
        {
            return new Dictionary<string, string>()
            {
                { "db", "database name" }, { "obj", "object name" }, { "stmt", "statement" }, { "lgn", "login name" },
                { "host", "host name" }
            };
        }

        /// <summary>
        /// Field id of the older database's W3C extra fields -> column, with the three renames
        /// that the export files get too.
        /// </summary>
        public static Dictionary<string, string> W3CToNameMapper(SqlConnection connection)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            Dictionary<string, string> renames = new Dictionary<string, string>() { { "computer", "source device" }, { "event-id", "event id" }, { "action", "action" } };
            try
            {
                connection.Open();
                using (SqlCommand command = new SqlCommand("SELECT FIELD_ID, FIELD_NAME FROM w3celf_extra_fields", connection))
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string name = reader["FIELD_NAME"].ToString();
                        map[reader["FIELD_ID"].ToString()] = renames.ContainsKey(name) ? renames[name] : name;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LANDETROLog.LogExceptionEx("Reading w3celf_extra_fields failed", ex);
            }
            finally
            {
                connection.Close();
            }
            return map;
        }

        /// <summary>
        /// Column -> the type that a tag's text is converted to before it is stored; other tags
        /// are stored as text.
        /// </summary>
        public static Dictionary<string, TypeCode> TagConflictMapper()
        {
            return new Dictionary<string, TypeCode>()
            {
                { "date", TypeCode.DateTime }, { "event id", TypeCode.Int32 }, { "description id", TypeCode.Int32 },
                { "session id", TypeCode.Int64 }, { "logon type", TypeCode.Int32 }, { "duration", TypeCode.Int64 }
            };
        }

        /// <summary>
        /// Older columns that are not copied as columns (lower case): tag strings and bookkeeping
        /// </summary>
        public static List<string> IgnoredColumnsMapper()
        {
            return new List<string>() { "sys_tags", "ext_tags", "rel_ext_tags", "anon_fields", "anon fields", "w3celf_id", "extra_fields", "timestamp" };
        }

        public static List<string> EvtFieldsAnonymized()
        {
            return BothSpellings("user sid", "user name", "computer", "monitored machine");
        }

        public static List<string> OracleFieldsAnonymized()
        {
            return BothSpellings("db user", "os user", "user host", "terminal");
        }

        public static List<string> SqlFieldsAnonymized()
        {
            return BothSpellings("login name", "host name", "monitored machine");
        }

        /// <summary>
        /// Positions of the system tags that anonymization encrypts (computer, user sid)
        /// </summary>
        public static List<int> SysIndexesAnonymized()
        {
            return new List<int>() { 0, 1 };
        }

        /// <summary>
        /// A tag name as a column name: trimmed, lower case
        /// </summary>
        public static string SanitizeFieldName(string name)
        {
            return name.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// The names as store columns and as older SQL columns (both lower case): the lists are
        /// checked against both
        /// </summary>
        private static List<string> BothSpellings(params string[] names)
        {
            return names.Concat(names.Select(n => n.Replace(' ', '_'))).ToList();
        }
    }
}
