/*
 * Declares the contract that keeps the user's and contacts' pseudonames and pictures in step with
 * the server, keyed by user or contact id. Every method is awaitable and reports a bool, except
 * the contact add, which returns a ContactStatusType. Every method accepts a cancellation token,
 * and most leave it optional.
 */
using oauth_shared.Services.OpenAPI.v3;

namespace main_shared.Domains.Aggregations;

public interface IContactSynchroAggregation
{
    Task<bool> SetAndUploadUserPicture(string fullpath, string userId, CancellationToken token = default);
    Task<bool> GetUserPseudoName(string userId, CancellationToken token = default);
    Task<bool> SetUserPseudoName(string pseudoname, string userId, CancellationToken token = default);
    Task<bool> UpdateContactListWithPseudoNameAsync(string userId, CancellationToken token = default);
    Task<bool> GetContact(string contactid, CancellationToken token = default);
    /// <summary>
    /// Starts from a link token rather than a contact id.
    /// </summary>
    Task<ContactStatusType> AddContactPseudoNameAndDownloadPicture(string linktoken, CancellationToken token = default);
    Task<bool> UpdateContactPseudoName(string pseudoname, string contactid, CancellationToken token = default);
    Task<bool> DeleteContact(string contactid, CancellationToken token = default);
    Task<bool> DownloadBlobContactPicturesAsync(string userId, CancellationToken token = default);
    Task<bool> DownloadBlobUserPictureAsync(string userId,CancellationToken token);
}
