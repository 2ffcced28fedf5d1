/*
 * Declares asynchronous sharing-zip container token calls. Reading needs the zip, the contact it
 * comes from and a table type, while writing takes only an identifier.
 */
using sync_shared.Services.OpenAPI.v2;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services.Blobs
{
    public interface IBlobSharingZipTokenService
    {
        Task<sync_shared.Domain.Services.Communication.BlobTokenResponse> GetBlobSharingZipReadContainerTokenAsync(string zipId, string fromContactId, TableTypeDef tableType);
        Task<sync_shared.Domain.Services.Communication.BlobTokenResponse> SetBlobSharingZipWriteContainerTokenAsync(string Id, bool retry = false);
    }
}
