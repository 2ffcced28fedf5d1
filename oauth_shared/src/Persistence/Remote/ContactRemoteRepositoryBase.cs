using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using http_shared.Domain.Services;
using IdentityModel.Client;
using oauth_shared.Services.OpenAPI.v3;

namespace oauth_shared.Persistence.Remote
{
    /// <summary>
    /// The v3 SecureAPI over the signed-in user's client, called as the account repository calls
    /// v1: refresh the bearer token, then one call, through the client's policy when there is one.
    /// </summary>
    public abstract class ContactRemoteRepositoryBase
    {
        protected readonly SecureAPI _secureAPI;
        private readonly HttpClient _httpClient;
        private readonly IHttpClientAccount _httpClientAccount;

        protected ContactRemoteRepositoryBase(string baseUrl, IHttpClientAccount httpClientAccount)
        {
            _httpClientAccount = httpClientAccount;
            _httpClient = httpClientAccount?.IdentityHttpClient;
            _secureAPI = new SecureAPI(baseUrl, _httpClient);
        }

        protected async Task<T> CallAsync<T>(Func<CancellationToken, Task<T>> call)
        {
            var token = await _httpClientAccount.RefreshTokenOfApiAsync();
            _httpClient.SetBearerToken(token);
            var polly = _httpClientAccount.HttpPolicyAsync;
            if (polly != null)
            {
                return await polly.ExecuteAsync(call, CancellationToken.None).ConfigureAwait(false);
            }
            return await call(CancellationToken.None).ConfigureAwait(false);
        }
    }
}
