/*
 * CorpusTokenResponse wraps a CorpusTokenDTO on success. On failure NotAuthorized is true only if
 * the message contains "Not authorized", with the same case.
 */
using System;
using sync_shared.Services.OpenAPI.v2;

namespace sync_shared.Domain.Services.Communication
{
    public class CorpusTokenResponse : BaseResponse<CorpusTokenDTO>
    {
        public bool NotAuthorized;

        public CorpusTokenResponse(CorpusTokenDTO item) : base(item)
        {
        }

        public CorpusTokenResponse(string message) : base(message)
        {
            //error message
            NotAuthorized = message.Contains("Not authorized");
        }
    }
}
