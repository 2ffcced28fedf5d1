/*
 * Declares one asynchronous call that returns a thumbnail read token for a language string.
 */
using System.Threading.Tasks;

namespace sync_shared.Domain.Services.Blobs
{
    public interface IBlobThumbnailTokenService
    {
        Task<sync_shared.Domain.Services.Communication.ThumbnailTokenResponse> GetBlobThumbnailReadTokenAsync(string lang);
    }
}
