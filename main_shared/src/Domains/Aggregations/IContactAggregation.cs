/*
 * Declares the contract for a contact's picture file on the device: copying one in, checking,
 * deleting and locating it, and moving it to or from blob storage with a PictureTokenDTO. Local
 * calls key on the contact id, and transfers report a CloudErrorType.
 */
using sync_shared.Domain.Models.Attributes;
using sync_shared.Services.OpenAPI.v2;

namespace main_shared.Domains.Aggregations;

public interface IContactAggregation
{
    string CopyPictureFromFolderToContact(string fullpath, string contactid);
    bool IsPictureExistsInContact(string contactid);
    bool DeletePictureFromContact(string contactid);
    string GetPictureFullPathInContact(string contactid);
    string GetDefaultUserPictureFullPath();
    Task<CloudErrorType> DownloadBlobPictureToContact(string contactid, PictureTokenDTO blobToken, CancellationToken token);
    Task<CloudErrorType> UploadBlobPictureFromContact(string contactid, PictureTokenDTO blobToken, CancellationToken token);
}
