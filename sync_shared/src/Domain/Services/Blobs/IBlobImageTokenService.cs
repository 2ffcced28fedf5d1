/*
 * Declares asynchronous token calls keyed by string ids. Calls for a single id yield a
 * BlobTokenResponse, and the list call yields a sequence of BlobTokenDTO values for many ids.
 */
using sync_shared.Domain.Services.Communication;
using sync_shared.Services.OpenAPI.v2;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services.Blobs
{
    public interface IBlobImageTokenService
    {
        Task<BlobTokenResponse> GetBlobImageReadContainerTokenAsync(string Id);
        /// <summary>
        /// Callers may omit retry, in which case it is false.
        /// </summary>
        Task<BlobTokenResponse> SetBlobImageWriteContainerTokenAsync(string Id, bool retry=false);
        Task<IEnumerable<BlobTokenDTO>> ListBlobImageContainerTokenAsync(List<string> listIds);
    }
}
