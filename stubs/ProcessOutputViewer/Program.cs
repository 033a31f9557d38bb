// Stand-in for ProcessOutputViewer.exe, which shows the output of a program it starts; it was not shipped.
// Called as: ProcessOutputViewer.exe /title:"..." /process:"<program>" /arguments:"<arguments>".
// It records the call in <home>\Logs\ProcessOutputViewer.calls.log, runs the program, prints its output
// and records how it ended.
namespace ProcessOutputViewer
{
    using System;
    using System.Diagnostics;
    using System.IO;

    class Program
    {
        static int Main(string[] args)
        {
            string home = Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', Path.DirectorySeparatorChar));
            string record = Path.Combine(Path.Combine(home, "Logs"), "ProcessOutputViewer.calls.log");
            Directory.CreateDirectory(Path.GetDirectoryName(record));
            File.AppendAllText(record, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " ProcessOutputViewer.exe " + string.Join(" ", args) + Environment.NewLine);

            string title = "", process = "", arguments = "";
            foreach (string arg in args)
            {
                if (arg.StartsWith("/title:")) title = arg.Substring(7);
                else if (arg.StartsWith("/process:")) process = arg.Substring(9).Trim();
                else if (arg.StartsWith("/arguments:")) arguments = arg.Substring(11);
            }
            Console.WriteLine(title);
            string result;
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(process, arguments);
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;
                using (Process p = Process.Start(info))
                {
                    Console.Write(p.StandardOutput.ReadToEnd());
                    p.WaitForExit();
                    result = "exit code " + p.ExitCode;
                }
            }
            catch (Exception ex)
            {
                result = "failed: " + ex.Message;
            }
            Console.WriteLine(result);
            File.AppendAllText(record, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + process + " " + result + Environment.NewLine);
            return 0;
        }
    }
}
