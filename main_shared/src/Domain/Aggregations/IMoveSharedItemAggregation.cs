/*
 * Declares how shared items are moved into a target folder, given by folderId, for cards, notes,
 * flash cards and flash card folders. Each kind has a plain move and a Zip variant; all of them
 * take and return SharedItemDTO sequences and accept an optional CancellationToken that defaults
 * to none. One synchronous call builds a JsonSharingFlashCardPage from a SharingDocument.
 */
using main_shared.Domain.Models.Sharing;
using main_shared.ModelsDTO;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using sync_shared.Domain.Models;

namespace main_shared.Domain.Aggregations
{
    public interface IMoveSharedItemAggregation
    {
        Task<IEnumerable<SharedItemDTO>> MoveSharedNotesInFolder(IEnumerable<SharedItemDTO> listNoteHomeItemDTO, string folderId, CancellationToken token = default);
        Task<IEnumerable<SharedItemDTO>> MoveSharedCardsInFolder(IEnumerable<SharedItemDTO> listCardsHomeItemDTO, string folderId, CancellationToken token = default);
        Task<IEnumerable<SharedItemDTO>> MoveSharedFlashCardFolderInFolder(IEnumerable<SharedItemDTO> flashcardFolderHomeItemDTO, string folderId, CancellationToken token = default);
        Task<IEnumerable<SharedItemDTO>> MoveSharedFlashCardInFolder(IEnumerable<SharedItemDTO> listFlashcardHomeItemDTO, string folderId, CancellationToken token = default);

        /// <summary>
        /// The Zip variants mirror the four plain moves above with the same parameters and return
        /// type.
        /// </summary>
        Task<IEnumerable<SharedItemDTO>> MoveSharedCardsZipInFolder(IEnumerable<SharedItemDTO> listCardsHomeItemDTO, string folderId, CancellationToken token = default);
        Task<IEnumerable<SharedItemDTO>> MoveSharedNotesZipInFolder(IEnumerable<SharedItemDTO> listNoteSharedItemDTO, string folderId, CancellationToken token = default);
        Task<IEnumerable<SharedItemDTO>> MoveSharedFlashCardZipInFolder(IEnumerable<SharedItemDTO> listFlashcardSharedItemDTO, string folderId, CancellationToken token = default);
        Task<IEnumerable<SharedItemDTO>> MoveSharedFlashCardFolderZipInFolder(IEnumerable<SharedItemDTO> flashcardFolderHomeItemDTO, string folderId, CancellationToken token = default);
        /// <summary>
        /// The only synchronous member: it converts one SharingDocument rather than moving a batch.
        /// </summary>
        JsonSharingFlashCardPage JsonFlashCardPageFromSharingFlashCardPageDocument(SharingDocument flashCardPageSharingDocument);
    }
}
