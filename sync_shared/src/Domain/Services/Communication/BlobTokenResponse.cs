/*
 * BlobTokenResponse wraps a BlobTokenDTO on success. On failure it sets three flags by searching
 * the error message for fixed phrases.
 */
using System;
using sync_shared.Services.OpenAPI.v2;

namespace sync_shared.Domain.Services.Communication
{
    public class BlobTokenResponse : BaseResponse<BlobTokenDTO>
    {
        public bool IdIncorrect;
        public bool IdAlreadyExits;
        public bool NotAuthorized;

        public BlobTokenResponse(BlobTokenDTO item) : base(item)
        {
        }

        /// <summary>
        /// The message must not be null, since Contains is called on it. The checks are
        /// case-sensitive and independent, so "Not authorized: Id incorrect" sets both
        /// NotAuthorized and IdIncorrect.
        /// </summary>
        public BlobTokenResponse(string message) : base(message)
        {
            //error message
            IdIncorrect = message.Contains("Id incorrect");
            IdAlreadyExits = message.Contains("Id already used");
            NotAuthorized = message.Contains("Not authorized");
        }
    }
}
