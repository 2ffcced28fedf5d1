/*
 * Declares one asynchronous call that returns a model read token for a language string.
 */
using System.Threading.Tasks;

namespace sync_shared.Domain.Services.Blobs
{
    public interface IBlobModelTokenService
    {
        Task<sync_shared.Domain.Services.Communication.ModelTokenResponse> GetBlobModelReadTokenAsync(string lang);
    }
}
