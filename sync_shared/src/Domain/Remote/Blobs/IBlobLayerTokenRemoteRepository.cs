/*
 * Declares the remote calls that return layer-container tokens as BlobTokenDTO values: a read
 * token or a write token for one id, and a batch for a list of ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using sync_shared.Services.OpenAPI.v2;

namespace sync_shared.Domain.Remote.Blobs
{
    public interface IBlobLayerTokenRemoteRepository
    {
        Task<BlobTokenDTO> GetBlobLayerReadContainerTokenAsync(string Id);
        /// <summary>
        /// retry defaults to false, so a caller that omits it asks for the write token without the
        /// retry flag set.
        /// </summary>
        Task<BlobTokenDTO> SetBlobLayerWriteContainerTokenAsync(string Id, bool retry = false);
        Task<IEnumerable<BlobTokenDTO>> ListBlobLayerContainerTokenAsync(List<string> listId);
    }
}
