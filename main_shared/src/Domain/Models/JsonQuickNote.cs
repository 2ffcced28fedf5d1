/*
 * Rectangle, given by its four edges, of a page's quick note.
 */
namespace main_shared.Domain.Models
{
	public class JsonQuickNote
	{
		public float left { get; set; }
		public float top { get; set; }
		public float bottom { get; set; }
		public float right { get; set; }
	}

}
