using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using http_shared.Domain.Services;

namespace http_shared.Services
{
    /// <summary>
    /// Country lookup of the device's public IP address.
    /// </summary>
    public class HttpClientIPStack : IHttpClientIPStack
    {
        /// <summary>
        /// One client is shared by every instance, and a request gives up after 10 seconds.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly IHttpClientIdentity _httpClientIdentity;

        public HttpClientIPStack(IHttpClientIdentity httpClientIdentity)
        {
            _httpClientIdentity = httpClientIdentity;
        }

        /// <summary>
        /// Returns null when offline, when the reply has no country_code, or on any failure,
        /// including a timeout, bad JSON or a non-string code. No exception reaches the caller.
        /// </summary>
        public async Task<string> GetCountryCodeAsync()
        {
            try
            {
                if (!_httpClientIdentity.IsConnectedToInternet())
                    return null;

                using var json = JsonDocument.Parse(await _httpClient.GetStringAsync(ServerRoutes.Resolve(ServerRoutes.IPStackUrl)));
                return json.RootElement.TryGetProperty("country_code", out var code) ? code.GetString() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
