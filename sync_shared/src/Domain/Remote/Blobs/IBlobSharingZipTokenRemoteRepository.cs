/*
 * Declares sharing-zip token calls: the read token is requested with a whole SharingZipDTO, while
 * the write token takes only an id and an optional retry flag.
 */
using System.Threading.Tasks;
using sync_shared.Services.OpenAPI.v2;

namespace sync_shared.Domain.Remote.Blobs
{
    public interface IBlobSharingZipTokenRemoteRepository
    {
        Task<BlobTokenDTO> GetBlobSharingZipReadContainerTokenAsync(SharingZipDTO dto);
        Task<BlobTokenDTO> SetBlobSharingZipWriteContainerTokenAsync(string Id, bool retry = false);
    }
}
