/*
 * Declares one remote call that returns a ModelTokenDTO read token for a lang string.
 */
using System.Threading.Tasks;
using sync_shared.Services.OpenAPI.v2;

namespace sync_shared.Domain.Remote.Blobs
{
    public interface IBlobModelTokenRemoteRepository
    {
        Task<ModelTokenDTO> GetBlobModelReadTokenAsync(string lang);
    }
}
