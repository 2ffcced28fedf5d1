using System.Collections.Generic;

namespace oauth_shared.Services.OpenAPI.v3
{
    public partial class ContactDTO
    {
        public string ContactID { get; set; }
        public string PseudoName { get; set; }
    }

    public partial class NewPseudoDTO
    {
        public string PseudoName { get; set; }
    }

    public partial class PseudoStatusDTO
    {
        public string PseudoName { get; set; }
    }

    /// <summary>
    /// ContactToken: 32 hex characters, the "c" of the invitation link.
    /// </summary>
    public partial class PseudoTokenStatusDTO
    {
        public PseudoTokenStatusType PseudoTokenStatus { get; set; }
        public string ContactToken { get; set; }
    }

    public partial class RequestContactDTO
    {
        public string ContactID { get; set; }
    }

    public partial class ContactTokenDTO
    {
        /// <summary>
        /// The ContactToken another user got in a PseudoTokenStatusDTO, given to AddContactAsync.
        /// </summary>
        public string ContactToken { get; set; }
    }

    public partial class ContactStatusDTO
    {
        public ContactStatusType ContactStatus { get; set; }
        public string ContactID { get; set; }
        public string PseudoName { get; set; }
    }

    public partial class SharingItemDTO
    {
        public string ItemId { get; set; }
        /// <summary>
        /// ContactIDs as found in the ContactDTOs of ListContactsAsync.
        /// </summary>
        public List<string> ListOfContactId { get; set; }
        public TableTypeDef TableType { get; set; }
        public string ZipId { get; set; }
    }

    public partial class ShareWithStatusDTO
    {
        public int NbOfSharingContact { get; set; }
    }

    /// <summary>
    /// A read token (container SAS URL) for a contact's picture.
    /// </summary>
    public partial class BlobPictureContactDTO
    {
        public string ContactID { get; set; }
        public string UrlToken { get; set; }
    }

    public enum PseudoTokenStatusType
    {
        Created = 0,
        Updated = 1,
    }

    public enum ContactStatusType
    {
        /// <summary>
        /// Zero, so a status field missing from the JSON reads as Unspecified.
        /// </summary>
        Unspecified = 0,
        Found = 1,
        Added = 2,
        Updated = 3,
        Deleted = 4,
        TokenNotFound = 5,
    }

    /// <summary>
    /// Numbered as sync_shared's TableTypeDef.
    /// </summary>
    public enum TableTypeDef
    {
        /// <summary>
        /// The numbers jump from table to table; change none without changing sync_shared's enum
        /// too.
        /// </summary>
        Note = 12,
        Card = 22,
        Flashcard = 32,
        FlashcardFolder = 33,
    }
}
