/*
 * ModelTokenResponse wraps a ModelTokenDTO on success. On failure it flags language and
 * authorization errors by case-sensitive phrase matches in the message.
 */
using System;
using sync_shared.Services.OpenAPI.v2;

namespace sync_shared.Domain.Services.Communication
{
    public class ModelTokenResponse : BaseResponse<ModelTokenDTO>
    {
        public bool LanguageIncorrect;
        public bool NotAuthorized;

        public ModelTokenResponse(ModelTokenDTO item) : base(item)
        {
        }

        /// <summary>
        /// A message such as "Language incorrect" sets LanguageIncorrect and leaves NotAuthorized
        /// false.
        /// </summary>
        public ModelTokenResponse(string message) : base(message)
        {
            //error message
            LanguageIncorrect = message.Contains("Language incorrect");
            NotAuthorized = message.Contains("Not authorized");
        }
    }
}
