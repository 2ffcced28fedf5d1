namespace http_shared.Domain.Services
{
    /// <summary>
    /// The app's HTTP client once the user is signed in: holds the user's tokens.
    /// </summary>
    public interface IHttpClientAccount
    {
        bool IsConnectedToInternet();

        /// <summary>
        /// Refreshes the tokens after a 401, or signs the user out when that fails.
        /// </summary>
        Task TryAuthentificateOrDisconnect();
    }
}
