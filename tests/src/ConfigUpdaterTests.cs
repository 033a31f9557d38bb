/*
 * Tests the auto update page and options dialog against a temporary Home folder. Each test writes
 * the XML files it needs there, runs the UI work through InHome in a separate application domain
 * based in that Home, then checks the returned texts, the saved configuration or the audit log.
 * The tests cover the update history and missing update lists, the placeholders for empty or
 * unreadable files, saving options with the proxy password stored encrypted, and how the rights
 * value decides whether the updater runs and whether the options can be edited.
 */
namespace Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using CalvaTro;
    using CommonUtils;
    using CommonUtils.PropertyPage;
    using UpdaterLib;
    using Xunit;
    using static Ui;

    public class ConfigUpdaterTests
    {
        /// <summary>
        /// The saved configuration's path, relative to the Home folder.
        /// </summary>
        const string Config = "Data\\AutoUpdate\\autoUpdateConfig.xml";

        /// <summary>
        /// The page's jobs, run in an application domain whose base folder is a Home copy: there the
        /// home folder (UpdaterLib.Configuration.HomeFolder) is that copy, as it is for the console.
        /// </summary>
        public class InHome : MarshalByRefObject
        {
            static string Text(Control parent, string name)
            {
                return Find<Control>(parent, name).Text;
            }

            /// <summary>
            /// The texts of the history and missing updates boxes of a new page
            /// </summary>
            public string[] Lists()
            {
                // The texts are read right after construction, so the test relies on a new page
                // filling both boxes from the files in Home.
                using (var page = new ConfigUpdater.ConfigUpdater())
                    return new[] { Text(page, "txUpdHistory"), Text(page, "txMissingUpdates") };
            }

            /// <summary>
            /// Is the options dialog that the page's context menu opens read-only for these rights
            /// </summary>
            public bool OpensReadOnly(int rights)
            {
                IFramework framework = Framework(rights);
                // Stays false if no options dialog is found.
                bool readOnly = false;
                using (var page = new ConfigUpdater.ConfigUpdater())
                using (Timer timer = new Timer { Interval = 50 })
                {
                    page.Framework = framework;
                    page.OnRequest("mainFramework", "select", "properties");
                    timer.Tick += delegate
                    {
                        PropertyPageBase dialog = Application.OpenForms.OfType<PropertyPageBase>().FirstOrDefault();
                        if (dialog == null)
                            return;
                        readOnly = dialog.IsReadOnly;
                        dialog.Close();
                    };
                    timer.Start();
                    // Items[0] opens the dialog that the timer waits for.
                    page.ContextMenuStrip.Items[0].PerformClick();
                }
                return readOnly;
            }

            /// <summary>
            /// A framework whose signed-in user has these auto update rights
            /// </summary>
            static IFramework Framework(int rights)
            {
                // A bare framework whose only setting is the shared rights policy under
                // loginUserRightsPolicy, with Options.AutoUpdate holding the rights value under
                // test.
                IFramework framework = new Controller(null);
                UserRightsPolicy policy = new UserRightsPolicy();
                policy.Rights.Add(new UserRightsPolicy.Right { Key = "Options.AutoUpdate", Value = rights });
                framework.SetSharedObject("loginUserRightsPolicy", policy);
                return framework;
            }

            /// <summary>
            /// Sends a page that was never selected the run-updater request for these rights and waits
            /// for the updater run it starts (or a message box); returns the message boxes shown
            /// </summary>
            public string[] RequestsRunUpdater(int rights)
            {
                Ui ui = new Ui();
                // The updater run's trace file; an exit code in it marks the started run as
                // finished.
                string calls = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "ProcessOutputViewer.calls.log");
                using (var page = new ConfigUpdater.ConfigUpdater())
                {
                    page.Framework = Framework(rights);
                    ui.Run(() =>
                    {
                        page.OnRequest("otherModule", "select", "runUpdater");
                        // Waits up to 300 × 100 ms = 30 s, stopping early at the first message box
                        // or once the trace shows an exit code. DoEvents keeps the page's messages
                        // flowing while it waits.
                        for (int i = 0; i < 300 && ui.Messages.Count == 0 && !(File.Exists(calls) && File.ReadAllText(calls).Contains("exit code")); i++)
                        {
                            System.Threading.Thread.Sleep(100);
                            Application.DoEvents();
                        }
                    }, form => form.Close());
                }
                return ui.Messages.ToArray();
            }

            /// <summary>
            /// The four check boxes that ChangeSaveAndReopen sets and reads back, in the order the
            /// expected array lists them.
            /// </summary>
            static readonly string[] Checks = { "ckCheckForUpdates", "ckShowMsgs", "checkBoxUseProxy", "checkBoxProxyAuth" };

            /// <summary>
            /// Changes every option in the dialog and presses OK, then shows what a new dialog loads
            /// </summary>
            public string[] ChangeSaveAndReopen()
            {
                using (var dialog = new ConfigUpdater.DConfig())
                {
                    // Show creates the form's controls and raises its Load before the test changes
                    // them.
                    dialog.Show();
                    foreach (string name in Checks)
                        Find<CheckBox>(dialog, name).Checked = true;
                    Find<RadioButton>(dialog, "rbUpdAutomatically").Checked = true;
                    // Index 1 reads back as Once a week and is saved as once_a_week, as the test
                    // asserts.
                    Find<ComboBox>(dialog, "cbUpdatePeriod").SelectedIndex = 1;
                    Find<Control>(dialog, "textBoxAddress").Text = "proxy.local";
                    Find<Control>(dialog, "textBoxPort").Text = "8080";
                    // The spaces around the user name and password test trimming: the user name
                    // comes back trimmed, and the password keeps its spaces.
                    Find<Control>(dialog, "textBoxUserName").Text = " alice ";
                    Find<Control>(dialog, "textBoxPassword").Text = " s3cret ";
                    // Pressing OK saves the changes, and the second dialog below shows what was
                    // loaded back from the saved configuration.
                    Find<Button>(dialog, "OK").PerformClick();
                }
                using (var dialog = new ConfigUpdater.DConfig())
                {
                    dialog.Show();
                    // Each entry is name=value, with the checks first, then the radio button, then
                    // the texts, matching the order of the expected array.
                    return Checks.Select(name => name + "=" + Find<CheckBox>(dialog, name).Checked)
                        .Concat(new[] { "rbUpdAutomatically=" + Find<RadioButton>(dialog, "rbUpdAutomatically").Checked })
                        .Concat(new[] { "cbUpdatePeriod", "textBoxAddress", "textBoxPort", "textBoxUserName", "textBoxPassword" }
                        .Select(name => name + "=" + Text(dialog, name))).ToArray();
                }
            }
        }

        static void Write(Home home, string relative, string xml)
        {
            // The folder is created first, since a new Home may not have it.
            Directory.CreateDirectory(Path.GetDirectoryName(home[relative]));
            File.WriteAllText(home[relative], xml);
        }

        /// <summary>
        /// Builds one UpdatePackage element. The file name becomes file.zip, the same date serves
        /// as update and install date, the description is "about" plus the file, and a Message
        /// element is added only for a non-null message.
        /// </summary>
        static string Package(string file, string date, string message)
        {
            return "<UpdatePackage><PatchID>" + file + "</PatchID><FileName>" + file + ".zip</FileName><UpdateDate>" + date + "</UpdateDate><InstallDate>" + date +
                "</InstallDate><UpdateDescription>about " + file + "</UpdateDescription>" + (message == null ? "" : "<Message>" + message + "</Message>") + "</UpdatePackage>";
        }

        [Fact]
        public void PageListsTheHistoryNewestFirstAndTheMissingUpdatesWithTheirMessages()
        {
            using (Home home = new Home())
            {
                // The packages are written oldest first, so the newest-first assertion below shows
                // that the page reorders them.
                Write(home, "Data\\AutoUpdate\\updateHistory.xml", "<UpdateHistory>" + Package("a", "2026-01-01T10:00:00Z", null) +
                    Package("b", "2026-02-01T10:00:00Z", null) + Package("c", "2026-03-01T10:00:00Z", null) + "</UpdateHistory>");
                Write(home, "Data\\AutoUpdate\\updatesMissing.xml", "<MissingUpdates>" + Package("m1", "2026-04-01T10:00:00Z", "Restart the service after this update") +
                    Package("m2", "2026-05-01T10:00:00Z", null) + "</MissingUpdates>");

                home.In<InHome>("home", page =>
                {
                    string[] lists = page.Lists();

                    // The date is written in UTC and shown in local time, so the expected text
                    // converts it the same way.
                    Assert.StartsWith("File Name: c.zip\r\n  Install Date:\t" + new DateTime(2026, 3, 1, 10, 0, 0, DateTimeKind.Utc).ToLocalTime(), lists[0]);
                    Assert.True(lists[0].IndexOf("c.zip") < lists[0].IndexOf("b.zip") && lists[0].IndexOf("b.zip") < lists[0].IndexOf("a.zip"));
                    // The description line ends with a space before the blank line that separates
                    // entries.
                    Assert.Contains("  Patch ID:\tc\r\n  Description:\tabout c \r\n\r\n", lists[0]);
                    // A missing update's message comes before its File Name line. m2 has no
                    // message, so its entry starts right after m1's blank line.
                    Assert.StartsWith("Restart the service after this update\r\nFile Name: m1.zip\r\n", lists[1]);
                    Assert.Contains(" \r\n\r\nFile Name: m2.zip\r\n", lists[1]);
                });
            }
        }

        /// <summary>
        /// Two cases: an empty history with no missing updates file, and both files holding text
        /// that is not XML. Both must give the placeholders.
        /// </summary>
        [Theory]
        [InlineData("<UpdateHistory />", null)]
        [InlineData("not xml", "not xml")]
        public void PageShowsThePlaceholdersWhenThereAreNoUpdatesOrAFileIsUnreadable(string history, string missing)
        {
            using (Home home = new Home())
            {
                Write(home, "Data\\AutoUpdate\\updateHistory.xml", history);
                if (missing != null)
                    Write(home, "Data\\AutoUpdate\\updatesMissing.xml", missing);

                home.In<InHome>("home", page =>
                {
                    string[] lists = page.Lists();

                    Assert.Equal("No updates have been installed.", lists[0]);
                    Assert.Equal("No updates are missing.", lists[1]);
                });
            }
        }

        [Fact]
        public void OptionsDialogSavesTheChangesWithEncryptedCredentialsAndLoadsThemBack()
        {
            using (Home home = new Home())
            {
                string[] reopened = null;
                home.In<InHome>("home", page => reopened = page.ChangeSaveAndReopen());

                Assert.Equal(new[] { "ckCheckForUpdates=True", "ckShowMsgs=True", "checkBoxUseProxy=True", "checkBoxProxyAuth=True", "rbUpdAutomatically=True",
                    "cbUpdatePeriod=Once a week", "textBoxAddress=proxy.local", "textBoxPort=8080", "textBoxUserName=alice", "textBoxPassword= s3cret " }, reopened);
                AutoUpdateConfiguration saved = new Operations().LoadAutoUpdateConfiguration(home[Config]);
                Assert.Equal(AutoUpdateConfiguration.UpdateInterval.once_a_week, saved.Interval);
                // Choosing to update automatically saves OnlyNotify as false.
                Assert.False(saved.OnlyNotify);
                // The password text must not appear in the file; decrypting the saved value gives
                // it back with its spaces.
                Assert.DoesNotContain("s3cret", File.ReadAllText(home[Config]));
                Assert.Equal(" s3cret ", EncryptionModule.Encrypter.Decrypt(saved.ProxyPassword));
                Assert.Contains("[5] Configuration - Options - Update settings changed", File.ReadAllText(home["Logs\\audit.log"]));
            }
        }

        [Theory]
        [InlineData(3, true)]
        [InlineData(1, false)]
        public void RunUpdaterRequestRunsAndIsAuditedOnlyWithBothLowRightBits(int rights, bool runs)
        {
            using (Home home = new Home())
            {
                string[] messages = null;
                home.In<InHome>("home", page => messages = page.RequestsRunUpdater(rights));

                string[] audit = File.ReadAllLines(home["Logs\\audit.log"]);
                Assert.Equal(runs ? 2 : 1, audit.Count(line => line.EndsWith("AutoUpdate : run Updater")));   // the request's line, then the started run's
                Assert.Equal(runs, audit.Any(line => line.EndsWith("[5] Configuration - Options - Update Runned")));
                // Without the rights, a single message box reports the missing rights instead of a
                // run.
                Assert.Equal(runs ? 0 : 1, messages.Count(m => m.Contains("You do not have enough rights")));
            }
        }

        [Theory]
        [InlineData(3, false)]
        [InlineData(1, true)]
        public void OptionsAreEditableOnlyWithBothLowRightBits(int rights, bool readOnly)
        {
            using (Home home = new Home())
                home.In<InHome>("home", page => Assert.Equal(readOnly, page.OpensReadOnly(rights)));
        }
    }
}
