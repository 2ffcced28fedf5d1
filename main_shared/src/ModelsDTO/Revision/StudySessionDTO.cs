/*
 * A study session: its folder, its flash cards and the flash cards to revise.
 */
using System.Collections.Generic;
using sync_shared.Domain.Models;

namespace main_shared.ModelsDTO.Revision
{
    public class StudySessionDTO
    {
        public FlashCardFolder flashCardFolder { get; set; }

        public List<FlashCard> flashCards { get; set; }

        public List<FlashCard> flashCardsToRevise { get; set; }
    }
}
