/*
 * Declares the contract for image, zip and corpus files on the device and their transfer to and
 * from cloud storage. Local images are addressed by blob id plus a BlobImageType that defaults to
 * Thumbnail, so a call that omits the type acts on the thumbnail variant. Transfers are awaitable
 * and report a CloudErrorType, while local copy, lookup and delete calls are synchronous. Sharing
 * and export zips have their own methods that save, upload, download, read back as typed JSON
 * models and clean the zip folders.
 */
using sync_shared.Domain.Models.Attributes;
using sync_shared.Services.OpenAPI.v2;
using main_shared.ModelsDTO.Search;
using main_shared.Domain.Models.Sharing;

namespace main_shared.Domains.Aggregations;

public interface IFileAggregation
{
    string CopyImageFromCacheToDocument(string fullpath, string newblobid, BlobImageType blobtype = BlobImageType.Thumbnail);
    /// <summary>
    /// Copies from a byte array rather than a path, so the source need not be a file.
    /// </summary>
    string CopyImageFromRessourceToDocument(byte[] streamInput, string newblobid);
    string CopyImageFromDocumentToDocument(string blobid, string newblobid, BlobImageType blobtype = BlobImageType.Thumbnail);
    string CopyImageFromDocumentToDocumentAndDeleteOldImage(string blobid, string newblobid, BlobImageType blobtype = BlobImageType.Thumbnail);
    string GetImageFullPathInDocument(string blobid, BlobImageType blobtype = BlobImageType.Thumbnail);
    bool IsFileExistsInDocument(string blobid, BlobImageType blobtype = BlobImageType.Thumbnail);
    bool IsFileExistsInDocumentAndIsNotEmpty(string blobid, BlobImageType blobtype = BlobImageType.Thumbnail);
    bool DeleteFileFromDocument(string blobid, BlobImageType blobtype = BlobImageType.Thumbnail);
    Task<CloudErrorType> DownloadBlobFileToDocument(BlobTokenDTO blobToken, BlobImageType blobtype, CancellationToken token);
    Task<CloudErrorType> UploadBlobFileFromDocument(BlobTokenDTO blobToken, BlobImageType blobtype, CancellationToken token);
    Task<CloudErrorType> UploadZipFileFromDocument(string zipNameId, BlobTokenDTO blobToken, CancellationToken token);
    string GetCorpusFullPathInContact(string userid); 
    bool IsCorpusExistsInCorpus(string userid);
    bool DeleteCorpusFromCorpus(string userid);
    bool IsJsonZipExistsInImportFolder(string zipId);
    Task<CloudErrorType> UploadJsonZipFileFromDocument(string zipNameId, BlobTokenDTO blobToken, CancellationToken token);
    /// <summary>
    /// Both zip downloads take a SharingZipDTO and a URL token string instead of the BlobTokenDTO
    /// used by the blob transfers above.
    /// </summary>
    Task<CloudErrorType> DownloadZipFileAndExtractToDocument(SharingZipDTO sharingZipDTO, string urlToken, CancellationToken token);
    Task<CloudErrorType> DownloadJsonZipFileToDocument(SharingZipDTO sharingZipDTO, string urlToken, CancellationToken token);
    Task<CloudErrorType> DownloadBlobCorpusToCorpus(string userid,  string urltoken, CancellationToken token);
    Task<bool> SaveJsonZipInFolder(string itemId, string jsonString, CancellationToken token);
    Task<List<string>> GetBlobImageIdListFromJsonZipFileInDocument(string zipId, TableTypeDef tableType, CancellationToken token);
    void CleanExportZipFolder();
    string CopyImageFromDocumentToZipExportFolder(string blobid, BlobImageType blobtype = BlobImageType.Thumbnail);
    string CopyImageFromDocumentToZipExportFolderWithNewId(string blobid, string newId, BlobImageType blobtype = BlobImageType.Thumbnail);
    Task<bool> SaveExportZipInFolder(string zipTitle, CancellationToken token);
    bool CleanShareZipFolder(string zipId);
    /// <summary>
    /// These readers return the typed model directly rather than a Task, even though each accepts a
    /// token.
    /// </summary>
    JsonSharingZipCard GetCardZipJsonSharingZipCard(string zipId, CancellationToken token);
    JsonSharingZipNote GetNoteZipJsonSharingZipNote(string zipId, CancellationToken token);
    JsonSharingZipFlashCard GetFlashCardZipJsonSharingZipFlashCard(string zipId, CancellationToken token);
    JsonSharingZipFlashCardFolder GetFlashCardZipJsonSharingZipFlashCardFolder(string zipId, CancellationToken token);
}
