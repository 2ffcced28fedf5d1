namespace http_shared.Domain.Services
{
    /// <summary>
    /// The app's HTTP client once the user is signed in: holds the user's tokens.
    /// </summary>
    public interface IHttpClientAccount : IHttpClientApi
    {
        bool IsConnectedToInternet();

        /// <summary>
        /// Refreshes the tokens after a 401, or signs the user out when that fails.
        /// </summary>
        Task TryAuthentificateOrDisconnect();

        /// <summary>
        /// Signs in with e-mail and password; HasAccessTokens() tells whether it worked.
        /// </summary>
        Task ConnectToAccountAsync(string email, string password);

        bool HasAccessTokens();

        string AccessToken { get; }

        string RefreshToken { get; }

        /// <summary>
        /// The access token's "sub": it names the user's database file.
        /// </summary>
        string UserID { get; }

        /// <summary>
        /// The signed-in e-mail, lower-cased.
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// Set when the server refused to refresh the tokens, or after sign-out.
        /// </summary>
        bool IsDisconnected { get; }

        /// <summary>
        /// Restores stored tokens; ("", "", "", "", false) signs out.
        /// </summary>
        void UpdateAccountTokens(string email, string accesstoken, string refreshtoken, string provider, bool connected);
    }
}
