/*
 * One page of a document: paper and page ids, size, file name, an optional date span, optional
 * events and an optional quick-note rectangle. Absent parts stay null.
 */
using System.Collections.Generic;

namespace main_shared.Domain.Models
{
	public class JsonPage
	{
		public short paperID { get; set; }
		public string paperName { get; set; }
		public short pageID { get; set; }
		public short height { get; set; }
		public short width { get; set; }
		public string filename { get; set; }
		public string startdate { get; set; }
		public string enddate { get; set; }
		public List<JsonEvent> events { get; set; }
		public JsonQuickNote quicknote { get; set; }
	}

}
