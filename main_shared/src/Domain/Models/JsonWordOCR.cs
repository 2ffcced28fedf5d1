/*
 * One OCR-read word of a title, with its score and line.
 */
namespace main_shared.Domain.Models
{
	public class JsonWordOCR
	{
		public string word { get; set; }
		public short score { get; set; }
		public short line { get; set; }
	}
}
