namespace main_shared.ModelsDTO.MainSync
{
	/// <summary>
	/// Published when the app comes back to the foreground, so the pending sharing notifications
	/// are checked again.
	/// </summary>
	public class PendingNotificationPayload
	{
	}
}
