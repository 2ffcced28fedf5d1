/*
 * Declares sharing with contacts, starting from a pseudo name for the user and an authorization
 * check. Invitation links can be requested, parsed for a pseudo name or used to add a contact. A
 * note, card, flashcard or flashcard folder can be shared with a sequence of oauth_shared OpenAPI
 * v3 ContactDTO, and contacts can be listed, renamed and deleted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedSharingToContactService
    {
        string UserPseudoName { get; set; }

        Task<Boolean> IsShareAuthorizedAsync();
        Task<string> RequestInvitationUrlLinkToShare();
        /// <summary>
        /// Synchronous, unlike the other link members, and returns the pseudo name read from the
        /// link as a string.
        /// </summary>
        string ParseInvitationLinkPseudoName(string urllink);
        /// <summary>
        /// Returns a ContactStatusType rather than a bool, so callers branch on the status value.
        /// </summary>
        Task<oauth_shared.Services.OpenAPI.v3.ContactStatusType> AddContactWithInvitationLink(string urllink, CancellationToken cancellationToken);
        Task<bool> ShareNoteToContactAsync(string noteId, IEnumerable<oauth_shared.Services.OpenAPI.v3.ContactDTO> contacts, CancellationToken cancellationToken);

        Task<bool> ShareCardToContactAsync(string cardId, IEnumerable<oauth_shared.Services.OpenAPI.v3.ContactDTO> contacts, CancellationToken cancellationToken);

        Task<bool> ShareFlashCardToContactAsync(string flashcardId, IEnumerable<oauth_shared.Services.OpenAPI.v3.ContactDTO> contacts, CancellationToken cancellationToken);
        Task<bool> ShareFlashcardFolderToContactAsync(string FlashCardFolderId, IEnumerable<oauth_shared.Services.OpenAPI.v3.ContactDTO> contacts, CancellationToken cancellationToken);

        Task<IEnumerable<oauth_shared.Services.OpenAPI.v3.ContactDTO>> ListOfContacts();

        Task<string> GetContactPseudoNameAsync(string contactId);
        Task<bool> UpdateContactPseudoNameAsync(string contactId, string pseudoname);
        Task<bool> DeleteSharingContact(string contactId);

    }
}
