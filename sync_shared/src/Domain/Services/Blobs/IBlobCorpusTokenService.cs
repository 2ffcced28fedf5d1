/*
 * Declares one asynchronous call, taking no arguments, that yields a CorpusTokenResponse.
 */
using sync_shared.Domain.Services.Communication;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services.Blobs
{
    public interface IBlobCorpusTokenService
    {
        Task<CorpusTokenResponse> GetBlobCorpusReadTokenAsync();
    }
}
