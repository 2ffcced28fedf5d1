/*
 * Wraps the v3 pseudo, contact and sharing status DTOs in success-or-failure results built on
 * BaseResponse. Each message constructor adds flags through case-sensitive substring checks, on
 * top of the inherited authorization and connection flags. The number of checks ranges from two
 * for pseudo status to four for contact status. Only ContactStatusResponse has ContactNotFound.
 */
using oauth_shared.Services.OpenAPI.v3;

namespace oauth_shared.Domain.Services.Communication
{
    public class PseudoStatusResponse : BaseResponse<PseudoStatusDTO>
    {
        public bool UserNotFound;
        public bool UserLocked;

        public PseudoStatusResponse(PseudoStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// Checks only whether the user is missing or locked. A "Pseudo not found" message leaves
        /// both flags false here.
        /// </summary>
        public PseudoStatusResponse(string message) : base(message)
        {
            UserNotFound = message.Contains("User not found");
            UserLocked = message.Contains("User locked");
        }
    }

    public class PseudoTokenStatusResponse : BaseResponse<PseudoTokenStatusDTO>
    {
        public bool UserNotFound;
        public bool UserLocked;
        public bool PseudoNotFound;

        public PseudoTokenStatusResponse(PseudoTokenStatusDTO item) : base(item)
        {
        }

        public PseudoTokenStatusResponse(string message) : base(message)
        {
            UserNotFound = message.Contains("User not found");
            UserLocked = message.Contains("User locked");
            PseudoNotFound = message.Contains("Pseudo not found");
        }
    }

    /// <summary>
    /// A single wrapper for the add, update, get and delete contact results, because all four
    /// repository calls yield ContactStatusDTO.
    /// </summary>
    public class ContactStatusResponse : BaseResponse<ContactStatusDTO>
    {
        public bool UserNotFound;
        public bool UserLocked;
        public bool PseudoNotFound;
        public bool ContactNotFound;

        public ContactStatusResponse(ContactStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// For example, "User locked" sets only UserLocked, and "Contact not found" sets only
        /// ContactNotFound.
        /// </summary>
        public ContactStatusResponse(string message) : base(message)
        {
            UserNotFound = message.Contains("User not found");
            UserLocked = message.Contains("User locked");
            PseudoNotFound = message.Contains("Pseudo not found");
            ContactNotFound = message.Contains("Contact not found");
        }
    }

    public class ShareWithStatusResponse : BaseResponse<ShareWithStatusDTO>
    {
        public bool UserNotFound;
        public bool UserLocked;
        public bool PseudoNotFound;

        public ShareWithStatusResponse(ShareWithStatusDTO item) : base(item)
        {
        }

        /// <summary>
        /// Runs the same checks as PseudoTokenStatusResponse. A "Contact not found" message sets no
        /// flag here.
        /// </summary>
        public ShareWithStatusResponse(string message) : base(message)
        {
            UserNotFound = message.Contains("User not found");
            UserLocked = message.Contains("User locked");
            PseudoNotFound = message.Contains("Pseudo not found");
        }
    }
}
