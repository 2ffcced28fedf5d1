using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;

namespace http_shared.Domain.Services
{
    /// <summary>
    /// Sign-in through an external provider in the browser. The tokens it gets are then handed to
    /// the account client.
    /// </summary>
    public interface IHttpClientExternal
    {
        Task<bool> LoginAsync(IBrowser browser, string locale);

        bool HasAccessTokens();

        string AccessToken { get; }

        string RefreshToken { get; }

        /// <summary>
        /// The access token's "sub".
        /// </summary>
        string ReadUserIdFromAccessToken();
    }

    public interface IHttpClientGoogle : IHttpClientExternal
    {
    }

    public interface IHttpClientFacebook : IHttpClientExternal
    {
    }
}
