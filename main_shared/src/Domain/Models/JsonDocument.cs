/*
 * Describes one document read by the session parser: app and category, an optional folder, title,
 * color and calendar (each name read with its paired number), OCR words of the title, three flags
 * and its pages. Absent optional parts stay null.
 */
using System.Collections.Generic;
using main_shared.Models.Attributes;

namespace main_shared.Domain.Models
{
	public class JsonDocument
	{
		public JsonAppIDType appID { get; set; }
		public string appName { get; set; }
		public string category { get; set; }

		public string folder { get; set; }
		public short? folderID { get; set; }

		public string title { get; set; }
		public short? titleID { get; set; }
		public List<JsonWordOCR> ocrTitle { get; set; }

		public string color { get; set; }
		public short? colorID { get; set; }

		public bool overwrite { get; set; }
		public bool actionbox { get; set; }
		public bool landscape { get; set; }

		public string calendar { get; set; }
		public short? millesim { get; set; }

		public List<JsonPage> pages { get; set; }
	}
}
