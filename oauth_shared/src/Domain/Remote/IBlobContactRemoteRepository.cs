/*
 * Declares one asynchronous operation that yields a sequence of blob picture contact DTOs.
 */
using oauth_shared.Services.OpenAPI.v3;
using System.Threading.Tasks;

namespace oauth_shared.Domain.Remote
{
    public interface IBlobContactRemoteRepository
    {
        Task<System.Collections.Generic.IEnumerable<BlobPictureContactDTO>> ListBlobContactPictureReadToken();
    }
}
