// Stand-in for updater.exe, the product's update checker, which was not shipped.
// It only records how it was called: one line per start in <home>\Logs\updater.calls.log.
namespace Updater
{
    using System;
    using System.IO;

    class Program
    {
        static void Main(string[] args)
        {
            string home = Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', Path.DirectorySeparatorChar));
            string logs = Path.Combine(home, "Logs");
            Directory.CreateDirectory(logs);
            File.AppendAllText(Path.Combine(logs, "updater.calls.log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " updater.exe " + string.Join(" ", args) + Environment.NewLine);
        }
    }
}
