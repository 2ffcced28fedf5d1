/*
 * Declares note access in three shapes. Sync_shared OpenAPI v1 note, folder and page DTOs carry
 * content. NoteBrowsingDTO carries folder listings and previews, and HomeItemDTO carries moves,
 * updates and deletes at the home item level. Page members take a page sequence and a target note
 * id and return a page sequence, and two flags report whether scoring is in use and whether any
 * note is active.
 */
using main_shared.ModelsDTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedNotesService
    {
        Task<sync_shared.Services.OpenAPI.v1.NoteDTO> GetByIdAsync(string noteId);
        /// <summary>
        /// Takes a note page id rather than a note id, yet returns a NoteDTO like GetByIdAsync.
        /// </summary>
        Task<sync_shared.Services.OpenAPI.v1.NoteDTO> GetNoteForPageByIdAsync(string notepageId);
        Task<sync_shared.Services.OpenAPI.v1.NoteFolderDTO> GetFolderByIdAsync(string folderId);
        Task<bool> IsNoteScoringInUse();

        Task<bool> IsOneOrMoreNotesActive();
        Task<IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO>> ListOfNotePagesForNoteAsync(string noteId);
        
        Task<IEnumerable<NoteBrowsingDTO>> ListOfNoteBrowsingAsync(string folderId);
        Task<IEnumerable<NoteBrowsingDTO>> ListOfNotePreviewAsync(string folderId);
        Task<IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO>> ListOfReOrderedNotePagesAsync(IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO> listNotePage);
        /// <summary>
        /// The image arrives as a path string, and landscape is false when the caller omits it.
        /// </summary>
        Task<IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO>> AddImageToNote(string pathToImage, string noteId, bool landscape = false);
        Task<IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO>> CopyPagesToNote(IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO> pages, string noteId);
        Task<IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO>> MovePagesToNote(IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO> pages, string noteId);
        Task<IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO>> DeletePagesFromNote(IEnumerable<sync_shared.Services.OpenAPI.v1.NotePageDTO> pages, string noteId);

        Task<IEnumerable<main_shared.ModelsDTO.HomeItemDTO>> MoveNotes(IEnumerable<main_shared.ModelsDTO.HomeItemDTO> listItem, string noteFolderId);
        Task<IEnumerable<main_shared.ModelsDTO.HomeItemDTO>> UpdateNotes(IEnumerable<main_shared.ModelsDTO.HomeItemDTO> listItem);
        /// <summary>
        /// Takes a single HomeItemDTO and a title string, unlike the batch members around it.
        /// </summary>
        Task<bool> UpdateNoteTitle(HomeItemDTO item, string title);   

        Task<IEnumerable<HomeItemDTO>> DeleteNotes(IEnumerable<HomeItemDTO> listItem);

    }
}
