using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.Json;
using DryIoc;
using IdentityModel;
using mobile_handler.Domain.Platform.Handlers;
using Polly;

namespace http_shared.Services
{
    /// <summary>
    /// What the identity and account clients share: the HttpClient given to the API clients, the
    /// policy, the connectivity check and the token endpoint.
    /// </summary>
    public abstract class HttpClientBase
    {
        /// <summary>
        /// Token requests go through their own client, so they never carry the Authorization
        /// header the repositories set on IdentityHttpClient.
        /// </summary>
        protected static readonly HttpClient TokenHttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly IContainer _container;

        public HttpClient IdentityHttpClient { get; }

        public IAsyncPolicy HttpPolicyAsync { get; }

        protected HttpClientBase(HttpClient httpClient, IContainer container)
        {
            IdentityHttpClient = httpClient;
            _container = container;
            // A request that can't reach the server is tried twice more; each attempt is cut after
            // 30 seconds (TimeoutRejectedException).
            HttpPolicyAsync = Policy.Handle<HttpRequestException>().RetryAsync(2).WrapAsync(Policy.TimeoutAsync(30));
        }

        protected string TokenEndpoint => ServerRoutes.Resolve(ServerRoutes.LoginHost + ServerRoutes.TokenRoute);

        /// <summary>
        /// The platform's handler once the platform has registered it.
        /// </summary>
        protected IMobilePlatformHandler PlatformHandler => _container?.Resolve<IMobilePlatformHandler>(IfUnresolved.ReturnDefault);

        public bool IsConnectedToInternet()
        {
            var handler = PlatformHandler;
            return handler != null ? handler.IsInternetConnected() : NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// A claim of a JWT's payload as text, or null.
        /// </summary>
        public static string ReadClaim(string jwt, string claim)
        {
            try
            {
                var payload = Encoding.UTF8.GetString(Base64Url.Decode(jwt.Split('.')[1]));
                using var json = JsonDocument.Parse(payload);
                return json.RootElement.TryGetProperty(claim, out var value) ? value.ToString() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// True when the JWT's "exp" is less than a minute away.
        /// </summary>
        protected static bool IsExpiring(string jwt)
        {
            return long.TryParse(ReadClaim(jwt, "exp"), out var exp) && DateTimeOffset.FromUnixTimeSeconds(exp) < DateTimeOffset.UtcNow.AddMinutes(1);
        }
    }
}
