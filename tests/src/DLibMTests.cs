/*
 * Drives the DLibM.exe command-line jobs end to end and checks what they leave in the event store.
 * Each test builds its input in a Home folder: legacy export files with WriteExp, older-format
 * databases with WriteV1, or rows put straight in through DLibAPI with Insert. It then runs a job
 * through Home.Run and checks the exit code, the console output and the rows that Rows reads back.
 * As the asserts show, exit code 0 marks a job that did its work, 1 a job that imported nothing or
 * failed, and 2 a missing parameter.
 */
namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using DLibCommon;
    using DLibCommon.Interfaces;
    using DLibCommon.Query;
    using DLibCommon.Row;
    using DLibCommon.Storage;
    using DLibCommon.Storage.Streams;
    using DLibConnector;
    using DLibM;
    using Xunit;

    public class DLibMTests
    {
        /// <summary>
        /// A legacy data block. "cols:7" counts the columns after the bookmark, each given as
        /// NAME,type, and "~;~" ends the header. Each row starts with "r:" and its bookmark. A
        /// quoted value may hold ';' as well as backslash-escaped quotes and backslashes.
        /// </summary>
        const string Descriptions = "cols:7;bookmark,i;DESCRIPTION_ID,i;EVENT_ID,i;DESCRIPTION,s;SOURCE_HASH,s;TEMPLATE,s;FLAGS,i;OS_VERSION,s~;~"
            + "rows:2;r:1,7;4624;\"An account was logged on; id %1\";ab12;\"\";0;6.1;r:2,8;4625;\"Logon \\\"failed\\\" for C:\\\\x\";cd34;t;0;6.1";

        const string Security = "cols:6;bookmark,i;EVENT_ID,i;DESCRIPTION_ID,i;DATE,d;TIME,d;COMPUTER,s;SYS_TAGS,s~;~"
            + "rows:3;r:1,4624;7;2020-05-01;1980-01-01 10:00:00;DC1;\"%@01@HOST1~01~%%@02@S-1-5-18~02~%\";r:2,4625;8;2020-05-02;1980-01-01 11:30:00;DC2;\"%@01@HOST2~01~%\";r:3,1;2;3";

        [Fact]
        public void ExpBlocksParseQuotedValuesAndEscapesAndDropShortRows()
        {
            // Each parsed row lists its cells without the bookmark, each as NAME~;~value, so index
            // 2 is DESCRIPTION and index 6 is OS_VERSION.
            List<List<string>> rows = Processor.ProcessDataBlock(Descriptions);
            Assert.Equal(2, rows.Count);
            // The quoted value keeps its inner ';' instead of being split there.
            Assert.Equal("DESCRIPTION~;~An account was logged on; id %1", rows[0][2]);
            // An empty quoted value gives the column name with nothing after the separator.
            Assert.Equal("TEMPLATE~;~", rows[0][4]);
            // Escapes are undone: backslash-quote becomes a quote and a double backslash becomes
            // one backslash.
            Assert.Equal("DESCRIPTION~;~Logon \"failed\" for C:\\x", rows[1][2]);
            Assert.Equal("OS_VERSION~;~6.1", rows[1][6]);
            // Row 3 of Security has too few values and is dropped, leaving two of its three rows.
            Assert.Equal(2, Processor.ProcessDataBlock(Security).Count);
        }

        [Fact]
        public void LegacyFilesImportThenExportAndFilteredImportOfTheExportGiveTheSameRows()
        {
            // There are two separate homes, so the export written from the first is imported into
            // an empty store in the second.
            using (Home first = new Home())
            using (Home second = new Home())
            {
                string output;
                Directory.CreateDirectory(first["exp"]);
                // week1 and week2 carry the same two descriptions. other.exp is encrypted with a
                // password the job is not given.
                WriteExp(first["exp/week1.exp"], "pw", "descriptions", Descriptions, "events", Security);
                WriteExp(first["exp/week2.exp"], "pw", "descriptions", Descriptions);
                WriteExp(first["exp/other.exp"], "other", "events", Security);
                // -logs=security supplies the log name written into each imported event.
                Assert.Equal(0, first.Run("DLibM.exe", "-job=expimport -folder=" + first["exp"] + " -password=pw -logs=security", out output));
                // An imported file gets an .imported suffix, while other.exp, which the given
                // password cannot open, stays where it was.
                Assert.True(File.Exists(first["exp/week1.exp.imported"]), output);
                Assert.True(File.Exists(first["exp/other.exp"]), output);
                List<string> events = Rows(first["Data/DLib"], "main", "events");
                List<string> descriptions = Rows(first["Data/DLib"], "main", "descriptions");
                // There are two descriptions, not four: the copy in week2 adds no rows.
                Assert.Equal(2, descriptions.Count);
                // There are two events because the short third row of Security is dropped.
                Assert.Equal(2, events.Count);
                // DATE and TIME each become full date-times, and EVENT_ID and DESCRIPTION_ID keep
                // their values.
                Assert.Contains("log format=windows|log name=security|date=05/01/2020 00:00:00|time=01/01/1980 10:00:00|event id=4624|description id=7", events[0]);
                // The COMPUTER column becomes the monitored machine.
                Assert.Contains("monitored machine=DC1", events[0]);
                // System tag 01 becomes the computer and tag 02 the user SID.
                Assert.Contains("computer=HOST1|user sid=S-1-5-18", events[0]);

                Directory.CreateDirectory(first["out"]);
                // The export encrypts its output with -destinationEncPass, and
                // -markEventsAsDeleted marks the exported events as deleted.
                Assert.Equal(0, first.Run("DLibM.exe", "-job=export -file=" + first["out/week1.dat"] + " -destinationEncPass=secret -markEventsAsDeleted", out output));
                // BitConverter gives upper-case hex pairs joined by '-'. Dropping the dashes and
                // lowering the case gives the form the hash file holds.
                string sha256 = BitConverter.ToString(System.Security.Cryptography.SHA256.Create().ComputeHash(File.ReadAllBytes(first["out/week1.dat"]))).Replace("-", "").ToLowerInvariant();
                Assert.Contains("SHA256=" + sha256, File.ReadAllText(first["out/week1.dat.hash"]));
                // Events marked deleted no longer come back from a query.
                Assert.Empty(Rows(first["Data/DLib"], "main", "events"));

                // A zero-byte .dat sits in the same folder; the import reports it and goes on with
                // the other file.
                File.WriteAllBytes(first["out/x.dat"], new byte[0]);
                // The password is the one the export used, and the filter keeps only the DC1
                // event.
                Assert.Equal(0, second.Run("DLibM.exe", "-job=import -folder=" + first["out"] + " -password=secret -filter=\"monitored machine = DC1\"", out output));
                Assert.True(File.Exists(first["out/week1.dat.imported"]), output);
                Assert.Contains("Version of this file x.dat is incorrect", output);
                // Only the first event, the DC1 one, passes the filter.
                Assert.Equal(events.Take(1), Rows(second["Data/DLib"], "main", "events"));
                // Descriptions come through whole because the filter limits only events.
                Assert.Equal(descriptions, Rows(second["Data/DLib"], "main", "descriptions"));
            }
        }

        [Fact]
        public void ImportsThatImportNothingEndWith1()
        {
            using (Home home = new Home())
            {
                string output;
                Directory.CreateDirectory(home["in"]);
                File.WriteAllBytes(home["in/x.dat"], new byte[0]);
                // A folder whose only file is empty imports nothing and ends with 1.
                Assert.Equal(1, home.Run("DLibM.exe", "-job=import -folder=" + home["in"], out output));
                // A folder that does not exist also ends with 1.
                Assert.Equal(1, home.Run("DLibM.exe", "-job=import -folder=" + home["none"], out output));
                // The server is given as host,port with port 1; the job fails and ends with 1.
                Assert.Equal(1, home.Run("DLibM.exe", "-job=sqlimport -server=localhost,1 -database=x -dbauth=sql", out output));
                Assert.Contains("Job sqlimport failed", output);
            }
        }

        [Fact]
        public void MergeAndSyncCopyBetweenDatabasesAndRefuseBadParameters()
        {
            using (Home home = new Home())
            {
                string dbs = home["dbs"], output;
                // The source store is encrypted with spw and lives in the same folder as the
                // destinations.
                IDBase source = DLibAPI.DBaseOpen(new DConnectionInfo() { Path = dbs, Name = "src", IsEncrypted = true, EncryptionPassword = "spw" });
                // These two descriptions share id 7 and differ only in OS version.
                Insert(source.GetTable("descriptions"), "description id", 7, "os version", "6.1", "description", "logged on");
                Insert(source.GetTable("descriptions"), "description id", 7, "os version", "10.0", "description", "logged on");
                // Two security events and one application event follow.
                Insert(source.GetTable("events"), "log name", "security", "event id", 4624, "description id", 7);
                Insert(source.GetTable("events"), "log name", "application", "event id", 1000, "description id", 8);
                Insert(source.GetTable("events"), "log name", "security", "event id", 4625, "description id", 7);
                // These source arguments are shared by each run. The destinations are unencrypted,
                // so Rows reads them without a password.
                string from = "-sourcePath=" + dbs + " -sourceName=src -sourceEncPass=spw -destinationPath=" + dbs;

                // Merge runs twice with a filter on log name.
                for (int run = 1; run <= 2; run++)
                    Assert.Equal(0, home.Run("DLibM.exe", "-job=merge " + from + " -destinationName=dst -filter=\"log name = security\"", out output));
                // The second merge does not duplicate descriptions.
                Assert.Equal(2, Rows(dbs, "dst", "descriptions").Count);
                List<string> merged = Rows(dbs, "dst", "events");
                // Each merge appends the two security events again, so 2 × 2 = 4.
                Assert.Equal(4, merged.Count);
                Assert.All(merged, r => Assert.Contains("log name=security", r));

                // Sync runs twice into a fresh destination.
                for (int run = 1; run <= 2; run++)
                    Assert.Equal(0, home.Run("DLibM.exe", "-job=sync " + from + " -destinationName=top", out output));
                // After two syncs the destination holds exactly the source's three events, not
                // six.
                Assert.Equal(Rows(dbs, "src", "events", "spw"), Rows(dbs, "top", "events"));
                Assert.Equal(2, Rows(dbs, "top", "descriptions").Count);

                // A wrong source password gives exit 1 and a message about the invalid password.
                Assert.Equal(1, home.Run("DLibM.exe", "-job=merge " + from.Replace("spw", "bad") + " -destinationName=dst", out output));
                Assert.Contains("password passed to the job is invalid", output);
                // A missing -sourceName is a parameter error and gives exit 2.
                Assert.Equal(2, home.Run("DLibM.exe", "-job=merge -sourcePath=" + dbs + " -destinationPath=" + dbs + " -destinationName=dst", out output));
                Assert.Contains("Missing parameter -sourceName", output);
            }
        }

        [Fact]
        public void OlderFormatImportMapsColumnsAndTags()
        {
            using (Home home = new Home())
            {
                Directory.CreateDirectory(home["v1"]);
                // Three tables are written: evt, syslog and descriptions. Only evt has the tag
                // columns.
                WriteV1(home["v1/old.db1"],
                    "evt", new[] { "log name:String", "event id:Int32", "date:DateTime", "computer:String", "importance:Byte", "anon fields:Int64", "ext tags:String", "rel exttags:String", "sys tags:String" },
                    new[] { new object[] { "application", 1000, new DateTime(2019, 3, 4), "SRV1", (byte)2, 0L, "%@usr@alice~usr~%", "", "%@01@HOST1~01~%%@02@S-1-5-18~02~%" } },
                    "syslog", new[] { "computer:String", "severity:Byte", "facility:Byte" }, new[] { new object[] { "RTR1", (byte)3, (byte)1 } },
                    "descriptions", new[] { "description id:Int32", "event id:Int32", "description:String", "os version:String" },
                    new[] { new object[] { 9, 1000, "Application error", "6.1" } });
                string output;
                // The job finds old.db1 from -sourcePath and -sourceName=old.
                Assert.Equal(0, home.Run("DLibM.exe", "-job=v1import -sourcePath=" + home["v1"] + " -sourceName=old", out output));
                List<string> events = Rows(home["Data/DLib"], "main", "events");
                // One row comes from evt and one from syslog, and the syslog row is listed first.
                Assert.Equal(2, events.Count);
                // Syslog rows get log format syslog, with their severity and facility kept.
                Assert.Contains("log format=syslog", events[0]);
                Assert.Contains("severity=3|facility=1", events[0]);
                // evt rows get log format windows, and the date keeps its day with a zero time.
                Assert.Contains("log format=windows|log name=application|date=03/04/2019 00:00:00|event id=1000", events[1]);
                Assert.Contains("importance=2", events[1]);
                // As with legacy files, computer becomes monitored machine, and sys tags 01 and 02
                // become computer and user SID.
                Assert.Contains("monitored machine=SRV1", events[1]);
                Assert.Contains("computer=HOST1|user sid=S-1-5-18", events[1]);
                // The usr ext tag fills both user name and field 00.
                Assert.Contains("user name=alice|field 00=alice", events[1]);
                // Descriptions map column for column.
                Assert.Equal("description id=9|event id=1000|description=Application error|os version=6.1", Rows(home["Data/DLib"], "main", "descriptions").Single());
            }
        }

        [Fact]
        public void OlderSecurityRowsLeaveTheFieldColumnsOfLaterRows()
        {
            using (Home home = new Home())
            {
                Directory.CreateDirectory(home["v1"]);
                // A security row and an application row are written, both with a usr ext tag.
                WriteV1(home["v1/old.db1"],
                    "evt", new[] { "log name:String", "event id:Int32", "anon fields:Int64", "ext tags:String", "rel exttags:String", "sys tags:String" },
                    new[] { new object[] { "security", 4624, 0L, "%@usr@bob~usr~%", "", "" }, new object[] { "application", 1000, 0L, "%@usr@alice~usr~%", "", "" } });
                string output;
                Assert.Equal(0, home.Run("DLibM.exe", "-job=v1import -sourcePath=" + home["v1"] + " -sourceName=old", out output));
                List<string> events = Rows(home["Data/DLib"], "main", "events");
                // The security row's usr tag does not reach field 00.
                Assert.DoesNotContain("field 00=bob", events[0]);
                // The application row after it still gets field 00 from its own tag.
                Assert.Contains("user name=alice|field 00=alice", events[1]);
            }
        }

        [Fact]
        public void LegacyTrapDataIsStoredConverted()
        {
            using (Home home = new Home())
            {
                Directory.CreateDirectory(home["exp"]);
                // TRAP_DATA holds @name@value~name~ pairs.
                WriteExp(home["exp/traps.exp"], "pw", "snmp_traps", "cols:2;bookmark,i;COMPUTER,s;TRAP_DATA,s~;~rows:1;r:1,RTR1;\"@uptime@12345~uptime~@ifIndex@2~ifIndex~\"");
                string output;
                Assert.Equal(0, home.Run("DLibM.exe", "-job=expimport -folder=" + home["exp"] + " -password=pw -logs=snmp", out output));
                // Each pair is rewritten as $name:value$.
                Assert.Contains("trap data=$uptime:12345$$ifIndex:2$", Rows(home["Data/DLib"], "main", "events").Single());
            }
        }

        /// <summary>
        /// The rows a query over the whole table gives, each as "column=value|..."
        /// </summary>
        static List<string> Rows(string path, string name, string table, string password = null)
        {
            // The store is opened on each call, and a non-null password also sets IsEncrypted.
            IDTable dtable = DLibAPI.DBaseOpen(new DConnectionInfo() { Path = path, Name = name, IsEncrypted = password != null, EncryptionPassword = password }).GetTable(table);
            int error;
            string errorText;
            // A query with no filter covers the whole table.
            string query = dtable.QueryAdd(null, null, out error, out errorText, EvaluationPolicy.Asynchronous, QueryCompileMode.normal);
            dtable.RunQuery(query, true);
            long count = dtable.QueryGetResultsCount(query);
            List<string> rows = new List<string>();
            // Result ranges are inclusive, so the rows are 0..count-1. With no results that range
            // would be 0..-1, so an empty list is used instead.
            foreach (DRow row in count > 0 ? dtable.QueryGetResults(query, 0, count - 1) : new List<DRow>())
            {
                List<string> columns = null;
                List<DataValue> values = null;
                // Both lists start null and are filled by the call, with values in the same order
                // as their columns.
                row.ToDataRow().GetColumnsAndValues(ref columns, ref values);
                // The is deleted column is left out so rows from different stores compare equal
                // whatever that flag holds.
                rows.Add(string.Join("|", columns.Select((c, i) => c + "=" + values[i]).Where(c => !c.StartsWith("is deleted="))));
            }
            // The query is removed once its rows are read.
            dtable.RemoveQuery(query);
            return rows;
        }

        /// <summary>
        /// Inserts one row: column, value, column, value ...
        /// </summary>
        static void Insert(IDTable table, params object[] columnsAndValues)
        {
            DRow row = table.NewRow();
            // Pairs are read two at a time, so an odd count runs past the end of the array.
            for (int i = 0; i < columnsAndValues.Length; i += 2)
            {
                // Int values are set as int; any other value is cast to string, which throws for
                // non-string types.
                if (columnsAndValues[i + 1] is int)
                    row.SetValue((string)columnsAndValues[i], (int)columnsAndValues[i + 1]);
                else
                    row.SetValue((string)columnsAndValues[i], (string)columnsAndValues[i + 1]);
            }
            // The row is prepared before the insert, and Insert must report success.
            row.PrepareForInsert();
            Assert.True(table.Insert(new List<DRow>() { row }));
        }

        /// <summary>
        /// Writes a legacy export file: blocks of UTF-16 text in a compound file, encrypted with the password
        /// </summary>
        static void WriteExp(string file, string password, params string[] namesAndBlocks)
        {
            // The file is built in memory first, then encrypted in one pass.
            MemoryStream plain = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(plain);
            // The compound-file signature opens the file.
            writer.Write(CFUtils.Signature);
            List<long> offsets = new List<long>();
            // Each block's UTF-16 text is written back to back, with its start offset recorded.
            for (int i = 0; i < namesAndBlocks.Length; i += 2)
            {
                offsets.Add(plain.Position);
                writer.Write(Encoding.Unicode.GetBytes(namesAndBlocks[i + 1]));
            }
            // The footer holds the block count, then each block's name, offset and byte length,
            // and last its own offset.
            long footer = plain.Position;
            writer.Write(offsets.Count);
            for (int i = 0; i < offsets.Count; i++)
            {
                // BinaryWriter writes the name with a length prefix.
                writer.Write(namesAndBlocks[2 * i]);
                writer.Write(offsets[i]);
                // This is the byte length, not the character count, since UTF-16 uses two bytes
                // per code unit.
                writer.Write(Encoding.Unicode.GetByteCount(namesAndBlocks[2 * i + 1]));
            }
            writer.Write(footer);
            // The whole plain buffer goes through EncryptedStream into the new file.
            using (Stream stream = new EncryptedStream(File.Create(file), password))
                plain.WriteTo(stream);
        }

        /// <summary>
        /// Writes an older-format database, tables given as name, columns "name:TypeCode", rows: values of those types
        /// </summary>
        static void WriteV1(string file, params object[] tables)
        {
            // Layout: an int table count, then for each table its name, an int column count, each
            // column's name and TypeCode number, and a long row count. Each row holds every value
            // as an int length plus its bytes, followed by an int 0.
            using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
            {
                // There are three arguments per table, so 9 arguments give 3 tables.
                writer.Write(tables.Length / 3);
                for (int t = 0; t < tables.Length; t += 3)
                {
                    string[] columns = (string[])tables[t + 1];
                    object[][] rows = (object[][])tables[t + 2];
                    writer.Write((string)tables[t]);
                    writer.Write(columns.Length);
                    foreach (string column in columns)
                    {
                        writer.Write(column.Split(':')[0]);
                        // "Int32" parses to TypeCode.Int32 and is written as its number, 9.
                        writer.Write((int)Enum.Parse(typeof(TypeCode), column.Split(':')[1]));
                    }
                    writer.Write((long)rows.Length);
                    foreach (object[] row in rows)
                    {
                        foreach (object value in row)
                        {
                            // string, int, byte and long pick their ByteConverter overload;
                            // anything else is cast to DateTime, which throws if it is not one.
                            byte[] bytes = value is string ? ByteConverter.ToByteArray((string)value) : value is int ? ByteConverter.ToByteArray((int)value)
                                : value is byte ? ByteConverter.ToByteArray((byte)value) : value is long ? ByteConverter.ToByteArray((long)value) : ByteConverter.ToByteArray((DateTime)value);
                            writer.Write(bytes.Length);
                            writer.Write(bytes);
                        }
                        // An int 0 closes the row.
                        writer.Write(0);
                    }
                }
            }
        }
    }
}
