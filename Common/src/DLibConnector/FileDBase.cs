/*
 * Keeps a file-based database as a folder with an info file and one file per table. Create writes
 * the info file and the standard tables; the constructor reads the info file back and builds one
 * FileDTable for each standard table. When the info file holds a check value, the database counts
 * as encrypted. Its tables can then be opened only after Unlock has stored a password whose
 * derived key hashes to that check. Every file access in the tables asks Password for that
 * password.
 */
namespace DLibConnector
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using DLibCommon.Encryption;
    using DLibCommon.Interfaces;
    using DLibCommon.Meta;

    /// <summary>
    /// A database kept as files in the folder &lt;path&gt;\&lt;name&gt;: "dbase.info" (its id and, when
    /// encrypted, the password's salt and check) and one file per table. A new database gets the
    /// standard tables "events" and "descriptions".
    /// </summary>
    internal class FileDBase : IDBase
    {
        private const string InfoFile = "dbase.info";

        /// <summary>
        /// The order of names here sets each table's fixed column numbers, because Create writes
        /// the columns in this order into each table file's header entry.
        /// </summary>
        internal static readonly Dictionary<string, DColInfo[]> StandardTables = new Dictionary<string, DColInfo[]>
        {
            {
                "events", Columns(TypeCode.String, "log format", "log name")
                    .Concat(Columns(TypeCode.DateTime, "date", "time"))
                    .Concat(Columns(TypeCode.Int32, "event id", "description id"))
                    .Concat(Columns(TypeCode.String, "action"))
                    .Concat(Columns(TypeCode.Int32, "importance", "in work hours", "severity", "facility", "snmp version"))
                    .Concat(Columns(TypeCode.Byte, "isadmin"))
                    .Concat(Columns(TypeCode.Int64, "session id", "entry id", "statement id", "return code", "session cpu", "proxy session id",
                        "instance number", "scn", "dbid", "logoff lread", "logoff pread", "logoff lwrite", "duration", "database id", "transaction id"))
                    .Concat(Columns(TypeCode.String, "trap data", "monitored machine", "computer", "user sid", "source device", "version", "software", "file name"))
                    .ToArray()
            },
            {
                "descriptions", Columns(TypeCode.Int32, "description id", "event id")
                    .Concat(Columns(TypeCode.String, "description", "source hash", "template"))
                    .Concat(Columns(TypeCode.Int32, "flags"))
                    .Concat(Columns(TypeCode.String, "os version"))
                    .ToArray()
            }
        };

        /// <summary>
        /// Holds only the standard tables, whose names are matched without regard to case, so
        /// GetTable("Events") finds "events"; any other name gives null.
        /// </summary>
        private readonly Dictionary<string, FileDTable> tables = new Dictionary<string, FileDTable>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int> locks = new Dictionary<string, int>();
        private readonly byte[] salt;
        private readonly byte[] check;
        /// <summary>
        /// Stays null until Unlock succeeds on an encrypted database; it is never set for one that
        /// is not encrypted.
        /// </summary>
        private string password;

        internal FileDBase(string folder)
        {
            // Each line is split at its first '=' only, so Base64 padding stays in the value:
            // "salt=QUJD==" gives key "salt" and value "QUJD==". A line without '=' throws, and so
            // does a repeated key.
            Dictionary<string, string> info = File.ReadAllLines(Path.Combine(folder, InfoFile))
                .Select(line => line.Split(new[] { '=' }, 2)).ToDictionary(pair => pair[0], pair => pair[1]);
            Id = info["id"];
            // The presence of the "check" line alone decides whether the database is encrypted.
            Metadata = new DBaseMetadata(info.ContainsKey("check"));
            if (Metadata.Encrypted)
            {
                salt = Convert.FromBase64String(info["salt"]);
                check = Convert.FromBase64String(info["check"]);
            }
            // Builds the table objects without reading their files; each table reads its own file
            // the first time it is used.
            foreach (string table in StandardTables.Keys)
                tables[table] = new FileDTable(this, TableFile(folder, table), table);
        }

        public string Id { get; private set; }

        public DBaseMetadata Metadata { get; private set; }

        /// <summary>
        /// The password that opens the tables; null for a database that is not encrypted
        /// </summary>
        internal string Password
        {
            get
            {
                // Throws for an encrypted database until Unlock has succeeded, so any table read
                // or write fails before a file is opened.
                if (Metadata.Encrypted && password == null)
                    throw new UnauthorizedAccessException("Database " + Id + " is encrypted and was not opened with its password.");
                return password;
            }
        }

        internal static string Folder(string path, string name)
        {
            return Path.GetFullPath(Path.Combine(path, name));
        }

        internal static bool Exists(string path, string name)
        {
            // The info file is written last by Create, so a folder whose tables are still being
            // made does not yet count as a database.
            return File.Exists(Path.Combine(Folder(path, name), InfoFile));
        }

        /// <summary>
        /// The id of the database in the folder, as its files say now
        /// </summary>
        internal static string ReadId(string folder)
        {
            // Relies on the "id=" line being the first line, which is where Create puts it.
            return File.ReadAllLines(Path.Combine(folder, InfoFile))[0].Substring("id=".Length);
        }

        /// <summary>
        /// Creates the database with the standard tables, encrypted when a password is given
        /// </summary>
        internal static void Create(string path, string name, string password)
        {
            string folder = Folder(path, name);
            Directory.CreateDirectory(folder);
            List<string> info = new List<string> { "id=" + Guid.NewGuid().ToString() };
            // An empty password is treated like none: password becomes null, no salt or check is
            // written, and the tables are created unencrypted.
            if (!string.IsNullOrEmpty(password))
            {
                byte[] salt = PasswordKey.NewSalt();
                info.Add("salt=" + Convert.ToBase64String(salt));
                info.Add("check=" + Convert.ToBase64String(Check(password, salt)));
            }
            else
                password = null;
            foreach (KeyValuePair<string, DColInfo[]> table in StandardTables)
                FileDTable.Create(TableFile(folder, table.Key), password, table.Key, table.Value);
            // Writing the info file only after all the table files exist means Exists and the
            // constructor never see a database that has no tables.
            File.WriteAllLines(Path.Combine(folder, InfoFile), info);
        }

        /// <summary>
        /// True when the password opens the database (any does when it is not encrypted); the
        /// tables are then read with it
        /// </summary>
        internal bool Unlock(string password)
        {
            if (!Metadata.Encrypted)
                return true;
            // Hashes the key derived from the candidate password with the stored salt and compares
            // it byte by byte with the stored check. A wrong or empty password leaves any password
            // stored earlier unchanged.
            if (string.IsNullOrEmpty(password) || !Check(password, salt).SequenceEqual(check))
                return false;
            this.password = password;
            return true;
        }

        public IDTable GetTable(string name)
        {
            FileDTable table;
            return tables.TryGetValue(name, out table) ? table : null;
        }

        /// <summary>
        /// The locks held on the database; no job of the product takes one yet
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> GetLocks()
        {
            return locks;
        }

        public int GetLockCount(string name)
        {
            int count;
            return locks.TryGetValue(name, out count) ? count : 0;
        }

        private static byte[] Check(string password, byte[] salt)
        {
            // The stored check is the SHA-256 of the derived key, so the key itself is never
            // written to the info file.
            using (SHA256 sha = SHA256.Create())
                return sha.ComputeHash(PasswordKey.Derive(password, salt));
        }

        private static string TableFile(string folder, string table)
        {
            return Path.Combine(folder, table + ".dtb");
        }

        private static IEnumerable<DColInfo> Columns(TypeCode type, params string[] names)
        {
            return names.Select(name => new DColInfo { Name = name, Type = type });
        }
    }
}
