namespace Monitorop.MonitorData
{
	/// <summary>
	/// Who sent a monitoring message: the scan order manager, or the service itself.
	/// </summary>
	public enum MessageSource
	{
		SELMPROCESSOR,
		Sender
	}
}
