/*
 * Declares flashcard operations that use sync_shared OpenAPI v1 DTOs for single cards and their
 * pages, and main_shared HomeItemDTO for moves, deletes and a folder's deck. Batch members take a
 * sequence and return a sequence.
 */
using main_shared.ModelsDTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedFlashCardsService
    {
        Task<sync_shared.Services.OpenAPI.v1.FlashCardDTO> GetByIdAsync(string flashcardId);
        Task<IEnumerable<sync_shared.Services.OpenAPI.v1.FlashCardPageDTO>> ListOfFlashCardPagesAsync(string flashcardId);
        Task<IEnumerable<HomeItemDTO>> MoveFlashCards(IEnumerable<HomeItemDTO> flashcards, string destinationFolderId);
        Task<IEnumerable<sync_shared.Services.OpenAPI.v1.FlashCardDTO>> UpdateFlashCards(IEnumerable<sync_shared.Services.OpenAPI.v1.FlashCardDTO> flashcards);
        Task<HomeItemDTO> GetFolderFlashCardDeck(string flashcardFolderId);
        /// <summary>
        /// Takes no argument, so the answer is not scoped to a folder or card.
        /// </summary>
        Task<bool> IsFlashcardsRevisionInitiated();
        Task<IEnumerable<HomeItemDTO>> DeleteFlashCardAsync(IEnumerable<HomeItemDTO> flashcards);

    }
}
