using System;

namespace Monitorop.MonitorData
{
	/// <summary>
	/// A monitoring message, kept by the statistics writer in the messages files.
	/// </summary>
	public class Message
	{
		public string JobId { get; set; }
		public string Machine { get; set; }
		public string LogName { get; set; }
		public string MessageText { get; set; }
		public DateTime TimeStamp { get; set; }
		public MessageSource Source { get; set; }
		public MessageType Type { get; set; }
	}
}
