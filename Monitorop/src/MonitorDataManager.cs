using System.Threading;

using Logger;

namespace Monitorop
{
	/// <summary>
	/// The monitoring gateway of the processing service, served in-process: the notifications it is
	/// given are queued into the statistics writer.
	/// </summary>
	public static class MonitorDataManager
	{
		private static readonly object syncRoot = new object();
		private static XMLStatisticsWriter writer;
		private static volatile bool flushCompleted;

		/// <summary>
		/// Set by the writer each time it has written its queue to the files.
		/// </summary>
		public static bool FlushCompleted
		{
			get { return flushCompleted; }
			set { flushCompleted = value; }
		}

		/// <summary>
		/// Starts the gateway: a statistics writer with its writing thread.
		/// </summary>
		/// <param name="serviceProvider">the service's message bus; the in-process gateway needs nothing from it</param>
		public static void StartWCFMonitoringService(object serviceProvider)
		{
			lock (syncRoot)
			{
				if (writer == null)
				{
					LANDETROLog.LogInfo("Monitoring gateway started.");
					writer = new XMLStatisticsWriter(true);
				}
			}
		}

		/// <summary>
		/// Stops the gateway; returns once the writer has written what was queued (at most 10 s).
		/// </summary>
		public static void StopWCFMonitoringService()
		{
			XMLStatisticsWriter stopping;
			lock (syncRoot)
			{
				stopping = writer;
				writer = null;
			}
			if (stopping == null)
			{
				return;
			}
			FlushCompleted = false;
			stopping.ShutDown();
			for (int i = 0; i < 100 && !FlushCompleted; i++)
			{
				Thread.Sleep(100);
			}
			LANDETROLog.LogInfo("Monitoring gateway stopped.");
		}

		/// <summary>
		/// Queues a Message, MachineStats or JobInfo for the writer, which keeps the messages and the
		/// statistics. Dropped while the gateway is stopped.
		/// </summary>
		public static void AddNotificationObject(object notification)
		{
			XMLStatisticsWriter current = writer;
			if (current != null)
			{
				current.AddMessage(notification);
			}
		}
	}
}
