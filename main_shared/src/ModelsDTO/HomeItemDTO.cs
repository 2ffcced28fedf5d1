using main_shared.ModelsDTO.Attributes;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;

namespace main_shared.ModelsDTO
{
	/// <summary>
	/// One entry on the home screen; the grouped fields below apply only to some item types.
	/// </summary>
	public class HomeItemDTO
	{
		public DateTimeOffset CreationDate { get; set; }
		public DateTimeOffset LastUpdatedDate { get; set; }
		public string Title { get; set; }
		public int Count { get; set; }
		public int? ColorValue { get; set; }
		public string HomeItemId { get; set; }
		public HomeItemType HomeTypeDef { get; set; }

		// For learning
		public int RevisionStatus { get; set; }
		/// <summary>
		/// Null when the item has not been scored yet.
		/// </summary>
		public int? RevisionScore { get; set; }
		public List<FlashCardPageDTO> FlashCardsPages { get; set; }

		// For shared documents
		public DateTimeOffset? SharedDate { get; set; }
		public string SharedBy { get; set; }

		// For deleted items
		public DateTimeOffset? DeletedDate { get; set; }
		/// <summary>
		/// Names of the folders the deleted item sat in.
		/// </summary>
		public string[] DeletedItemParentFolders { get; set; }

		// For reminders like agenda, note, flashcard and card
		public DateTimeOffset? ReminderDate { get; set; }

		/// <summary>
		/// Agenda reminders use the agenda id, month, year and page number together.
		/// </summary>
		public string AgendaId { get; set; }
		public int AgendaMonth { get; set; }
		public int AgendaYear { get; set; }
		public int PageNumber { get; set; }

		public string NoteEventId { get; set; }

		public HomeItemDTO Clone() => (HomeItemDTO)MemberwiseClone();

		/// <summary>
		/// True for the kinds of this app (notes, cards, flash cards, memos, diary pages and their
		/// folders); false for the document kinds of the other code bases HomeItemType names.
		/// </summary>
		public bool IsWorkflow => HomeTypeDef < HomeItemType.Unknown;
	}
}
