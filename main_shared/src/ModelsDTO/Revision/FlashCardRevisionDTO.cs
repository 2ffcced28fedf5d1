/*
 * The revision state of one flash card: id, dates, page count, color, score, place, parent folder,
 * an optional deleted date, its session box and sequence, a viewed flag and its pages.
 */
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;

namespace main_shared.ModelsDTO.Revision
{
	public class FlashCardRevisionDTO
	{
		public string Id { get; set; }

		public DateTimeOffset CreationDate { get; set; }

		public int PagesCount { get; set; }

		public int? ColorValue { get; set; }

		public int RevisionScore { get; set; }

		// GeoLocation Properties of Revision
		public string GeoLocation { get; set; }

		public double? Latitude { get; set; }

		public double? Longitude { get; set; }

		// Deleted date information (If FlashCard deleted)
		public DateTimeOffset? DeletedDate { get; set; }

		/// <summary>
		/// Not nullable, unlike DeletedDate, so an unset value is DateTimeOffset's default.
		/// </summary>
		public DateTimeOffset LastUpdatedDate { get; set; }

		// Reference to parent folder
		public string FlashCardFolderId { get; set; }

		// Box and sequence information
		public int SessionBox { get; set; }

		public string SessionSequence { get; set; }

		public bool SessionViewed { get; set; }

		public List<FlashCardPageDTO> FlashCardsPages { get; set; }
	}
}
