/*
 * Fetches the contact picture read tokens from the remote service and turns every failure into a
 * null result instead of an exception. The constructor builds the repository around the injected
 * account client. That same client is used for the connectivity check and for the
 * re-authentication after a 401.
 */
using System;
using System.Threading.Tasks;
using oauth_shared.Domain.Remote;
using oauth_shared.Domain.Services;
using oauth_shared.Persistence.Remote;
using oauth_shared.Services.OpenAPI.v3;
using Polly.Timeout;
using http_shared.Domain.Services;

namespace oauth_shared.Services
{
    public class BlobContactService : IBlobContactService
    {

        private readonly IBlobContactRemoteRepository _userContactRemoteRepository;
        private readonly IHttpClientAccount _httpClientAccount;

        public BlobContactService(IHttpClientAccount httpClientAccount)
        {
            _httpClientAccount = httpClientAccount;
            _userContactRemoteRepository = new BlobContactRemoteRepository("https://login-mservice.example", httpClientAccount);
        }

        /// <summary>
        /// Null can mean offline, an API error, a timeout or any other exception, so callers must
        /// null-check and cannot tell these cases apart.
        /// </summary>
        public async Task<System.Collections.Generic.IEnumerable<BlobPictureContactDTO>> ListBlobContactPictureReadToken()
        {
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                    return null;

                return await _userContactRemoteRepository.ListBlobContactPictureReadToken();
            }
            catch (ApiException<MessageDTO>)
            {
                return null;
            }
            catch (ApiException e)
            {
                if (e.StatusCode == 401)
                {
                    // The request is not retried after re-authentication, so the caller still
                    // receives null and must call again.
                    await _httpClientAccount.TryAuthentificateOrDisconnect();
                }
                return null;
            }
            catch (TimeoutRejectedException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
