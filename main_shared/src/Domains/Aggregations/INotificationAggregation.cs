/*
 * Declares the queries that build notification lists: news by range, sharing of contacts and
 * documents over a period in days, and recent scans per folder kind over a period in hours. The
 * note, card and flashcard folder queries also take a searchUnfiled flag and report through an out
 * bool whether unfiled items were found.
 */
using sync_shared.Domain.Models;
using main_shared.ModelsDTO.Notification;

namespace main_shared.Domains.Aggregations;

public interface INotificationAggregation
{
    IEnumerable<NewsNotificationDTO> GetNewsNotifications(int range);
    Task<IEnumerable<SharingContactNotificationDTO>> GetSharingContactNotifications(int periodIndays);
    Task<IEnumerable<SharingDocumentNotificationDTO>> GetSharingDocumentNotifications(int periodIndays);
    IEnumerable<ScanNotificationDTO> GetScanNoteFolderNotifications(int periodInHours, bool searchUnfiled, out bool unfiledFound);
    IEnumerable<ScanNotificationDTO> GetScanCardFolderNotifications(int periodInHours, bool searchUnfiled, out bool unfiledFound);
    IEnumerable<ScanNotificationDTO> GetScanFlashCardFolderNotifications(int periodInHours, bool searchUnfiled, out bool unfiledFound);
    IEnumerable<ScanNotificationDTO> GetScanAgendaNotifications(int periodInHours);
    IEnumerable<ScanNotificationDTO> GetScanMemoFolderNotifications(int periodInHours);
}
