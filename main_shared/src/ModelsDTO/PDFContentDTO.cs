/*
 * What a PDF export needs: a title, the target directory and the image names.
 */
using System.Collections.Generic;

namespace main_shared.ModelsDTO
{
	public class PDFContentDTO
	{
		public string Title { get; set; }
		public string ExportDirectoryPath { get; set; }
		public List<string> ListImageName { get; set; }
	}
}
