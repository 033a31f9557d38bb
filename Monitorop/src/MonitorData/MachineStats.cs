using System;

namespace Monitorop.MonitorData
{
	/// <summary>
	/// Counters of the events scanned from one log of one machine. A value: the statistics writer
	/// copies it into its lists, adds to the copy and stores the copy back.
	/// </summary>
	public struct MachineStats
	{
		public string Machine { get; set; }
		public string LogName { get; set; }
		public DateTime TimeStamp { get; set; }
		public long ScannedMessages { get; set; }
		public long NoiseMessages { get; set; }
		public long CriticalSecMessages { get; set; }

		/// <summary>
		/// Adds the counters of other stats of the same machine and log; keeps the later time stamp.
		/// </summary>
		public void Add(MachineStats stats)
		{
			ScannedMessages += stats.ScannedMessages;
			NoiseMessages += stats.NoiseMessages;
			CriticalSecMessages += stats.CriticalSecMessages;
			if (stats.TimeStamp > TimeStamp)
			{
				TimeStamp = stats.TimeStamp;
			}
		}
	}
}
