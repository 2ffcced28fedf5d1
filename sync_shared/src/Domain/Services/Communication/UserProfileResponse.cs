/*
 * UserProfileResponse can carry one of four outcomes: a UserProfileDTO item, a PaperNameDTO in
 * PaperItem, a bare boolean status, or an error message parsed into flags. Callers tell the cases
 * apart by which member is set, because Success is true for the first three.
 */
using System;
using sync_shared.Services.OpenAPI.v4;

namespace sync_shared.Domain.Services.Communication
{
    public class UserProfileResponse : BaseResponse<UserProfileDTO>
    {
        /// <summary>
        /// PaperItem is only set by the PaperNameDTO constructor; in that case Item stays default.
        /// </summary>
        public PaperNameDTO PaperItem { get; private set; }
        public bool Status { get; private set; }
        public bool UserNotFound;
        public bool UserInfoError;
        public bool IncorrectPaperID;
        public bool LikeItAlreadyAccepted;
        public bool IncorrectLikeItValue;
        public bool IncorrectProfileOptionValue;
        public bool NotAuthorized;

        public UserProfileResponse(UserProfileDTO item) : base(item)
        {
        }

        /// <summary>
        /// The base message constructor sets Success false and Message "OK", so Success is reset to
        /// true here. Message keeps the value "OK".
        /// </summary>
        public UserProfileResponse(PaperNameDTO item) : base("OK")
        {
            PaperItem = item;
            Success = true;
        }

        /// <summary>
        /// As with the paper constructor, Success is forced back to true after the base marks it
        /// failed. Status holds the reported value.
        /// </summary>
        public UserProfileResponse(bool status) : base("OK")
        {
            Success = true;
            Status = status;
        }

        /// <summary>
        /// Success stays false. Each of the seven flags is set by its own case-sensitive Contains
        /// test, so several can be true at once and unknown messages set none.
        /// </summary>
        public UserProfileResponse(string message) : base(message)
        {
            //error message
            UserNotFound = message.Contains("UserInfo not found");
            UserInfoError = message.Contains("Error when reading UserInfo");
            IncorrectPaperID = message.Contains("Incorrect paperID");
            LikeItAlreadyAccepted = message.Contains("LikeIt already accepted");
            IncorrectLikeItValue = message.Contains("Incorrect LikeIt value");
            IncorrectProfileOptionValue = message.Contains("Incorrect ProFileOption value");
            NotAuthorized = message.Contains("Not authorized");
        }
    }
}
