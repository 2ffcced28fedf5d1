/*
 * State after an answer in a study session: score, progression, the folder, a list of flash cards
 * and the flash cards in that folder.
 */
using sync_shared.Domain.Models;
using System.Collections.Generic;

namespace main_shared.ModelsDTO.Revision
{
	public class StudySessionAnswerDTO
	{
		public int Score { get; set; }
		public int SessionProgression { get; set; }
		public FlashCardFolder FlashCardFolder { get; set; }
		public List<FlashCard> ListFlashcards { get; set; }
		public List<FlashCard> ListFlashcardsInFolder { get; set; }
	}
}
