using System;

namespace mobile_handler.Domain.Models
{
    /// <summary>
    /// Authentication tokens kept in the secure storage of the mobile device.
    /// </summary>
    public class AuthSecureTokens
    {
        /// <summary>
        /// Account the stored tokens belong to.
        /// </summary>
        public string email { get; set; }

        public string accesstoken { get; set; }

        public string refreshtoken { get; set; }

        public string provider { get; set; }

        /// <summary>
        /// Null when no refresh token expiry is known.
        /// </summary>
        public DateTime? expireRefreshTokenAt { get; set; }
    }
}
