/*
 * SurveyQueryResponse has three outcomes: a SurveyQueryDTO item, a bare boolean status, or an
 * error message that is searched for known phrases to set one flag per error kind.
 */
using System;
using sync_shared.Services.OpenAPI.v4;

namespace sync_shared.Domain.Services.Communication
{
    public class SurveyQueryResponse : BaseResponse<SurveyQueryDTO>
    {
        public bool Status { get; private set; }
        public bool UserNotFound;
        public bool SurveyNotFound;
        public bool SurveyAlreadyAccepted;
        public bool SurveyError;
        public bool IncorrectSurveyValue;
        public bool NotAuthorized;

        public SurveyQueryResponse(SurveyQueryDTO item) : base(item)
        {
        }

        /// <summary>
        /// The base message constructor marks the response as failed and stores "OK". Success is
        /// therefore overwritten to true here, and Item remains default.
        /// </summary>
        public SurveyQueryResponse(bool status) : base("OK")
        {
            Success = true;
            // Status is set only by this constructor and is false in the other two cases.
            Status = status;
        }

        /// <summary>
        /// This constructor keeps Success false. Each flag is an independent, case-sensitive
        /// Contains test, so an unrecognized message sets none of them.
        /// </summary>
        public SurveyQueryResponse(string message) : base(message)
        {
            //error message
            UserNotFound = message.Contains("UserInfo not found");
            SurveyNotFound = message.Contains("Survey not found");
            SurveyAlreadyAccepted = message.Contains("Survey already accepted");
            SurveyError = message.Contains("Error when reading Survey");
            IncorrectSurveyValue = message.Contains("Incorrect Survey value");
            NotAuthorized = message.Contains("Not authorized");
        }
    }
}
