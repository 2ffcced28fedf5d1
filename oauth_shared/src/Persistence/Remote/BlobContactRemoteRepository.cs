using System.Collections.Generic;
using System.Threading.Tasks;
using http_shared.Domain.Services;
using oauth_shared.Domain.Remote;
using oauth_shared.Services.OpenAPI.v3;

namespace oauth_shared.Persistence.Remote
{
    public class BlobContactRemoteRepository : ContactRemoteRepositoryBase, IBlobContactRemoteRepository
    {
        public BlobContactRemoteRepository(string baseUrl, IHttpClientAccount httpClientAccount) : base(baseUrl, httpClientAccount)
        {
        }

        /// <summary>
        /// The request runs through the base's CallAsync, which supplies the token passed to the
        /// generated client.
        /// </summary>
        public async Task<IEnumerable<BlobPictureContactDTO>> ListBlobContactPictureReadToken() => await CallAsync(token => _secureAPI.ListBlobContactPictureReadTokenAsync(token));
    }
}
