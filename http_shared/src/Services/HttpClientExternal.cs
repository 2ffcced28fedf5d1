using System.Threading.Tasks;
using http_shared.Domain.Services;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;

namespace http_shared.Services
{
    /// <summary>
    /// Sign-in in the browser at the identity server, which hands over to the external provider
    /// (acr_values=idp:NAME). The tokens are the identity server's, as for an e-mail sign-in.
    /// </summary>
    public abstract class HttpClientExternal : IHttpClientExternal
    {
        private readonly IHttpClientIdentity _httpClientIdentity;
        private readonly string _identityProvider;

        public string AccessToken { get; private set; }
        public string RefreshToken { get; private set; }

        protected HttpClientExternal(IHttpClientIdentity httpClientIdentity, string identityProvider)
        {
            _httpClientIdentity = httpClientIdentity;
            _identityProvider = identityProvider;
        }

        public bool HasAccessTokens() => !string.IsNullOrEmpty(AccessToken);

        public string ReadUserIdFromAccessToken() => HttpClientBase.ReadClaim(AccessToken, "sub");

        /// <summary>
        /// False offline, when the user cancels, or when the server refuses.
        /// </summary>
        public async Task<bool> LoginAsync(IBrowser browser, string locale)
        {
            if (!_httpClientIdentity.IsConnectedToInternet())
                return false;

            var options = new OidcClientOptions
            {
                Authority = ServerRoutes.Resolve(ServerRoutes.LoginHost),
                ClientId = ServerRoutes.ClientId,
                Scope = "openid " + ServerRoutes.UserScope,
                RedirectUri = ServerRoutes.RedirectUri,
                Browser = browser,
                LoadProfile = false,
            };
            // Code flow with PKCE: the identity token comes straight from the token endpoint, so
            // its signature is not checked and no key set is needed.
            options.Policy.RequireIdentityTokenSignature = false;
            options.Policy.Discovery.RequireKeySet = false;

            var result = await new OidcClient(options).LoginAsync(new LoginRequest
            {
                FrontChannelExtraParameters = new Parameters { { "acr_values", "idp:" + _identityProvider }, { "ui_locales", locale } },
            });
            if (result.IsError)
                return false;

            AccessToken = result.AccessToken;
            RefreshToken = result.RefreshToken;
            return true;
        }
    }

    public class HttpClientGoogle : HttpClientExternal, IHttpClientGoogle
    {
        public HttpClientGoogle(IHttpClientIdentity httpClientIdentity) : base(httpClientIdentity, "Google")
        {
        }
    }

    public class HttpClientFacebook : HttpClientExternal, IHttpClientFacebook
    {
        public HttpClientFacebook(IHttpClientIdentity httpClientIdentity) : base(httpClientIdentity, "Facebook")
        {
        }
    }
}
