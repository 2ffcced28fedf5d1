/*
 * Declares two parameterless remote calls that return PictureTokenDTO values: one for the read
 * token and one for the write token.
 */
using System.Threading.Tasks;
using sync_shared.Services.OpenAPI.v2;

namespace sync_shared.Domain.Remote.Blobs
{
    public interface IBlobPictureTokenRemoteRepository
    {
        Task<PictureTokenDTO> GetBlobPictureReadTokenAsync();
        Task<PictureTokenDTO> SetBlobPictureWriteTokenAsync();
    }
}
