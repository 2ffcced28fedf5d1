using System;
using System.Net.Http;
using System.Threading.Tasks;
using DryIoc;
using http_shared.Domain.Services;
using IdentityModel.Client;

namespace http_shared.Services
{
    /// <summary>
    /// The app's client before sign-in. Its token is the app's own (client credentials), asked for
    /// at boot and again whenever it expires or the server refuses it.
    /// </summary>
    public class HttpClientIdentity : HttpClientBase, IHttpClientIdentity
    {
        private string _appToken;

        public HttpClientIdentity(HttpClient httpClient, IContainer container) : base(httpClient, container)
        {
        }

        /// <summary>
        /// Null when the token endpoint refuses or can't be reached: the request then goes without
        /// a token and the server's 401 tells the caller.
        /// </summary>
        public async Task<string> RefreshTokenOfApiAsync()
        {
            if (_appToken == null || IsExpiring(_appToken))
            {
                var response = await TokenHttpClient.RequestClientCredentialsTokenAsync(new ClientCredentialsTokenRequest
                {
                    Address = TokenEndpoint,
                    ClientId = ServerRoutes.ClientId,
                    ClientCredentialStyle = ClientCredentialStyle.PostBody,
                    Scope = ServerRoutes.ApiScope,
                }).ConfigureAwait(false);
                _appToken = response.IsError ? null : response.AccessToken;
            }
            return _appToken;
        }

        public async Task TryReconnectAsync()
        {
            _appToken = null;
            await RefreshTokenOfApiAsync();
        }

        /// <summary>
        /// Gets the first app token at boot; offline, or when it fails, the first call asks again.
        /// </summary>
        public async Task TryFirstConnectionWithoutCallbackAsync()
        {
            if (IsConnectedToInternet())
                await RefreshTokenOfApiAsync();
        }
    }
}
