/*
 * Declares the contract that moves image blobs between the device and cloud storage. It counts
 * pending uploads, uploads unsynchronised files with a caller-given batch size, removes files to
 * be deleted using a days parameter, and downloads the blobs behind each kind of document. Several
 * downloads are overloaded to take either a single parent id or a list of page models, and most
 * take a trash flag beside the id. Uploads, removals and downloads each return a Task<bool>,
 * except the corpus download, which returns an optional timestamp.
 */
using sync_shared.Domain.Models;

namespace main_shared.Domains.Aggregations;

public interface IBlobFileSynchroAggregation
{
    int GetNbOfBlobAndTableToUploadAsync();
    int GetNbOfBlobToUploadAsync();
    Task<bool> UploadBlobFileNotSynchronisedAsync(int batchsize, bool highpriority, CancellationToken token = default);
    Task<bool> UploadBlobImagesCompleteAsync(IEnumerable<string> listBlobid, CancellationToken token = default);
    Task<bool> RemoveBlobFileToBeDeletedAsync(int batchsize, int daysbeforedeleted, CancellationToken token = default);
    Task<bool> DownloadBlobFileForGlobalNotificationAsync(IEnumerable<GlobalNotification> listGlobalNotification,
        CancellationToken token);
    /// <summary>
    /// Some methods, including this one, require an explicit token, while others default it.
    /// </summary>
    Task<bool> DownloadBlobFileForSharedItemsAsync(IEnumerable<SharingDocument> listSharingItem, bool trash, CancellationToken token);
    Task<bool> DownloadBlobFileForNotePagesAsync(string noteid, bool trash, CancellationToken token = default);
    Task<bool> DownloadBlobFileForNotePagesAsync(IEnumerable<NotePage> ListNotePages, bool trash, CancellationToken token = default);
    Task<bool> DownloadBlobFileForCardPagesAsync(string cardid, bool trash, CancellationToken token = default);
    Task<bool> DownloadBlobFileForCardPagesAsync(IEnumerable<CardPage> ListCardPages, bool trash, CancellationToken token = default);
    Task<bool> DownloadBlobFileForFlashCardPagesAsync(IEnumerable<FlashCardPage> listFlashCardPages, bool trash, CancellationToken token = default);
    Task<bool> DownloadBlobFileForFlashCardPagesAsync(string flashcardid, bool trash, CancellationToken token = default);
    Task<bool> DownloadBlobFileForFlashCardDeckPagesAsync(string flashcardFolderId, bool trash, CancellationToken token = default);
    Task<bool> DownloadBlobFileForMemoPageAsync(string memoid, bool trash, CancellationToken token = default);
    Task<bool> DownloadBlobFileForAllMemoPagesAsync(bool trash, CancellationToken token = default);
    Task<bool> DownloadBlobFileForCalendarPageAsync(string calendarpageId, bool trash, CancellationToken token = default);
    Task<bool> DownloadBlobFileForAgendaMonthPagesAsync(string agendaId, int year, int month, bool trash, CancellationToken token = default);
    /// <summary>
    /// SharingZipDTO is written with its full v2 namespace because only sync_shared.Domain.Models
    /// is imported here, so the short name would not resolve.
    /// </summary>
    Task<bool> DownloadBlobFileForSharedZipPagesAsync(sync_shared.Services.OpenAPI.v2.SharingZipDTO sharingZipDTO, string contactId, IEnumerable<string> listBlobImageId, CancellationToken token = default);
    Task<bool> DownloadBlobFileForSharedNotePagesAsync(string sharedid, CancellationToken token = default);
    Task<bool> DownloadBlobFileForSharedCardPagesAsync(string sharedid, CancellationToken token = default);
    Task<bool> DownloadBlobFileForSharedFlashCardPagesAsync(string sharedid, CancellationToken token = default);
    Task<bool> DownloadBlobFileForSharedFlashCardDeckPagesAsync(string sharedid, CancellationToken token = default);
    Task<bool> DownloadBlobFileForANotePageAsync(string notepageid, bool trash, CancellationToken token);
    Task<bool> DownloadBlobFileForACardPageAsync(string cardpageid, bool trash, CancellationToken token);
    Task<IEnumerable<string>> GetListOfBlobImagesDownloadedOnDeviceFromList(IEnumerable<string> listAllBlobIds, CancellationToken token);
    Task<bool> DownloadBlobFileForFlashCardFolderPagesAsync(IEnumerable<string> listBlobId, bool trash, CancellationToken token);
    /// <summary>
    /// Accepts and returns a nullable DateTimeOffset, so the value returned by one call has the
    /// type that the next call expects as previousdate.
    /// </summary>
    Task<DateTimeOffset?> DownloadBlobUserCorpusAsync(string userId, DateTimeOffset? previousdate, CancellationToken token);
}
