/*
 * Contract for asynchronously fetching a blob corpus read token as a CorpusTokenDTO.
 */
using sync_shared.Services.OpenAPI.v2;
using System.Threading.Tasks;

namespace sync_shared.Domain.Remote.Blobs
{
    public interface IBlobCorpusTokenRemoteRepository
    {
        Task<CorpusTokenDTO> GetBlobCorpusReadTokenAsync();
    }
}
