/*
 * A device calendar: its title, account name and device-side id.
 */
namespace main_shared.ModelsDTO.Calendar
{
	public class ExternalCalendarDTO
	{
		public string Title { get; set; }
		public string AccountName { get; set; }
		public string MobileCalendarId { get; set; }
	}
}
