/*
 * Runs UpdateInstaller.exe in a Home folder and checks what it did to the files, the backup
 * folder, the serialized UpdaterState and its logs. WriteState seeds the state with three retries
 * and the patch folder path, and ReadState deserializes it after the run. The cases cover a full
 * install, a move that fails, wrong command-line arguments and an unreadable state file.
 */
namespace Tests
{
    using System.IO;
    using System.Threading;
    using System.Xml.Serialization;
    using UpdaterLib;
    using Xunit;

    public class UpdateInstallerTests
    {
        /// <summary>
        /// Relative to the Home folder; it is resolved through home's indexer each time it is used.
        /// </summary>
        const string StatePath = "Data\\AutoUpdate\\updaterState.xml";

        static void WriteState(Home home, string updatePath)
        {
            Directory.CreateDirectory(home["Data\\AutoUpdate"]);
            using (StreamWriter sw = new StreamWriter(home[StatePath]))
                new XmlSerializer(typeof(UpdaterState)).Serialize(sw, new UpdaterState { Retries = 3, UpdatePath = updatePath });
        }

        static UpdaterState ReadState(Home home)
        {
            using (StreamReader sr = new StreamReader(home[StatePath]))
                return (UpdaterState)new XmlSerializer(typeof(UpdaterState)).Deserialize(sr);
        }

        [Fact]
        public void InstallsTheUpdateWithBackupAndRestartsTheUpdater()
        {
            using (Home home = new Home())
            {
                string patch = home["patch"];
                Directory.CreateDirectory(Path.Combine(patch, "sub"));
                File.WriteAllText(Path.Combine(patch, "file.txt"), "new");
                File.WriteAllText(Path.Combine(patch, "sub", "inner.txt"), "inner");
                File.WriteAllText(home["file.txt"], "old");
                WriteState(home, patch);

                string output;
                // These arguments let the install go ahead, while the wrong-argument cases pass
                // one argument, or a first argument that is not a number.
                home.Run("UpdateInstaller.exe", "999999 nosuchprocess", out output);

                Assert.Equal("new", File.ReadAllText(home["file.txt"]));
                Assert.Equal("inner", File.ReadAllText(home["sub\\inner.txt"]));
                string[] backups = Directory.GetDirectories(home["Data\\AutoUpdate\\Backup"]);
                Assert.Single(backups);
                Assert.Equal("old", File.ReadAllText(Path.Combine(backups[0], "file.txt")));
                // Once every file has moved, the patch folder itself is deleted.
                Assert.False(Directory.Exists(patch));
                UpdaterState state = ReadState(home);
                Assert.True(state.UpdateInstalled);
                Assert.Equal(3, state.Retries);

                string calls = home["Logs\\updater.calls.log"];
                // The restart call log is written after the installer exits, so this waits up to
                // 100 times 100 ms, ten seconds in all, for it to appear.
                for (int i = 0; i < 100 && !File.Exists(calls); i++)
                    Thread.Sleep(100);
                Assert.Contains("updater.exe /InstallNow", File.ReadAllText(calls));
            }
        }

        [Fact]
        public void AFailedMoveKeepsTheUpdateFolderAndUsesARetry()
        {
            using (Home home = new Home())
            {
                string patch = home["patch"];
                Directory.CreateDirectory(Path.Combine(patch, "sub"));
                File.WriteAllText(Path.Combine(patch, "sub", "inner.txt"), "inner");
                // A plain file named sub sits where the update brings a folder, so the move fails,
                // the patch is kept and Retries drops from 3 to 2.
                File.WriteAllText(home["sub"], "a file where the update has a folder");
                WriteState(home, patch);

                string output;
                home.Run("UpdateInstaller.exe", "999999 nosuchprocess", out output);

                Assert.True(File.Exists(Path.Combine(patch, "sub", "inner.txt")));
                UpdaterState state = ReadState(home);
                Assert.False(state.UpdateInstalled);
                Assert.Equal(2, state.Retries);
            }
        }

        [Theory]
        [InlineData("123")]
        [InlineData("abc updater")]
        public void WrongArgumentsLeaveTheStateUntouched(string arguments)
        {
            using (Home home = new Home())
            {
                WriteState(home, home["patch"]);
                // The raw text is kept so the comparison catches any rewrite of the file, not only
                // changed values.
                string before = File.ReadAllText(home[StatePath]);

                string output;
                home.Run("UpdateInstaller.exe", arguments, out output);

                Assert.Equal(before, File.ReadAllText(home[StatePath]));
                Assert.Contains("Wrong parameter list", File.ReadAllText(home["Logs\\UpdateInstaller.log"]));
            }
        }

        [Fact]
        public void UnreadableStateMovesNothing()
        {
            using (Home home = new Home())
            {
                string patch = home["patch"];
                Directory.CreateDirectory(patch);
                File.WriteAllText(Path.Combine(patch, "file.txt"), "new");
                Directory.CreateDirectory(home["Data\\AutoUpdate"]);
                // The state cannot be deserialized, so the installer logs the error and leaves
                // file.txt in the patch folder.
                File.WriteAllText(home[StatePath], "not xml");

                string output;
                home.Run("UpdateInstaller.exe", "999999 nosuchprocess", out output);

                Assert.False(File.Exists(home["file.txt"]));
                Assert.True(File.Exists(Path.Combine(patch, "file.txt")));
                Assert.Contains("Could not load updater state", File.ReadAllText(home["Logs\\UpdateInstaller.log"]));
            }
        }
    }
}
