/*
 * LastUpdateResponse wraps a LastUpdateDTO on success. On failure it sets the color and
 * authorization flags from phrases found in the error message.
 */
using System;
using sync_shared.Services.OpenAPI.v4;

namespace sync_shared.Domain.Services.Communication
{
    public class LastUpdateResponse : BaseResponse<LastUpdateDTO>
    {
        public bool NeedsAColor;
        public bool WrongColorValue;
        public bool NotAuthorized;

        public LastUpdateResponse(LastUpdateDTO item) : base(item)
        {
        }

        /// <summary>
        /// Each flag is tested separately with a case-sensitive Contains, so one message can set
        /// several of them. A message matching no phrase leaves all three false while Success is
        /// still false.
        /// </summary>
        public LastUpdateResponse(string message) : base(message)
        {
            //error message
            NeedsAColor = message.Contains("Needs a color value");
            WrongColorValue = message.Contains("Wrong color value");
            NotAuthorized = message.Contains("Not authorized");
        }
    }
}
