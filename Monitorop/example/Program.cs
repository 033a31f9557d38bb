using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Monitorop;
using Monitorop.MonitorData;

namespace MonitoropExample
{
	/// <summary>
	/// Runs the jobs of the monitoring statistics library on the home folder's Data\Operational:
	///   MonitoropExample.exe               a scan's statistics and messages through the monitoring gateway, written on its stop
	///   MonitoropExample.exe flush N       N statistics of one each straight into a writer, written on FlushData
	///   MonitoropExample.exe reset M|%     erases the statistics of machine M, or of all
	///   MonitoropExample.exe show          only reads
	/// Each run then prints what the files hold.
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			string job = args.Length > 0 ? args[0] : "scan";
			if ((job == "flush" || job == "reset") && args.Length < 2)
			{
				Console.WriteLine("usage: MonitoropExample.exe [flush N | reset <machine>|% | show]");
				return;
			}
			if (job == "scan")
			{
				MonitorDataManager.StartWCFMonitoringService(null);
				foreach (string machine in new string[] { "PC1", "PC2" })
				{
					MonitorDataManager.AddNotificationObject(new JobInfo { JobId = machine, TargetComputer = machine, TargetLog = "Security", StartTime = DateTime.Now });
					MonitorDataManager.AddNotificationObject(new MachineStats { Machine = machine, LogName = "Security", TimeStamp = DateTime.Now, ScannedMessages = 10, NoiseMessages = 3, CriticalSecMessages = 1 });
					MonitorDataManager.AddNotificationObject(new MachineStats { Machine = machine, LogName = "Security", TimeStamp = DateTime.Now, ScannedMessages = 5, NoiseMessages = 1 });
					MonitorDataManager.AddNotificationObject(new Message { JobId = machine, Machine = machine, LogName = "Security", MessageText = "scan done", TimeStamp = DateTime.Now, Source = MessageSource.SELMPROCESSOR, Type = MessageType.INFO });
				}
				MonitorDataManager.AddNotificationObject(new Message { JobId = "N/A", Machine = "N/A", LogName = "N/A", MessageText = "license exceeded", TimeStamp = DateTime.Now, Source = MessageSource.Sender, Type = MessageType.Alert });
				MonitorDataManager.StopWCFMonitoringService();
			}
			else if (job == "flush")
			{
				XMLStatisticsWriter writer = new XMLStatisticsWriter(true);
				for (int i = 0; i < int.Parse(args[1]); i++)
				{
					writer.AddMessage(new MachineStats { Machine = "PC3", LogName = "Application", TimeStamp = DateTime.Now, ScannedMessages = 1 });
				}
				MonitorDataManager.FlushCompleted = false;
				writer.FlushData();
				while (!MonitorDataManager.FlushCompleted)
				{
					Thread.Sleep(100);
				}
				writer.ShutDown();
			}
			else if (job == "reset")
			{
				new XMLStatisticsWriter(false).ResetMachineStats(args[1]);
			}

			XMLStatisticsWriter reader = new XMLStatisticsWriter(false);
			Print("cumulative", reader.DeseralizeLogStats());
			List<MachineStats> today = reader.DeseralizeLogStatsRT();
			Console.WriteLine("today's entries: {0}, scanned {1}", today.Count, today.Sum(stats => stats.ScannedMessages));
			Print("day " + DateTime.Today.ToShortDateString(), reader.GetMachineStatsByDate(DateTime.Today));
			Console.WriteLine("messages: {0}, info messages of the day: {1}", reader.DeseralizeMessages().Count, reader.GetMessagesByDate(DateTime.Today).Count);
		}

		static void Print(string title, List<MachineStats> list)
		{
			Console.WriteLine("{0}:", title);
			foreach (MachineStats stats in list)
			{
				Console.WriteLine("  {0}/{1}: scanned {2}, noise {3}, critical {4}", stats.Machine, stats.LogName, stats.ScannedMessages, stats.NoiseMessages, stats.CriticalSecMessages);
			}
		}
	}
}
