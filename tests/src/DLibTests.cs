/*
 * Exercises DLibAPI directly on stores placed in a fresh temporary folder for each test instance,
 * which Dispose deletes. Tests fill the events table with InsertEvents, build filters from
 * FilterLine values with Line, and read results through AddQuery and EventIds, which run a query
 * and map each row to its event id. InOtherProcess runs a static method in a new AppDomain. The
 * folder path is handed in and the result handed back through AppDomain data, so checks cover
 * stores written in one domain and opened in another.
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
    using DLibConnector;
    using Filtering;
    using Xunit;

    /// <summary>
    /// The event store through DLibAPI, as DLibM and EvtMgrs call it. A second AppDomain stands
    /// for a second process: it has its own opened databases.
    /// </summary>
    public class DLibTests : IDisposable
    {
        /// <summary>
        /// A GUID makes the folder unique per instance, so tests do not share stores.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "dlib_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The folder exists only if the test created something in it.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        IDBase Open(string name, string password = null)
        {
            // A non-null password, even an empty one, asks for an encrypted store.
            return DLibAPI.DBaseOpen(new DConnectionInfo { Path = folder, Name = name, IsEncrypted = password != null, EncryptionPassword = password });
        }

        /// <summary>
        /// Inserts events with ids 1..n, log names cycling system/application/security, date 2024-01-id
        /// </summary>
        static void InsertEvents(IDTable events, int first, int n)
        {
            string[] logs = { "system", "application", "security" };
            List<DRow> rows = RowUtils.CreateNRows(n, events, events.Info, events.NumFixedCols);
            for (int i = 0; i < n; i++)
            {
                // Ids run from first to first+n-1, not always from 1.
                int id = first + i;
                rows[i].SetValue("log format", "windows");
                // logs[id % 3] gives id 1 application, 2 security and 3 system.
                rows[i].SetValue("log name", logs[id % 3]);
                rows[i].SetValue("event id", id);
                // Id 4, for example, gets 2024-01-05.
                rows[i].SetValue("date", new DateTime(2024, 1, 1).AddDays(id));
                // Only even ids get field 00, stored as bytes.
                if (id % 2 == 0)
                    rows[i].SetValue("field 00", ByteConverter.ToByteArray("even " + id));
            }
            Assert.True(events.Insert(rows));
        }

        static string AddQuery(IDTable table, List<FilterLine> filter, out int error)
        {
            string errorText;
            string queryId = DLibAPI.TableAddQuery(table, filter, null, out error, out errorText, EvaluationPolicy.Asynchronous, QueryCompileMode.normal);
            // A failed compile leaves no query to run, and the caller checks error.
            if (error == 0)
                table.RunQuery(queryId, true);
            return queryId;
        }

        static List<int> EventIds(IDTable table, List<FilterLine> filter)
        {
            int error;
            string queryId = AddQuery(table, filter, out error);
            Assert.Equal(0, error);
            long count = table.QueryGetResultsCount(queryId);
            // The result range is inclusive, ending at count - 1.
            return DLibAPI.TableGetRows(table, 0, count - 1, queryId).Select(r => ByteConverter.ToInt32(r.GetValue("event id"))).ToList();
        }

        static FilterLine Line(string field, FieldOperator op, string value, int open = 0, int close = 0)
        {
            return new FilterLine { FieldName = field, FieldOperator = op, StringValue = value, OpenedBracketsCount = open, ClosedBracketsCount = close };
        }

        /// <summary>
        /// Runs the job in another AppDomain, given the test's folder as "folder"; returns what it set as "result"
        /// </summary>
        object InOtherProcess(CrossAppDomainDelegate job)
        {
            // The new domain reuses this domain's setup, so it resolves assemblies from the same
            // place.
            AppDomain other = AppDomain.CreateDomain("other", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // Only the folder path crosses over, and the job reads it with GetData.
                other.SetData("folder", folder);
                other.DoCallBack(job);
                return other.GetData("result");
            }
            finally
            {
                // The domain is unloaded whether or not the job throws.
                AppDomain.Unload(other);
            }
        }

        [Fact]
        public void StoresQueriesPagesMarksDeletedAndAnotherProcessReadsBack()
        {
            IDBase dbase = Open("store");
            Assert.NotNull(dbase);
            Assert.True(DLibAPI.DBaseExists(folder, "store"));
            Assert.False(DLibAPI.DBaseIsEncrypted(folder, "store"));
            Assert.NotNull(dbase.GetTable("descriptions"));
            IDTable events = dbase.GetTable("events");
            // This inserts 25 events with ids 1..25.
            InsertEvents(events, 1, 25);
            Assert.True(events.Info.HasCol("field 00"));

            int error;
            string queryId = AddQuery(events, new List<FilterLine> { Line("event id", FieldOperator.GreaterThan, "3") }, out error);
            // Event id > 3 leaves ids 4..25, which is 22 rows.
            Assert.Equal(22, events.QueryGetResultsCount(queryId));
            List<int> paged = new List<int>();
            // Pages of ten are read: 0-9, 10-19, and 20-29, which returns only the two rows left.
            for (long from = 0; from < 22; from += 10)
                paged.AddRange(events.QueryGetResults(queryId, from, from + 9).Select(r => ByteConverter.ToInt32(r.GetValue((short)4))));
            Assert.Equal(Enumerable.Range(4, 22), paged);
            // Row 0 of the result is event 4. It is even, so it has field 00, and its date is
            // 2024-01-01 plus 4 days.
            DRow fourth = events.QueryGetResults(queryId, 0, 0)[0];
            Assert.Equal("even 4", (string)fourth.ToDataRow().GetValue("field 00"));
            Assert.Equal(new DateTime(2024, 1, 5), (DateTime)fourth.ToDataRow().GetValue("date"));

            // Every row of the query is marked deleted, and the call returns 0 here.
            Assert.Equal(0, events.MarkDeletedFlag(queryId, true));
            events.RemoveQuery(queryId);
            // A removed query id gives -4 as its count.
            Assert.Equal(-4, events.QueryGetResultsCount(queryId));
            // Deleted rows drop out of later queries, leaving 1, 2 and 3.
            Assert.Equal(new[] { 1, 2, 3 }, EventIds(events, null));

            // another process reads what this one wrote, and this one reads what it adds
            Assert.Equal("1,2,3", InOtherProcess(OtherProcessReadsAndAdds));
            // Event 100, added by the other domain, is seen here.
            Assert.Equal(new[] { 1, 2, 3, 100 }, EventIds(events, null));
            // RowCount still counts the 22 deleted rows: 25 + 1 = 26.
            Assert.Equal(26, events.RowCount);
        }

        static void OtherProcessReadsAndAdds()
        {
            string path = (string)AppDomain.CurrentDomain.GetData("folder");
            // The store is opened without a password because it is unencrypted.
            IDTable events = DLibAPI.DBaseOpen(new DConnectionInfo { Path = path, Name = "store" }).GetTable("events");
            // An empty filter list returns the same rows as null.
            AppDomain.CurrentDomain.SetData("result", string.Join(",", EventIds(events, new List<FilterLine>())));
            // This adds event 100 to the store the first domain still has open.
            InsertEvents(events, 100, 1);
        }

        /// <summary>
        /// Filters over events 1..6 (log names cycle system, application, security; "field 00"
        /// only on even ids). Lines: field|operator|value|open|close, separated by ';'.
        /// </summary>
        [Theory]
        [InlineData(null, "1,2,3,4,5,6")]
        [InlineData("event id|Equal|3|0|0", "3")]
        [InlineData("event id|GreaterThan|4|0|0", "5,6")]
        [InlineData("event id|LessThan|3|0|0", "1,2")]
        [InlineData("event id|InSet|2, 5,9|0|0", "2,5")]
        [InlineData("log name|Equal|SYSTEM|0|0", "3,6")]
        [InlineData("log name|Contains|PLIC|0|0", "1,4")]
        [InlineData("log name|Like|s_c%|0|0", "2,5")]
        [InlineData("date|GreaterThan|2024-01-05|0|0", "5,6")]
        [InlineData("field 00|Like|even%|0|0", "2,4,6")]
        [InlineData("event id|Equal|not a number|0|0", "")]
        [InlineData("event id|GreaterThan|1|1|0;log name|Equal|system|0|0;event id|LessThan|6|0|1", "3")]
        [InlineData("event id|GreaterThan|1|1|0;log name|Equal|system|0|0", "error")]
        [InlineData("event id|GreaterThan|1|0|1;log name|Equal|system|1|0", "error")]
        [InlineData("no such column|Equal|1|0|0", "error")]
        public void FilterRules(string lines, string expected)
        {
            // The six events are: application 1 and 4, security 2 and 5, system 3 and 6. Field 00
            // is on 2, 4 and 6, and dates run 2024-01-02..07.
            IDTable events = Open("filters").GetTable("events");
            InsertEvents(events, 1, 6);
            // Null stays null, which queries the whole table; each other line is
            // field|operator|value|open|close.
            List<FilterLine> filter = lines == null ? null : lines.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Split('|'))
                .Select(p => Line(p[0], (FieldOperator)Enum.Parse(typeof(FieldOperator), p[1]), p[2], int.Parse(p[3]), int.Parse(p[4]))).ToList();

            int error;
            string queryId = AddQuery(events, filter, out error);
            // The error cases are an unmatched opening bracket, a closing bracket before its
            // opening one, and an unknown column.
            if (expected == "error")
            {
                Assert.NotEqual(0, error);
                Assert.Null(queryId);
                // In the bracket cases the evaluator itself rejects the filter with
                // ArgumentException. The unknown-column case is checked only through the error
                // code.
                if (filter[0].FieldName != "no such column")
                    Assert.Throws<ArgumentException>(() => new DLibCommon.FilterEval.FilterEvaluator(events).Initialize(filter));
                return;
            }
            Assert.Equal(0, error);
            // SYSTEM matches system ignoring case (3,6), and s_c% matches security (2,5). date >
            // 2024-01-05 excludes id 4, whose date is that day. A non-number compared to event id
            // gives no rows and no error. The bracketed three lines give only 3, so they are
            // joined by AND.
            Assert.Equal(expected, string.Join(",", EventIds(events, filter)));
        }

        [Fact]
        public void EncryptedDatabaseOpensOnlyWithItsPassword()
        {
            // An empty password asks for encryption but opens nothing.
            Assert.Null(Open("secret", ""));
            // Opening with a password creates the store encrypted.
            IDBase dbase = Open("secret", "right");
            Assert.True(dbase.Metadata.Encrypted);
            IDTable descriptions = dbase.GetTable("descriptions");
            DRow row = descriptions.NewRow();
            row.SetValue("description id", ByteConverter.ToByteArray(7));
            row.SetValue("description", ByteConverter.ToByteArray("An account was logged on"));
            Assert.True(descriptions.Insert(new List<DRow> { row }));

            Assert.True(DLibAPI.DBaseIsEncrypted(folder, "secret"));
            Assert.True(DLibAPI.DBaseIsPasswordOK(folder, "secret", "right"));
            Assert.False(DLibAPI.DBaseIsPasswordOK(folder, "secret", "wrong"));
            // The server also reports an empty password as wrong.
            Assert.False(DLibAPI.Server.DBaseIsPasswordOK(folder, "secret", ""));
            Assert.Null(Open("secret", "wrong"));
            // Without a password the encrypted store does not open.
            Assert.Null(DLibAPI.DBaseOpen(new DConnectionInfo { Path = folder, Name = "secret" }));
            // The stored bytes do not show the description text as UTF-8.
            byte[] file = File.ReadAllBytes(Path.Combine(folder, "secret", "descriptions.dtb"));
            Assert.DoesNotContain("logged on", Encoding.UTF8.GetString(file));

            // The other domain is refused with a wrong password and reads the row with the right
            // one.
            Assert.Equal("locked;An account was logged on", InOtherProcess(OtherProcessReadsEncrypted));
        }

        static void OtherProcessReadsEncrypted()
        {
            string path = (string)AppDomain.CurrentDomain.GetData("folder");
            // IsEncrypted stays false here, yet the wrong password is still refused and the right
            // one opens the store.
            string result = DLibAPI.DBaseOpen(new DConnectionInfo { Path = path, Name = "secret", EncryptionPassword = "wrong" }) == null ? "locked" : "open";
            IDTable descriptions = DLibAPI.DBaseOpen(new DConnectionInfo { Path = path, Name = "secret", EncryptionPassword = "right" }).GetTable("descriptions");
            int error;
            string queryId = AddQuery(descriptions, null, out error);
            // The single inserted row is result 0.
            DRow row = descriptions.QueryGetResults(queryId, 0, 0)[0];
            AppDomain.CurrentDomain.SetData("result", result + ";" + ByteConverter.ToString(row.GetValue("description")));
        }
    }
}
