using System;
using System.Net.Http;
using System.Threading.Tasks;
using DryIoc;
using http_shared.Domain.Services;
using IdentityModel.Client;

namespace http_shared.Services
{
    /// <summary>
    /// The signed-in user's client: e-mail and password sign-in, or tokens restored from secure
    /// storage or taken from a Google or Facebook sign-in; refreshed when they expire or after a 401.
    /// </summary>
    public class HttpClientAccount : HttpClientBase, IHttpClientAccount
    {
        public string AccessToken { get; private set; }
        public string RefreshToken { get; private set; }
        public string UserName { get; private set; }
        public string UserID => ReadClaim(AccessToken, "sub");
        public bool IsDisconnected { get; private set; } = true;

        public HttpClientAccount(HttpClient httpClient, IContainer container) : base(httpClient, container)
        {
        }

        public bool HasAccessTokens() => !string.IsNullOrEmpty(AccessToken);

        public void UpdateAccountTokens(string email, string accesstoken, string refreshtoken, string provider, bool connected)
        {
            UserName = email?.ToLower();
            AccessToken = accesstoken;
            RefreshToken = refreshtoken;
            IsDisconnected = !connected;
        }

        /// <summary>
        /// A refused sign-in leaves no tokens, so HasAccessTokens() is false.
        /// </summary>
        public async Task ConnectToAccountAsync(string email, string password)
        {
            var response = await TokenHttpClient.RequestPasswordTokenAsync(new PasswordTokenRequest
            {
                Address = TokenEndpoint,
                ClientId = ServerRoutes.ClientId,
                ClientCredentialStyle = ClientCredentialStyle.PostBody,
                UserName = email,
                Password = password,
                Scope = ServerRoutes.UserScope,
            }).ConfigureAwait(false);

            if (response.IsError)
                UpdateAccountTokens("", "", "", "", false);
            else
                UpdateAccountTokens(email, response.AccessToken, response.RefreshToken, "meldaza", true);
        }

        public async Task<string> RefreshTokenOfApiAsync()
        {
            if (HasAccessTokens() && IsExpiring(AccessToken))
                await TryAuthentificateOrDisconnect();
            return AccessToken;
        }

        /// <summary>
        /// New tokens replace the stored ones. When the server refuses the refresh token the user is
        /// signed out: IsDisconnected, and the stored tokens are removed so the next start asks for
        /// sign-in. An unreachable server changes nothing.
        /// </summary>
        public async Task TryAuthentificateOrDisconnect()
        {
            if (string.IsNullOrEmpty(RefreshToken))
            {
                IsDisconnected = true;
                return;
            }

            var response = await TokenHttpClient.RequestRefreshTokenAsync(new RefreshTokenRequest
            {
                Address = TokenEndpoint,
                ClientId = ServerRoutes.ClientId,
                ClientCredentialStyle = ClientCredentialStyle.PostBody,
                RefreshToken = RefreshToken,
            }).ConfigureAwait(false);

            var platform = PlatformHandler;
            if (!response.IsError)
            {
                AccessToken = response.AccessToken;
                RefreshToken = response.RefreshToken ?? RefreshToken;
                IsDisconnected = false;
                // Only tokens already kept are replaced: tokens not yet kept wait for the consent.
                var stored = platform == null ? null : await platform.RestoreAuthTokensFromSecureStorage();
                if (stored != null && string.Equals(stored.email, UserName, StringComparison.OrdinalIgnoreCase))
                {
                    stored.accesstoken = AccessToken;
                    stored.refreshtoken = RefreshToken;
                    await platform.SaveAuthTokensToSecureStorage(stored);
                }
            }
            else if (response.ErrorType == ResponseErrorType.Protocol)
            {
                IsDisconnected = true;
                if (platform != null)
                    await platform.RemoveAuthTokensFromSecureStorage();
            }
        }
    }
}
