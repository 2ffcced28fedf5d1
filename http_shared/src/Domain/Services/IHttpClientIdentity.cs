using System.Threading.Tasks;

namespace http_shared.Domain.Services
{
    /// <summary>
    /// The app's HTTP client before sign-in: it holds the app's own token, used by the account and
    /// backup APIs.
    /// </summary>
    public interface IHttpClientIdentity : IHttpClientApi
    {
        bool IsConnectedToInternet();

        /// <summary>
        /// Drops the app token after a 401 and asks for a new one.
        /// </summary>
        Task TryReconnectAsync();
    }
}
