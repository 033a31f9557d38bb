using System;

namespace Monitorop.MonitorData
{
	/// <summary>
	/// State of a collection or maintenance job, as the service reports it to the monitor.
	/// </summary>
	public class JobInfo
	{
		public string JobId { get; set; }
		public string TargetComputer { get; set; }
		public string TargetLog { get; set; }
		public bool Started { get; set; }
		public DateTime StartTime { get; set; }
		public int Progress { get; set; }
	}
}
