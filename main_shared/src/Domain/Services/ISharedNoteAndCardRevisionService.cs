/*
 * Declares revision tracking for notes and cards in matching pairs: set an item's
 * RevisionStateType by its id, and read a FolderScoreDTO for a folder id.
 */
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Revision;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedNoteAndCardRevisionService
    {
        Task<bool> UpdateNoteRevisionState(string noteId, RevisionStateType newState);
        Task<FolderScoreDTO> GetNoteFolderRevisionScores(string folderId);

        Task<bool> UpdateCardRevisionState(string cardId, RevisionStateType newState);
        Task<FolderScoreDTO> GetCardFolderRevisionScores(string folderId);


    }
}
