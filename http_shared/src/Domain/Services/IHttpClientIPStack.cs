using System.Threading.Tasks;

namespace http_shared.Domain.Services
{
    /// <summary>
    /// Country of the device's public IP address.
    /// </summary>
    public interface IHttpClientIPStack
    {
        /// <summary>
        /// Two-letter country code such as "DE", or null when it can't be had.
        /// </summary>
        Task<string> GetCountryCodeAsync();
    }
}
