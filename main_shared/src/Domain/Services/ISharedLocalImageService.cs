/*
 * Resolves blob ids of note, card, flashcard, memo, calendar and news content, including shared
 * items, to local path strings, each asynchronously. The user picture takes no argument, and the
 * contact and event lookups take a contact or appointment id instead of a blob id.
 */
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedLocalImageService
    {
        Task<string> GetNotePageImagePath(string blobimageid);
        Task<string> GetNotePageLayerPath(string bloblayerid);
        Task<string> GetCardPageImagePath(string blobimageId);
        Task<string> GetCardPageLayerPath(string bloblayerid);
        Task<string> GetFlashCardPageImagePath(string blobimageId);
        Task<string> GetSharedFlashCardPageImagePathForSession(string blobimageId);
        Task<string> GetMemoPageImagePath(string blobimageId);
        Task<string> GetCalendarPageImagePath(string blobimageId);
        Task<string> GetSharedNotePageImagePath(string blobimageid);
        Task<string> GetSharedCardPageImagePath(string blobimageid);
        Task<string> GetSharedFlashCardPageImagePath(string blobimageid);
        Task<string> GetNewsThumbnailImagePath(string blobthumbnailid);
        Task<string> GetUserPictureImagePath();
        Task<string> GetContactPicturePath(string contactId);
        Task<string> GetSmartMarginEventImagePath(string appointmentid);
    
    }
}
