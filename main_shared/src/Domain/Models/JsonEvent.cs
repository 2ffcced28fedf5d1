/*
 * One page event: its date, hour and range text plus a rectangle's four edges.
 */
namespace main_shared.Domain.Models
{
	public class JsonEvent
	{
		public string date { get; set; }
		public string hour { get; set; }
		public string range { get; set; }
		public float left { get; set; }
		public float top { get; set; }
		public float bottom { get; set; }
		public float right { get; set; }
	}
}
