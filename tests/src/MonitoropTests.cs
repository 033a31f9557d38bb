/*
 * Feeds notifications to MonitorDataManager in batches, then reads the written files back through
 * a fresh XMLStatisticsWriter constructed with false. It checks cumulative, today's and per-date
 * totals, message retention, resets, how files shrink, and recovery from locked or corrupt files.
 * Each read call goes back to the files, so one reader sees changes made after it was created. The
 * asserts expect data on disk only after StopWCFMonitoringService, so every batch ends with that
 * stop before anything is read.
 */
namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Monitorop;
    using Monitorop.MonitorData;
    using Xunit;

    /// <summary>
    /// The statistics writer fed through the monitoring gateway, as the processing service does, on the tests'
    /// own data folder (bin/tests/Data/Operational), which each test empties first.
    /// </summary>
    public class MonitoropTests
    {
        /// <summary>
        /// Read from the clock once when the class loads and shared by every test, so the stamps a
        /// test writes and the dates it queries agree.
        /// </summary>
        static readonly DateTime Today = DateTime.Now;
        static readonly DateTime Yesterday = DateTime.Now.AddDays(-1);

        public MonitoropTests()
        {
            // Removes the folder with everything in it, so nothing written by an earlier test is
            // read back.
            Directory.Delete(selmcrmi.Config.DataFolder_Operational, true);
        }

        /// <summary>
        /// One batch: the gateway is started, fed and stopped (the writer writes on shutdown)
        /// </summary>
        static void Write(params object[] notifications)
        {
            MonitorDataManager.StartWCFMonitoringService(null);
            foreach (object notification in notifications)
                MonitorDataManager.AddNotificationObject(notification);
            MonitorDataManager.StopWCFMonitoringService();
            // Checked right after the stop, so a batch that did not reach the disk fails here
            // rather than in the later reads.
            Assert.True(MonitorDataManager.FlushCompleted);
        }

        /// <summary>
        /// Every entry is for the Security log; one test uses "PC1" and "pc1" to check that machine
        /// names differ only in case.
        /// </summary>
        static MachineStats Stats(string machine, DateTime time, long scanned, long noise, long critical)
        {
            return new MachineStats { Machine = machine, LogName = "Security", TimeStamp = time, ScannedMessages = scanned, NoiseMessages = noise, CriticalSecMessages = critical };
        }

        /// <summary>
        /// Job, machine, log and source are the same on every message; only text, type and time
        /// vary.
        /// </summary>
        static Message Msg(string text, MessageType type, DateTime time)
        {
            return new Message { JobId = "1", Machine = "PC1", LogName = "Security", MessageText = text, Source = MessageSource.SELMPROCESSOR, TimeStamp = time, Type = type };
        }

        static void AssertTotals(IEnumerable<MachineStats> list, long scanned, long noise, long critical)
        {
            // The three sums are compared as one array, so a failure shows all three totals at
            // once.
            Assert.Equal(new[] { scanned, noise, critical },
                new[] { list.Sum(s => s.ScannedMessages), list.Sum(s => s.NoiseMessages), list.Sum(s => s.CriticalSecMessages) });
        }

        [Fact]
        public void StatisticsOfTwoBatchesGiveCumulativeTodaysAndPerDayTotals()
        {
            // The cumulative totals are 10+5+100+7 = 122 scanned, 3+1+0+2 = 6 noise and 1+0+0+2 =
            // 3 critical, with "PC1" and "pc1" merged into one entry. The JobInfo adds to no
            // total.
            Write(Stats("PC1", Today, 10, 3, 1), Stats("pc1", Today, 5, 1, 0), Stats("PC1", Yesterday, 100, 0, 0), new JobInfo { JobId = "1" });
            Write(Stats("PC1", Today, 7, 2, 2));

            XMLStatisticsWriter reader = new XMLStatisticsWriter(false);
            List<MachineStats> cumulative = reader.DeseralizeLogStats();
            Assert.Single(cumulative);
            AssertTotals(cumulative, 122, 6, 3);
            List<MachineStats> today = reader.DeseralizeLogStatsRT();
            // Today's list keeps each of today's entries apart (10 and 5 from the first batch, 7
            // from the second) and leaves out yesterday's 100. It is sorted so storage order does
            // not matter.
            Assert.Equal(new long[] { 10, 7, 5 }, today.Select(s => s.ScannedMessages).OrderByDescending(n => n));
            List<MachineStats> day = reader.GetMachineStatsByDate(Today);
            Assert.Single(day);
            // For today's date the three entries merge into one, giving 10+5+7 = 22 scanned.
            AssertTotals(day, 22, 6, 3);
            AssertTotals(reader.GetMachineStatsByDate(Yesterday), 100, 0, 0);
        }

        [Fact]
        public void MessagesAreKeptAllAndTheInfoOnesByDate()
        {
            Write(Msg("done", MessageType.INFO, Today), Msg("failed", MessageType.ERROR, Today), Msg("licence", MessageType.Alert, Today), Msg("old", MessageType.INFO, Yesterday));

            XMLStatisticsWriter reader = new XMLStatisticsWriter(false);
            Assert.Equal(4, reader.DeseralizeMessages().Count);
            // All four messages are kept, but the date query returns only that day's INFO ones, so
            // "failed" (ERROR) and "licence" (Alert) are left out.
            Assert.Equal(new[] { "done" }, reader.GetMessagesByDate(Today).Select(m => m.MessageText));
            Assert.Equal(new[] { "old" }, reader.GetMessagesByDate(Yesterday).Select(m => m.MessageText));
        }

        [Fact]
        public void ResetErasesOneMachineOrAll()
        {
            Write(Stats("PC1", Today, 10, 0, 0), Stats("PC2", Today, 20, 0, 0));

            // The lowercase "pc1" removes the entry stored as "PC1".
            new XMLStatisticsWriter(false).ResetMachineStats("pc1");
            XMLStatisticsWriter reader = new XMLStatisticsWriter(false);
            Assert.Equal(new[] { "PC2" }, reader.DeseralizeLogStats().Select(s => s.Machine));
            Assert.Equal(new[] { "PC2" }, reader.DeseralizeLogStatsRT().Select(s => s.Machine));

            // "%" clears every machine from the cumulative and today's lists. The per-date history
            // keeps 10+20 = 30.
            new XMLStatisticsWriter(false).ResetMachineStats("%");
            Assert.Empty(reader.DeseralizeLogStats());
            Assert.Empty(reader.DeseralizeLogStatsRT());
            AssertTotals(reader.GetMachineStatsByDate(Today), 30, 0, 0);
        }

        [Fact]
        public void FilesThatShrinkAreWrittenWhole()
        {
            string stats = Path.Combine(selmcrmi.Config.DataFolder_Operational, "stats_logStats.xml.gz");
            Write(Stats("PC1", Today, 10, 0, 0), Stats("PC2", Today, 20, 0, 0));
            long before = new FileInfo(stats).Length;
            new XMLStatisticsWriter(false).ResetMachineStats("PC1");
            // The rewritten file must be smaller than before, so the old contents may not be left
            // behind past the new end.
            Assert.True(new FileInfo(stats).Length < before);

            // at 3000 kept messages the oldest goes: a short message in place of a long one
            string messages = Path.Combine(selmcrmi.Config.DataFolder_Operational, "stats_messages.xml.gz");
            // 3000 long messages, each holding two GUIDs of text; the next batch's one short
            // message then replaces the oldest of them.
            Write(Enumerable.Range(0, 3000).Select(i => (object)Msg(Guid.NewGuid() + " " + Guid.NewGuid(), MessageType.ERROR, Today)).ToArray());
            before = new FileInfo(messages).Length;
            Write(Msg("short", MessageType.ERROR, Today));
            Assert.True(new FileInfo(messages).Length < before);
            Assert.Equal("short", new XMLStatisticsWriter(false).DeseralizeMessages().Last().MessageText);
        }

        [Fact]
        public void AFailedReadOrWriteLeavesTheFilesToOthers()
        {
            Write(Stats("PC1", Today, 10, 0, 0));
            string stats = Path.Combine(selmcrmi.Config.DataFolder_Operational, "stats_logStats.xml.gz");
            XMLStatisticsWriter writer = new XMLStatisticsWriter(false);
            // With the file held open and unshared, the write must fail with an IOException. The
            // read that follows must finish within 5 seconds, so the failed write may not leave
            // anything waiting.
            using (new FileStream(stats, FileMode.Open, FileAccess.Read, FileShare.None))
                Assert.ThrowsAny<IOException>(() => writer.SerializeLogStats(new List<MachineStats>()));
            Assert.True(System.Threading.Tasks.Task.Run(() => writer.DeseralizeLogStats()).Wait(5000));

            // Content that is not gzip must read as an empty list, not throw. The exclusive open
            // afterwards fails if the reads left the file open.
            File.WriteAllText(stats, "not a gzip file");
            Assert.Empty(writer.DeseralizeLogStats());
            Assert.True(System.Threading.Tasks.Task.Run(() => writer.DeseralizeLogStats()).Wait(5000));
            new FileStream(stats, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void AResetOnARunningWriterKeepsWhatIsQueued()
        {
            Write(Stats("PC1", Today, 10, 0, 0));
            // Constructed with true, unlike the readers; PC2 is queued and the reset for PC1 comes
            // while the writer runs.
            XMLStatisticsWriter writer = new XMLStatisticsWriter(true);
            writer.AddMessage(Stats("PC2", Today, 20, 0, 0));
            writer.ResetMachineStats("PC1");
            // Cleared so the loop below waits for this shutdown's flush, up to 100 × 100 ms = 10
            // s.
            MonitorDataManager.FlushCompleted = false;
            writer.ShutDown();
            for (int i = 0; i < 100 && !MonitorDataManager.FlushCompleted; i++)
                System.Threading.Thread.Sleep(100);
            // PC1 is gone and the queued PC2 is written after the reset.
            Assert.Equal(new[] { "PC2" }, new XMLStatisticsWriter(false).DeseralizeLogStats().Select(s => s.Machine));
        }

        [Fact]
        public void ReadingWithoutFilesGivesEmptyLists()
        {
            // The constructor removed the folder, so no file exists. Every list comes back empty
            // and the timestamp is DateTime.MinValue.
            XMLStatisticsWriter reader = new XMLStatisticsWriter(false);
            Assert.Empty(reader.DeseralizeLogStats());
            Assert.Empty(reader.DeseralizeLogStatsRT());
            Assert.Empty(reader.DeseralizeMessages());
            Assert.Empty(reader.GetMessagesByDate(Today));
            Assert.Empty(reader.GetMachineStatsByDate(Today));
            Assert.Equal(DateTime.MinValue, reader.GetMessagesTimestamp());
        }
    }
}
