/*
 * ThumbnailTokenResponse wraps a ThumbnailTokenDTO on success. On failure it sets IdIncorrect and
 * NotAuthorized from phrases in the error message.
 */
using System;
using sync_shared.Services.OpenAPI.v2;

namespace sync_shared.Domain.Services.Communication
{
    public class ThumbnailTokenResponse : BaseResponse<ThumbnailTokenDTO>
    {
        public bool IdIncorrect;
        public bool NotAuthorized;

        public ThumbnailTokenResponse(ThumbnailTokenDTO item) : base(item)
        {
        }

        /// <summary>
        /// Both checks run on the same message, so one message can raise both flags.
        /// </summary>
        public ThumbnailTokenResponse(string message) : base(message)
        {
            //error message
            IdIncorrect = message.Contains("Id incorrect");
            NotAuthorized = message.Contains("Not authorized");
        }
    }
}
