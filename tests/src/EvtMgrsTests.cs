/*
 * Checks several EvtMgrs managers on their own: descriptions kept in the event store and reloaded
 * after a database change, and the anonymization field table. It also covers the dashboard logon
 * cache in SQL Server Compact and object handle tracking across open and close events. Tag names
 * by position, parsing of events from one named source, and anonymization encryption complete the
 * set. Two small subclasses expose protected parts: DashboardCache runs the save step on demand,
 * and Descriptions reads a loaded template. Data lands in stores named by Config, so tests use
 * GUID-based hashes and computer names to keep their rows apart from other runs.
 */
namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlServerCe;
    using System.Linq;
    using System.Text;
    using DLibConnector;
    using Encryption;
    using EvtMgrs;
    using LANDETRO.Events.Common;
    using selmcrmi;
    using Xunit;

    public class EvtMgrsTests
    {
        /// <summary>
        /// The dashboard cache with its save step run at once instead of on its thread's 30 s turn
        /// </summary>
        class DashboardCache : GraphicsCacheMgr
        {
            public void Save(string table, string connectionString)
            {
                using (SqlCeConnection connection = new SqlCeConnection(connectionString))
                {
                    // The protected save runs inside a serializable transaction committed at once.
                    connection.Open();
                    using (SqlCeTransaction tx = connection.BeginTransaction(IsolationLevel.Serializable))
                    {
                        // SaveEventsIntoDB must report success before the commit.
                        Assert.True(SaveEventsIntoDB(connection, tx, table));
                        tx.Commit(CommitMode.Immediate);
                    }
                }
            }
        }

        /// <summary>
        /// A descriptions manager that shows the template it loaded
        /// </summary>
        class Descriptions : DescriptionsMgr
        {
            public string Template(int id)
            {
                // lstDescriptionsID is indexed by description id and holds DescriptionEntry
                // values.
                return ((DescriptionEntry)lstDescriptionsID[id]).template;
            }
        }

        [Fact]
        public void DescriptionsRoundTripThroughTheStore()
        {
            // A fresh hash means the add below finds no earlier row with it.
            string hash = Guid.NewGuid().ToString("N");
            DescriptionsMgr mgr = EvtManagers.GetDescriptionsMgr();
            int id = 1, found;
            // id goes in by ref and comes back as the id given to the new description.
            Assert.True(mgr.AddDescription(ref id, 4624, 0, "6.1", hash, "User %6 of %7 logged on", "<EventData><Data>%6</Data></EventData>"));
            // The same event, flags, OS version and hash are refused a second time.
            Assert.False(mgr.AddDescription(ref id, 4624, 0, "6.1", hash, "again", ""));
            Assert.True(mgr.DoesDescriptionExist(4624, 0, hash, out found));
            Assert.Equal(id, found);
            // a store file held by another program: the description stays pending until a synchronize writes it
            using (new System.IO.FileStream(System.IO.Path.Combine(Config.DataFolder, "DLib", "main", "descriptions.dtb"), System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                Assert.False(mgr.SynchronizeDescriptions());
            // Once the file is free, the pending description is written.
            Assert.True(mgr.SynchronizeDescriptions());

            // After a database change the manager is replaced, and the new one reads the
            // description back from the store.
            EvtManagers.OnDatabaseChanged();
            DescriptionsMgr reloaded = EvtManagers.GetDescriptionsMgr();
            Assert.NotSame(mgr, reloaded);
            string text;
            Assert.True(reloaded.DoesDescriptionExist(4624, 0, hash, out found));
            Assert.True(reloaded.GetDescription(found, out text));
            Assert.Equal(new object[] { id, "User %6 of %7 logged on" }, new object[] { found, text });
            // The template written with the description is visible from a fresh instance too.
            Assert.Equal("<EventData><Data>%6</Data></EventData>", new Descriptions().Template(id));

            // DLibM's cache by id, and an event's text made from its description
            Dictionary<int, DescriptionsHelper.DescriptionInfo> cache = new Dictionary<int, DescriptionsHelper.DescriptionInfo>();
            long lastCount = 0;
            // lastCount ends at the descriptions table's row count.
            DescriptionsHelper.UpdateDescriptionCache(ref cache, DLibAPI.MainDBaseGetTable("descriptions"), ref lastCount);
            Assert.Equal("6.1", cache[id].OSVersion);
            Assert.Equal(DLibAPI.MainDBaseGetTable("descriptions").RowCount, lastCount);
            DLibCommon.Row.DRow evt = DLibAPI.MainDBaseCreateNRows("events", 1)[0];
            evt.SetValue("field 05", "bob");
            evt.SetValue("field 06", "DOM");
            // %6 takes field 05 and %7 takes field 06, so insert %n reads field n-1.
            Assert.Equal("User bob of DOM logged on", DescriptionsHelper.FormatDescription(cache[id].Description, "6.1", evt.ToDataRow()));
            // %12, whose field 11 is unset, stays as it is, and so does a lone %.
            Assert.Equal("bob %12 %", DescriptionsHelper.FormatDescription("%6 %12 %", "6.1", evt.ToDataRow()));
        }

        [Fact]
        public void AnonymizationFieldTableAndOSFlags()
        {
            EvtEncryptionMgr mgr = EvtManagers.GetEvtEncryptionMgr();
            Assert.False(mgr.AnonymizationIsEnabled);
            // These are the field positions anonymized for event 4624 on OS 6.1.
            Assert.Equal(new List<int> { 5, 6, 18 }, mgr.GetEventFields(4624, "6.1").fieldPositions);
            Assert.Equal(new List<int> { 0, 1 }, mgr.GetEventFields(528, "5.2").fieldPositions);
            // An event with no entry gives null, and so does an unknown OS version.
            Assert.Null(mgr.GetEventFields(4720, "6.1"));
            Assert.Null(mgr.GetEventFields(4624, "9.9"));
            // OS 6.1 maps to flags 122 and back. An OS string not in the table gives 0, and any
            // other flag value gives an empty string.
            Assert.Equal(122, mgr.GetAnonimyzationFlagsForOS("6.1"));
            Assert.Equal(0, mgr.GetAnonimyzationFlagsForOS("6"));
            Assert.Equal("6.1", mgr.GetOSFromAnonimyzationFlags(122));
            Assert.Equal("", mgr.GetOSFromAnonimyzationFlags(123));
            Assert.Equal("", mgr.GetOSFromAnonimyzationFlags(122 + 1024));
        }

        static List<string> Rows(string connectionString, string sql, string computer)
        {
            List<string> rows = new List<string>();
            using (SqlCeConnection connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                using (SqlCeCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = sql;
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = "@computer";
                    p.Value = computer;
                    cmd.Parameters.Add(p);
                    using (DbDataReader reader = cmd.ExecuteReader())
                        while (reader.Read())
                            rows.Add(string.Join("|", new object[reader.FieldCount].Select((o, i) => Convert.ToString(reader.GetValue(i)))));
                }
            }
            return rows;
        }

        [Fact]
        public void LogonEventsReachTheirCacheDatabaseAndOldOnesArePruned()
        {
            // A unique computer name keeps this run's rows apart from others in the cache
            // database.
            string computer = "PC" + Guid.NewGuid().ToString("N");
            string sql = "SELECT EVENTID, CATEGORY, USERNAME, EVENT_DATE FROM cache_logons WHERE SCANNED_COMPUTER = @computer ORDER BY EVENT_DATE";
            DashboardCache cache = new DashboardCache();
            // Tag 5 is the user and tag 6 the domain, stored together as DOM\bob.
            List<string> tags = new List<string> { "", "", "", "", "", "bob", "DOM" };
            DateTime now = DateTime.Now;
            cache.AddLogonEvent(4624, now, computer, true, tags);
            cache.AddLogonEvent(4625, now.AddDays(-10), computer, true, tags);
            // 538 is not stored, as the row count shows.
            cache.AddLogonEvent(538, now, computer, true, tags);
            cache.Save("cache_logons", Config.DashboardCacheLogonsConnectionString);

            List<string> rows = Rows(Config.DashboardCacheLogonsConnectionString, sql, computer);
            Assert.Equal(2, rows.Count);
            // Ordered by date, the ten-day-old 4625 comes first with category 0.
            Assert.StartsWith("4625|0|DOM\\bob|", rows[0]);
            // 4624 gets category 1, and its date is stored as noon of its day, not the exact time.
            Assert.Equal("4624|1|DOM\\bob|" + now.Date.AddHours(12), rows[1]);

            // a new manager's thread prunes the rows older than 7 days first
            new DashboardCache();
            // This polls up to 100 times at 100 ms, stopping once a single row is left.
            for (int i = 0; i < 100 && Rows(Config.DashboardCacheLogonsConnectionString, sql, computer).Count > 1; i++)
                System.Threading.Thread.Sleep(100);
            // The ten-day-old 4625 row is gone, and today's 4624 row stays.
            Assert.Equal(new[] { rows[1] }, Rows(Config.DashboardCacheLogonsConnectionString, sql, computer));
        }

        [Fact]
        public void ObjectHandlesOpenAndCloseByEventId()
        {
            ObjectMgr mgr = new ObjectMgr();
            // Tag 01 is the user, 07 the object name, 08 the handle and 14 the process id; the
            // last two are in hex.
            string open = "%@01@bob~01~%%@07@C:\\data\\report.docx~07~%%@08@0x1a4~08~%%@14@0x9c4~14~%";
            // An open event only records the handle and returns nothing.
            Assert.Null(mgr.ProcessEvent(4656, "PC1", open, "6.1"));
            // 4660 with tag 06 equal to the handle closes it.
            ObjectInfo closed = mgr.ProcessEvent(4660, "PC1", "%@06@0x1a4~06~%", "6.1");
            // 0x1a4 = 420 and 0x9c4 = 2500.
            Assert.Equal(new object[] { 420, 2500, "C:\\data\\report.docx", "bob" },
                new object[] { closed.objectID, closed.processID, closed.objectName, closed.clientUserName });
            // The handle is forgotten on close, so a second close finds nothing.
            Assert.Null(mgr.ProcessEvent(4660, "PC1", "%@06@0x1a4~06~%", "6.1"));

            // 560 reads decimal tags and upper-cases DOMAIN\USER; 562 forgets without handing back; 512 resets the machine
            string open560 = "%@03@file.txt~03~%%@04@17~04~%%@07@99~07~%%@12@bob~12~%%@13@dom~13~%";
            mgr.ProcessEvent(560, "PC2", open560, "5.2");
            // Tag 02 = 17 matches the handle from tag 04, and tags 13 and 12 give DOM\BOB.
            Assert.Equal("DOM\\BOB", mgr.ProcessEvent(564, "PC2", "%@02@17~02~%", "5.2").clientUserName);
            mgr.ProcessEvent(560, "PC2", open560, "5.2");
            // After 562, the next 564 on that handle finds nothing.
            Assert.Null(mgr.ProcessEvent(562, "PC2", "%@02@17~02~%", "5.2"));
            Assert.Null(mgr.ProcessEvent(564, "PC2", "%@02@17~02~%", "5.2"));
            mgr.ProcessEvent(560, "PC2", open560, "5.2");
            mgr.ProcessEvent(512, "PC2", "", "5.2");
            // After 512, the reopened handle is no longer known.
            Assert.Null(mgr.ProcessEvent(564, "PC2", "%@02@17~02~%", "5.2"));
        }

        [Fact]
        public void TagNamesByPositionFallBackToTheDefaultPublisher()
        {
            ExtTagsMgr mgr = new ExtTagsMgr();
            // The tags are loaded as soon as the manager is built.
            Assert.True(mgr.TagsAreLoaded);
            // The event id, OS version, publisher and position together pick the name.
            Assert.Equal("SubjectUserName", mgr.GetTagName(4624, "6.1", "Microsoft-Windows-Security-Auditing", 1));
            Assert.Equal("State", mgr.GetTagName(7036, "6.1", "Service Control Manager", 1));
            // A position with no name gives an empty string, as does an unknown publisher.
            Assert.Equal("", mgr.GetTagName(7036, "6.1", "Service Control Manager", 2));
            Assert.Equal("", mgr.GetTagName(4624, "6.1", "Other", 0));
        }

        [Fact]
        public void LANguardEventsAreRoutedByTheirSource()
        {
            LANDETROEventsMgr mgr = new LANDETROEventsMgr();
            string description = "Scan of computer WS01 completed: 3 vulnerabilities found.";
            string important = "";
            // The description is parsed into its computer and vulnerability count, and the
            // computer is also put into important.
            Assert.Equal(new List<string> { "WS01", "3" }, mgr.GetExtendedTags(1, "LANDETRO LANguard", description, ref important));
            Assert.Equal("WS01", important);
            Assert.Equal("WS01", mgr.GetComputer("LANDETRO LANguard", description));
            Assert.Equal("Patch deployment", mgr.GetCategory(2, "LANDETRO LANguard", 2));
            Assert.Equal("Patch %1 was deployed on computer %2.", mgr.GetDescription(2, "LANDETRO LANguard", 2));
            // A description that does not match the pattern gives no tags.
            Assert.Empty(mgr.GetExtendedTags(1, "LANDETRO LANguard", "something else", ref important));
            // Any other source gets no computer.
            Assert.Equal("", mgr.GetComputer("Other source", description));
            StringBuilder tags = new StringBuilder();
            // This builds the same %@NN@value~NN~% form used by sys tags.
            LANDETROEventsMgr.AddReplacementString(tags, "WS01", "01");
            Assert.Equal("%@01@WS01~01~%", tags.ToString());
        }

        [Fact]
        public void AnonymizedValuesDecryptOnlyWithTheSamePasswords()
        {
            string encrypted = EncryptionApi.EncryptStringForAnon("alice");
            Assert.NotEqual("alice", encrypted);
            // Decryption is set up with the two settings passwords composed together.
            EncryptionApi.InitializeAnonDecryption(EncryptionSettings.ComposePasswords(EncryptionSettings.Password1, EncryptionSettings.Password2));
            Assert.Equal("alice", EncryptionApi.DecryptStringForAnon(encrypted));
            EncryptionApi.InitializeAnonDecryption(EncryptionSettings.ComposePasswords("wrong", "passwords"));
            // Any other password pair makes decryption throw.
            Assert.ThrowsAny<Exception>(() => EncryptionApi.DecryptStringForAnon(encrypted));
        }
    }
}
