/*
 * Async contract for reading and changing cards or notes, their pages and their folders. Page
 * operations take and return List<CardOrNotePage>, and bulk item operations take and return
 * List<HomeItemDTO>, so each change hands a list back to its caller. Single lookups go by string
 * id, and folder-wide queries take a folder id or a HomeItemDTO.
 */
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Revision;
using Meldaza.Services;
using sync_shared.Shared.Services.Data;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Meldaza.ViewModels
{
    public interface ICardOrNoteService
    {
        Task<CardOrNote> GetByIdAsync(string id);
        Task<CardOrNoteFolder> GetFolderByIdAsync(string id);
        Task<bool> IsCardOrNoteScoringInUse();
        Task<bool> IsOneOrMoreCardsOrNoteActive();
        Task<List<CardOrNotePage>> GetPagesForCardOrNoteAsync(string id);
        Task<int> GetPreviewCount(string folderId);
        Task<List<CardOrNoteBrowsing>> GetBrowsingList(string folderId);
        Task<List<CardOrNoteBrowsing>> GetPreviewList(string folderId, int range);
        /// <summary>
        /// Takes the pages in their new order and returns a page list. Unlike the add, copy, move
        /// and delete page calls, it takes no card or note id.
        /// </summary>
        Task<List<CardOrNotePage>> ReOrderPagesForCardOrNoteAsync(List<CardOrNotePage> pages);
        Task<List<CardOrNotePage>> AddImageToCardOrNote(string pathToImage, string cardOrNoteId);
        Task<List<CardOrNotePage>> CopyPagesToCardOrNote(List<CardOrNotePage> pages, string destinationCardOrNote);
        Task<List<CardOrNotePage>> MovePagesToCardOrNote(List<CardOrNotePage> pages, string destinationCardOrNote);
        Task<List<CardOrNotePage>> DeletePagesFromCardOrNote(List<CardOrNotePage> pages, string cardOrNoteId);
        Task<List<HomeItemDTO>> MoveCardsOrNotes(List<HomeItemDTO> itemList, string destinationFolderId);
        Task<List<HomeItemDTO>> UpdateCardsOrNotes(List<HomeItemDTO> itemList);
        /// <summary>
        /// Takes one HomeItemDTO rather than a list, and reports only a bool.
        /// </summary>
        Task<bool> RenameCardOrNote(HomeItemDTO itemList, string newTitle);
        Task<List<HomeItemDTO>> DeleteCardsOrNotes(List<HomeItemDTO> itemList);
        Task<CardOrNote> GetCardOrNoteForPageByIdAsync(string id);
    
        /// <summary>
        /// Whether the folder holds any note or card with pages (the kind is not looked at).
        /// </summary>
        Task<bool> IsFolderContainingMediaAsDescendant(HomeItemDTO folder, HomeItemType kind);

        /// <summary>
        /// The folder's revision scores, or FolderScoreDTO.MissingScoreFolderScore when none of
        /// its items has a revision state yet.
        /// </summary>
        Task<FolderScoreDTO> GetFolderScore(HomeItemDTO folder);
}
}
