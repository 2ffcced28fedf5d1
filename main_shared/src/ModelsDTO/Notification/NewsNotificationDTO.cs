/*
 * A news notification: id, title, sentence, locale, optional article date, link and thumbnail blob
 * id. The id is a public field, not a property.
 */
using System;

namespace main_shared.ModelsDTO.Notification
{
	public class NewsNotificationDTO
	{
		public string GlobalnotificationId;
		public string Title { get; set; }
		public string Sentence { get; set; }
		public string Locale { get; set; }
		public DateTimeOffset? ArticleDate { get; set; }
		public string LinkUrl { get; set; }
		public string BlobThumbnailId { get; set; }
	}
}
