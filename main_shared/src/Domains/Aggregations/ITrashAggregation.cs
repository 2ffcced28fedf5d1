/*
 * Declares the trash operations for notes, cards, flashcards, memo pages and calendar pages, with
 * a Remove and a Restore method for each kind. Each method takes the selected HomeItemDTO entries
 * and returns an IEnumerable<HomeItemDTO>, so every call hands back a list rather than a success
 * flag.
 */
using sync_shared.Domain.Models.Attributes;
using main_shared.ModelsDTO;

namespace main_shared.Domains.Aggregations;

public interface ITrashAggregation
{
    Task<IEnumerable<HomeItemDTO>> RemoveNoteAsync(IEnumerable<HomeItemDTO> trashItem);
    Task<IEnumerable<HomeItemDTO>> RemoveCardAsync(IEnumerable<HomeItemDTO> trashItem);
    Task<IEnumerable<HomeItemDTO>> RemoveFlashCardAsync(IEnumerable<HomeItemDTO> trashItem);
    Task<IEnumerable<HomeItemDTO>> RemoveMemoPageAsync(IEnumerable<HomeItemDTO> trashItem);
    Task<IEnumerable<HomeItemDTO>> RemoveCalendarPageAsync(IEnumerable<HomeItemDTO> trashItem);
    Task<IEnumerable<HomeItemDTO>> RestoreNoteAsync(IEnumerable<HomeItemDTO> trashItem);
    Task<IEnumerable<HomeItemDTO>> RestoreCardAsync(IEnumerable<HomeItemDTO> trashItem);
    Task<IEnumerable<HomeItemDTO>> RestoreFlashCardAsync(IEnumerable<HomeItemDTO> trashItem);
    Task<IEnumerable<HomeItemDTO>> RestoreMemoPageAsync(IEnumerable<HomeItemDTO> trashItem);
    Task<IEnumerable<HomeItemDTO>> RestoreCalendarPageAsync(IEnumerable<HomeItemDTO> trashItem);
}
