/*
 * Declares reminders for five kinds of target: note pages, card pages, calendar pages, memos and
 * flashcard folders. Each kind has set, get and delete members keyed by its id. Setting takes a
 * DateTime while getting returns a DateTimeOffset?, so null is a possible result. The last five
 * members map an alert id back to the matching sync_shared OpenAPI v1 page or folder DTO.
 */
using System;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedReminderService
    {

        Task<bool> SetNotePageReminder(String notepageId, DateTime dateTime);
        Task<DateTimeOffset?> GetNotePageReminder(String notepageId);
        Task<bool> DeleteNotePageReminder(String notepageId);

        Task<bool> SetCardPageReminder(String cardpageId, DateTime dateTime);
        Task<DateTimeOffset?> GetCardPageReminder(String cardpageId);
        Task<bool> DeleteCardPageReminder(String notepageId);

        Task<bool> SetCalendarPageReminder(String calendarpageId, DateTime dateTime);
        Task<DateTimeOffset?> GetCalendarPageReminder(String calendarpageId);
        Task<bool> DeleteCalendarPageReminder(String calendarpageId);

        Task<bool> SetMemoPageReminder(String memoId, DateTime dateTime);
        Task<DateTimeOffset?> GetMemoPageReminder(String memoId);
        Task<bool> DeleteMemoPageReminder(String memoId);

        Task<bool> SetFlashCardFolderReminder(String flashcardfolderId, DateTime dateTime);
        Task<DateTimeOffset?> GetFlashCardFolderReminder(String flashcardfolderId);
        Task<bool> DeleteFlashCardFolderReminder(String flashcardfolderId);

        /// <summary>
        /// Returns the DTO directly rather than a Task, so callers get it without awaiting, as with
        /// the four lookups below.
        /// </summary>
        sync_shared.Services.OpenAPI.v1.NotePageDTO GetReminderNotePage(String alertId);
        sync_shared.Services.OpenAPI.v1.CardPageDTO GetReminderCardPage(String alertId);
        sync_shared.Services.OpenAPI.v1.CalendarPageDTO GetReminderCalendarPage(String alertId);
        sync_shared.Services.OpenAPI.v1.MemoPageDTO GetReminderMemoPage(String alertId);
        sync_shared.Services.OpenAPI.v1.FlashCardFolderDTO GetReminderFlashCardFolder(String alertId);
    }
}
