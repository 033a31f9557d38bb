namespace Monitorop.MonitorData
{
	/// <summary>
	/// Importance of a monitoring message. INFO and ERROR are the names the scan order manager uses,
	/// Error the one the service uses: one kind under two names.
	/// </summary>
	public enum MessageType
	{
		INFO,
		ERROR,
		Alert,
		Error = ERROR
	}
}
