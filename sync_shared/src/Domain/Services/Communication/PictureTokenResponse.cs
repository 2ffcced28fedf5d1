/*
 * PictureTokenResponse wraps a PictureTokenDTO on success. On failure NotAuthorized reflects
 * whether the message contains "Not authorized".
 */
using System;
using sync_shared.Services.OpenAPI.v2;

namespace sync_shared.Domain.Services.Communication
{
    public class PictureTokenResponse : BaseResponse<PictureTokenDTO>
    {
        public bool NotAuthorized;

        public PictureTokenResponse(PictureTokenDTO item) : base(item)
        {
        }

        /// <summary>
        /// A null message would throw here, because Contains is called on it.
        /// </summary>
        public PictureTokenResponse(string message) : base(message)
        {
            //error message
            NotAuthorized = message.Contains("Not authorized");
        }
    }
}
