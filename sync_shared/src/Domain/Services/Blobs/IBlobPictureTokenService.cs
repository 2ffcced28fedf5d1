/*
 * Declares two asynchronous calls that take no arguments: one gets a picture read token and one
 * sets a picture write token.
 */
using System.Threading.Tasks;

namespace sync_shared.Domain.Services.Blobs
{
    public interface IBlobPictureTokenService
    {
        Task<sync_shared.Domain.Services.Communication.PictureTokenResponse> GetBlobPictureReadTokenAsync();
        Task<sync_shared.Domain.Services.Communication.PictureTokenResponse> SetBlobPictureWriteTokenAsync();
    }
}
