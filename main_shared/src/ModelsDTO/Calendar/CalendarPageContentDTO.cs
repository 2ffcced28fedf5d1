using sync_shared.Services.OpenAPI.v1;

namespace main_shared.ModelsDTO.Calendar
{
	/// <summary>
	/// A diary page with what was asked of it: its text and the path of its image on the device.
	/// </summary>
	public class CalendarPageContentDTO
	{
		public CalendarPageDTO Page { get; set; }
		public string Content { get; set; }
		public string ImagePath { get; set; }
	}
}
