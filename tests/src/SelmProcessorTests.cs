/*
 * Drives the event-collecting service in-process and checks its effects on files, logs and handler
 * call records. Each test opens a Home folder, and runs the nested Service inside a separate
 * application domain via home.In, passing it a callback. Service reaches private members of
 * ScanOrderManager and SelmProc by reflection. It uses them to seed the order schedule, run single
 * order or maintenance passes and read the scan-now queue, taking the manager's own reader-writer
 * lock around shared collections. Start must run before any pass, and Stop must end each test so
 * the loop and timers halt.
 */
namespace Tests
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using CollectorProtocols;
    using landetro.NSM2012.Core;
    using SelmProcessor;
    using Xunit;

    public class SelmProcessorTests
    {
        /// <summary>
        /// The service's parts as OnStart builds them after its licence check, run in an application
        /// domain whose home folder is a copy of the built one.
        /// </summary>
        public class Service : MarshalByRefObject
        {
            private SelmProc service;
            private ServiceProvider sp;
            private ScanOrderManager manager;

            /// <summary>
            /// Reads a private instance field of the manager by name; a misspelt name makes
            /// GetField return null and the getter throw NullReferenceException.
            /// </summary>
            private object this[string field]
            {
                get { return typeof(ScanOrderManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager); }
            }

            /// <summary>
            /// Runs OnStart as the service host does; the message box it shows is closed as a user would
            /// </summary>
            public string StartRefused()
            {
                service = new SelmProc();
                // A background thread waits for the first open form and closes it on that form's
                // own thread via Invoke; being a background thread, it does not keep the process
                // alive if no box ever appears.
                Thread user = new Thread(() =>
                {
                    while (Application.OpenForms.Count == 0)
                        Thread.Sleep(100);
                    Form box = Application.OpenForms[0];
                    box.Invoke(new MethodInvoker(box.Close));
                });
                user.IsBackground = true;
                user.Start();
                try
                {
                    // Reflection wraps anything OnStart throws in TargetInvocationException, so
                    // the catch below reports the inner exception's type name, and null means
                    // OnStart returned normally.
                    typeof(SelmProc).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { new string[0] });
                }
                catch (TargetInvocationException ex)
                {
                    return ex.InnerException.GetType().Name;
                }
                return null;
            }

            public void Start()
            {
                service = new SelmProc();
                // The manager gets the service's own provider instance, taken from its private
                // field, rather than a new one.
                sp = (ServiceProvider)typeof(SelmProc).GetField("serviceProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
                sp.Initialize(Path.Combine(selmcrmi.Config.DataFolder, "opspdependencies.dep"));
                manager = new ScanOrderManager(service, sp);
                // the order loop's first settings check builds the schedule from the configuration
                while ((DateTime)this["lastCRMIModification"] == new DateTime(1, 1, 1))
                    Thread.Sleep(100);
            }

            /// <summary>
            /// Puts the groups into the order schedule, as the settings check builds them, and runs one pass
            /// </summary>
            public void IssueOrders(DateTime due)
            {
                // One group's next scan is the given time, normally in the past, and the other is
                // an hour ahead, so a single pass should send only the first.
                ScheduleGroup[] groups = { Group("due group", due, "pc-due"), Group("later group", DateTime.Now.AddHours(1), "pc-later") };
                ReaderWriterLock syncLock = (ReaderWriterLock)this["syncLock"];
                // The 10000 ms timeout makes AcquireWriterLock throw ApplicationException if the
                // order loop holds the lock that long, instead of hanging the test.
                syncLock.AcquireWriterLock(10000);
                ((ArrayList)this["orderSchedule"]).AddRange(groups);
                syncLock.ReleaseWriterLock();
                // Calls the timer handler directly, passing this object as its state, so exactly
                // one pass runs now.
                manager.TimerElapsed(this);
            }

            static ScheduleGroup Group(string name, DateTime nextScan, string machine)
            {
                ScheduleGroup group = new ScheduleGroup();
                // With 3600 here, a group scanned at due is expected to be rescheduled at due plus
                // one hour, as the first test asserts.
                group.scanInterval = 3600;
                group.nextScan = nextScan;
                group.computerGroup = new selmcrmi.ComputersSettings.ComputerGroupInfo { Name = name };
                ScanOrder order = new ScanOrder();
                order.MachineName = machine;
                order.ArchiveAll = true;
                order.DeleteEventAfterCollection = true;
                order.SaveExtendedTagsIntoGenericFields = true;
                order.ScanLogs = new ArrayList { "Security" };
                order.JobIDs = new ArrayList { "1" };
                // Orders are keyed by machine name, so each group holds one order for its single
                // machine.
                group.scanOrders.Add(machine, order);
                return group;
            }

            public void Maintenance()
            {
                // Calls the maintenance timer's handler directly with null sender and arguments;
                // each call is one maintenance pass.
                manager.MaintenanceTimerElapsed(null, null);
            }

            /// <summary>
            /// Reads the scan-now queue as the order loop does on a scan-now signal; the entries it made
            /// </summary>
            public Hashtable ScanNow()
            {
                ReaderWriterLock syncLock = (ReaderWriterLock)this["syncLock"];
                syncLock.AcquireWriterLock(10000);
                typeof(ScanOrderManager).GetMethod("FillComputersToScanNow", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null);
                // The table is copied while the writer lock is still held, so the returned entries
                // do not change as the loop keeps running.
                Hashtable entries = new Hashtable((Hashtable)this["lstComputerIDsToScanNow"]);
                syncLock.ReleaseWriterLock();
                return entries;
            }

            public string Log()
            {
                return File.ReadAllText(Logger.LANDETROLog.LogFile);
            }

            public Dictionary<string, DateTime> NextScans()
            {
                // Maps each group name to its stored next scan time; a group never scanned has no
                // key.
                return new GroupStats.GroupStatsMgr().GetGroupInfos();
            }

            /// <summary>
            /// Stops the order loop and hands on the messages still queued
            /// </summary>
            public void Stop()
            {
                // The loop flag and maintenance timer are stopped before the provider is
                // uninitialized, so no new pass starts during shutdown.
                manager.stopProcessingOrders = true;
                manager.maintenenceTimer.Close();
                sp.UnInitialize(null);
            }
        }

        [Fact]
        public void SendsTheOrdersOfTheDueGroupOnlyAndStoresItsNextScan()
        {
            using (Home home = new Home())
            {
                home.In<Service>("SelmProcessor", service =>
                {
                    // Taken before Start, so this time is at least a minute in the past when the
                    // pass runs.
                    DateTime due = DateTime.Now.AddMinutes(-1);
                    service.Start();
                    service.IssueOrders(due);
                    service.Stop();

                    string calls = File.ReadAllText(home["Logs\\handlers.calls.log"]);
                    Assert.Contains("VistaProtocols [ScanOrder { MachineName=pc-due RealtimeScanRequired=False ArchiveAll=True ArchiveToFiles=False DeleteEventAfterCollection=True ResumeFromTheLastCollectedEvent=True SaveExtendedTagsIntoGenericFields=True NumberOfEventsToCollect=0 ScanLogs=[Security]", calls);
                    Assert.DoesNotContain("pc-later", calls);
                    string log = service.Log();
                    Assert.Contains("Start processing win events for pc-due", log);
                    Assert.DoesNotContain("Start processing win events for pc-later", log);
                    Dictionary<string, DateTime> nextScans = service.NextScans();
                    // due was one minute ago, so the stored next scan is due plus 3600 seconds,
                    // and the later group, never scanned, stores nothing.
                    Assert.Equal(due.AddHours(1), nextScans["due group"]);
                    Assert.False(nextScans.ContainsKey("later group"));
                });
            }
        }

        [Fact]
        public void ReadsTheScanNowQueuePastABrokenItem()
        {
            using (Home home = new Home())
            {
                // The queue path is resolved in the test's own domain and captured by the
                // callback.
                string queue = home["Data\\Operational\\ScanItems"];
                Guid reset = Guid.NewGuid(), resume = Guid.NewGuid();
                home.In<Service>("SelmProcessor", service =>
                {
                    service.Start();
                    // Items are written only after Start, so the order loop cannot read them
                    // before ScanNow does.
                    Directory.CreateDirectory(queue);
                    // The truncated item sorts first by name, so the test checks that a bad item
                    // does not stop the reading of the two after it.
                    File.WriteAllText(Path.Combine(queue, "001_broken.xml"), "<ScanItem><Type>");
                    File.WriteAllText(Path.Combine(queue, "002.xml"), "<ScanItem><Type>Computer</Type><ItemId>" + reset + "</ItemId><Reset>true</Reset></ScanItem>");
                    File.WriteAllText(Path.Combine(queue, "003.xml"), "<ScanItem><Type>Computer</Type><ItemId>" + resume + "</ItemId><Reset>false</Reset></ScanItem>");
                    Hashtable entries = service.ScanNow();
                    service.Stop();

                    // 'r' makes the scan start over, 's' resumes from the last collected event
                    Assert.Equal('r', entries[reset.ToString()]);
                    Assert.Equal('s', entries[resume.ToString()]);
                    // Both good items are consumed and removed, while the broken one is kept with
                    // a .bad suffix.
                    Assert.Equal(new[] { Path.Combine(queue, "001_broken.xml.bad") }, Directory.GetFiles(queue));
                });
            }
        }

        [Fact]
        public void RunsTheMaintenanceJobWhenItIsDueOnly()
        {
            using (Home home = new Home())
            {
                Directory.CreateDirectory(home["export"]);
                // One export job named weekly, due now, writing into the export folder.
                MaintenanceJobs(home, "weekly", home["export"]);
                home.In<Service>("SelmProcessor", service =>
                {
                    service.Start();
                    // The second pass finds the interval not yet elapsed, so exactly one
                    // weekly_*.dat export and one DLibM run are expected.
                    service.Maintenance();
                    service.Maintenance();
                    service.Stop();

                    Assert.Single(Directory.GetFiles(home["export"], "weekly_*.dat"));
                    Assert.Contains("<var name=\"DbOps.LastRunState\" value=\"1\" />", File.ReadAllText(home["Data\\Operational\\serviceState.xml"]));
                    // The pending jobs list is still written, but as an empty array once its jobs
                    // have run.
                    Assert.Contains("<ArrayOfGuid", File.ReadAllText(home["Data\\Operational\\DbMaintenance\\pendingJobs.xml"]));
                    Assert.DoesNotContain("<guid>", File.ReadAllText(home["Data\\Operational\\DbMaintenance\\pendingJobs.xml"]));
                    string log = service.Log();
                    Assert.Contains("> Interval not elapsed yet", log);
                    Assert.Single(log.Split('\n').Where(line => line.Contains("Running DLibM.exe \"-job=export\"")));
                });
            }
        }

        [Fact]
        public void AbortsTheMaintenanceJobsAfterAFailedOne()
        {
            using (Home home = new Home())
            {
                Directory.CreateDirectory(home["export"]);
                // The first job exports to a folder that does not exist, so it fails before the
                // weekly job, whose folder exists, can run.
                MaintenanceJobs(home, "failing", home["missing\\folder"], "weekly", home["export"]);
                home.In<Service>("SelmProcessor", service =>
                {
                    service.Start();
                    service.Maintenance();
                    service.Stop();

                    Assert.Contains("has failed. Aborting the rest of maintenance jobs", service.Log());
                    // The export folder stays empty, showing the weekly job after the failed one
                    // never ran.
                    Assert.Empty(Directory.GetFiles(home["export"]));
                });
            }
        }

        /// <summary>
        /// Writes maintenance settings due now, with an export job for each name and folder pair, and a
        /// digest time that is not due
        /// </summary>
        static void MaintenanceJobs(Home home, params string[] namesAndFolders)
        {
            // Arguments come in name and folder pairs, read two at a time; an odd count throws
            // IndexOutOfRangeException at i + 1.
            string jobs = "";
            for (int i = 0; i < namesAndFolders.Length; i += 2)
                jobs += "<ImpExpJob><Id>" + Guid.NewGuid() + "</Id><Name>" + namesAndFolders[i] + "</Name><Enabled>true</Enabled><JobType>Export</JobType><SourceLocType>Database</SourceLocType>" +
                    "<DestinationLocType>Folder</DestinationLocType><DestinationLocation><LocationName>" + namesAndFolders[i + 1] + "</LocationName></DestinationLocation></ImpExpJob>";
            File.WriteAllText(home["Data\\toolcfg_impexp.xml"], "<ImportExportSettings><Enabled>true</Enabled><Schedule><StartDate>2000-01-01T00:00:00</StartDate>" +
                "<TimeFrame>FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF</TimeFrame><Interval>24</Interval></Schedule><Jobs>" + jobs + "</Jobs></ImportExportSettings>");
            // The digest time is rounded to the hour two hours ahead, so the maintenance pass has
            // no digest to send.
            File.WriteAllText(home["Data\\toolcfg_nvps.xml"], "<nvps><nvp name=\"General.TimeToSendDigests\" value=\"" + DateTime.Now.AddHours(2).ToString("HH:00") + "\" /></nvps>");
        }

        [Fact]
        public void RefusesToStartWithoutAValidLicence()
        {
            using (Home home = new Home())
            {
                home.In<Service>("SelmProcessor", service =>
                {
                    // the native licence library's release, at the end of OnStop, is not found here
                    Assert.Equal("DllNotFoundException", service.StartRefused());
                    string log = service.Log();
                    // The log records a licence for zero servers and zero workstations.
                    Assert.Contains("License for 0 servers and 0 workstations", log);
                    Assert.Contains("is invalid or has expired. Service will stop", log);
                    Assert.Contains("CLOSE DETECTED", log);
                    Assert.DoesNotContain("Starting poll", log);
                    string calls = File.ReadAllText(home["Logs\\handlers.calls.log"]);
                    // Besides logging, a refused licence sends an email alert whose subject names
                    // the invalid key, as seen in the handler call records.
                    Assert.Contains("TextSendAlert <alert type=\"email\">\n<users>1</users>", calls);
                    Assert.Contains("<message_subject><![CDATA[EventsManager: the licence key is invalid]]>", calls);
                });
            }
        }
    }
}
