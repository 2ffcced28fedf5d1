/*
 * Declares asynchronous operations that get a read token or set a write token for a blob layer
 * container by identifier, or list tokens for many identifiers.
 */
using sync_shared.Services.OpenAPI.v2;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services.Blobs
{
    public interface IBlobLayerTokenService
    {
        Task<sync_shared.Domain.Services.Communication.BlobTokenResponse> GetBlobLayerReadContainerTokenAsync(string Id);
        Task<Domain.Services.Communication.BlobTokenResponse> SetBlobLayerWriteContainerTokenAsync(string Id, bool retry = false);
        Task<IEnumerable<BlobTokenDTO>> ListBlobLayerContainerTokenAsync(List<string> listIds);
    }
}
