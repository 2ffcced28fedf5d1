/*
 * Declares one asynchronous method whose signature matches IBlobContactRemoteRepository's,
 * returning blob picture contact DTOs.
 */
using oauth_shared.Services.OpenAPI.v3;
using System.Threading.Tasks;

namespace oauth_shared.Domain.Services
{
    public interface IBlobContactService
    {
        Task<System.Collections.Generic.IEnumerable<BlobPictureContactDTO>> ListBlobContactPictureReadToken();
    }
}
