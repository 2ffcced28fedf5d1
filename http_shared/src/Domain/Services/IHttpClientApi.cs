using System.Net.Http;
using System.Threading.Tasks;
using Polly;

namespace http_shared.Domain.Services
{
    /// <summary>
    /// What the remote repositories take from a client before each call of a generated API client:
    /// the HttpClient the requests go through, the bearer token to set on it, and the retry/timeout
    /// policy.
    /// </summary>
    public interface IHttpClientApi
    {
        /// <summary>
        /// Handed to the generated clients; the repositories set the Authorization header on it.
        /// </summary>
        HttpClient IdentityHttpClient { get; }

        /// <summary>
        /// The bearer token for the next request, renewed first when it has expired.
        /// </summary>
        Task<string> RefreshTokenOfApiAsync();

        /// <summary>
        /// Retry and timeout policy; null means a single attempt.
        /// </summary>
        IAsyncPolicy HttpPolicyAsync { get; }
    }
}
