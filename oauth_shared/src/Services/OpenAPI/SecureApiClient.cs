using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using http_shared.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace oauth_shared.Services.OpenAPI
{
    /// <summary>
    /// What the v1, v2 and v3 SecureAPI clients share: JSON bodies (camelCase names, enums as
    /// numbers) to BaseUrl + route, and the errors. A 2xx answer is the result. Any other answer
    /// whose body is a MessageDTO ({statusCode, message}) throws ApiException&lt;MessageDTO&gt;,
    /// except 401; the rest throws ApiException. Either message holds the body, so the phrases the
    /// services look for must stand in the server's message.
    /// </summary>
    public abstract class SecureApiClient<TMessage>
    {
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
        private readonly HttpClient _httpClient;

        /// <summary>
        /// The code's base URL, or MELDAZA_SERVER_URL in place of its host.
        /// </summary>
        public string BaseUrl { get; set; }

        protected SecureApiClient(string baseUrl, HttpClient httpClient)
        {
            BaseUrl = ServerRoutes.Resolve(baseUrl);
            _httpClient = httpClient;
        }

        protected Task<T> GetAsync<T>(string route, CancellationToken cancellationToken) => SendAsync<T>(HttpMethod.Get, route, null, cancellationToken);

        protected Task<T> PostAsync<T>(string route, object body, CancellationToken cancellationToken) => SendAsync<T>(HttpMethod.Post, route, body, cancellationToken);

        private async Task<T> SendAsync<T>(HttpMethod method, string route, object body, CancellationToken cancellationToken)
        {
            using var request = new HttpRequestMessage(method, BaseUrl.TrimEnd('/') + "/" + route);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body, _settings), Encoding.UTF8, "application/json");

            using var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var status = (int)response.StatusCode;
            if (response.IsSuccessStatusCode)
                return JsonConvert.DeserializeObject<T>(text, _settings);

            if (status != 401 && ReadMessage(text) is JObject message)
                throw NewApiException("The server refused the request.", status, text, message.ToObject<TMessage>());
            throw NewApiException("The HTTP status code of the response was not expected (" + status + ").", status, text);
        }

        private static JObject ReadMessage(string text)
        {
            try
            {
                var json = JToken.Parse(text) as JObject;
                return json?.GetValue("message", StringComparison.OrdinalIgnoreCase) != null ? json : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        protected abstract Exception NewApiException(string message, int statusCode, string response);

        protected abstract Exception NewApiException(string message, int statusCode, string response, TMessage result);
    }

    /// <summary>
    /// Base of each version's ApiException. The message ends with the status and the first 512
    /// characters of the answer.
    /// </summary>
    public class SecureApiException : Exception
    {
        public int StatusCode { get; }

        public string Response { get; }

        public SecureApiException(string message, int statusCode, string response, Exception innerException)
            : base(message + "\n\nStatus: " + statusCode + "\nResponse: \n" + (response == null ? "(null)" : response.Substring(0, Math.Min(response.Length, 512))), innerException)
        {
            StatusCode = statusCode;
            Response = response;
        }
    }
}
