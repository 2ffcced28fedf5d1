using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DryIoc;
using main_shared.Domains.Aggregations;
using oauth_shared.Domain.Services;
using oauth_shared.Services.OpenAPI.v3;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Services;
using sync_shared.Domain.Services.Blobs;

namespace main_shared.Aggregations
{
    /// <summary>
    /// Keeps the local contacts (the user's own record has IsUser set) in step with the contact
    /// server: pseudonyms, the contact list, and the pictures held in blob storage.
    /// </summary>
    public class ContactSynchroAggregation : IContactSynchroAggregation
    {
        /// <summary>
        /// Services are resolved from the container at each call rather than held, so every
        /// operation uses whatever registration the container has when it runs.
        /// </summary>
        private readonly IContainer _containerService;
        private readonly IContactAggregation _contactAggregation;

        public ContactSynchroAggregation(IContainer containerService)
        {
            _containerService = containerService;
            _contactAggregation = new ContactAggregation();
        }

        public async Task<bool> SetAndUploadUserPicture(string fullpath, string userId, CancellationToken token = default)
        {
            // The previous picture is removed before the copy, so when the copy or the upload
            // fails the user is left with no local picture.
            _contactAggregation.DeletePictureFromContact(userId);
            if (_contactAggregation.CopyPictureFromFolderToContact(fullpath, userId) == null)
            {
                return false;
            }
            // A write token is asked for only once the local copy exists.
            var blobToken = await _containerService.Resolve<IBlobPictureTokenService>().SetBlobPictureWriteTokenAsync();
            if (!blobToken.Success)
            {
                return false;
            }
            // The && means the picture operation is recorded only when the upload returned
            // Cloud_Ok.
            return await _contactAggregation.UploadBlobPictureFromContact(userId, blobToken.Item, token) == CloudErrorType.Cloud_Ok
                && await _SetPictureOperation(userId, true, CloudOperationType.Uploaded);
        }

        public async Task<bool> GetUserPseudoName(string userId, CancellationToken token = default)
        {
            var response = await _containerService.Resolve<IUserContactService>().GetPseudoNameAsync();
            // A missing or empty pseudonym counts as a failure, and nothing is stored.
            if (!response.Success || string.IsNullOrEmpty(response.Item?.PseudoName))
            {
                return false;
            }
            await _StoreContact(userId, response.Item.PseudoName, true);
            return true;
        }

        public async Task<bool> SetUserPseudoName(string pseudoname, string userId, CancellationToken token = default)
        {
            // The server is updated first, and the local record only after it accepts the name.
            var response = await _containerService.Resolve<IUserContactService>().AddOrUpdatePseudoAsync(new NewPseudoDTO() { PseudoName = pseudoname });
            if (!response.Success)
            {
                return false;
            }
            await _StoreContact(userId, pseudoname, true);
            return true;
        }

        /// <summary>
        /// The server list wins: its contacts are added or renamed locally, and local contacts it
        /// no longer holds are removed. The user's own record stays.
        /// </summary>
        public async Task<bool> UpdateContactListWithPseudoNameAsync(string userId, CancellationToken token = default)
        {
            // A null list returns false before anything is removed. An empty list removes every
            // local contact except the user's own.
            var contacts = (await _containerService.Resolve<IUserContactService>().ListContactsAsync())?.ToList();
            if (contacts == null)
            {
                return false;
            }
            var contactService = _containerService.Resolve<IContactService>();
            // The server list can hold the user's own id. It is skipped so that id is not stored
            // as an ordinary contact.
            foreach (var contact in contacts.Where(p => p.ContactID != userId))
            {
                await _StoreContact(contact.ContactID, contact.PseudoName, false);
            }
            // The full local list (0 to int.MaxValue) is copied into a list before any removal
            // starts.
            foreach (var local in contactService.ListOrderedByPseudo(0, int.MaxValue).ToList())
            {
                // Each local contact is checked against the whole server list, so the cost grows
                // as local × server.
                if (!local.IsUser && local.ContactId != userId && !contacts.Any(p => p.ContactID == local.ContactId))
                {
                    await contactService.RemoveAsync(local.ContactId);
                    _contactAggregation.DeletePictureFromContact(local.ContactId);
                }
            }
            return true;
        }

        public async Task<bool> GetContact(string contactid, CancellationToken token = default)
        {
            var response = await _containerService.Resolve<IUserContactService>().GetContactAsync(new RequestContactDTO() { ContactID = contactid });
            // An empty ContactID is treated as not found.
            if (!response.Success || string.IsNullOrEmpty(response.Item?.ContactID))
            {
                return false;
            }
            await _StoreContact(response.Item.ContactID, response.Item.PseudoName, false);
            return true;
        }

        public async Task<ContactStatusType> AddContactPseudoNameAndDownloadPicture(string linktoken, CancellationToken token = default)
        {
            var response = await _containerService.Resolve<IUserContactService>().AddContactAsync(new ContactTokenDTO() { ContactToken = linktoken });
            if (!response.Success || response.Item == null)
            {
                return ContactStatusType.Unspecified;
            }
            // The server status is returned even when no contact id came back. In that case
            // nothing is stored locally.
            if (!string.IsNullOrEmpty(response.Item.ContactID))
            {
                await _StoreContact(response.Item.ContactID, response.Item.PseudoName, false);
                // This downloads the pictures of every contact the server lists, not only the new
                // one.
                await DownloadBlobContactPicturesAsync(null, token);
            }
            return response.Item.ContactStatus;
        }

        public async Task<bool> UpdateContactPseudoName(string pseudoname, string contactid, CancellationToken token = default)
        {
            var response = await _containerService.Resolve<IUserContactService>().UpdateContactAsync(new ContactDTO() { ContactID = contactid, PseudoName = pseudoname });
            if (!response.Success)
            {
                return false;
            }
            // The local rename runs only after the server accepts it. True needs both steps.
            return await _containerService.Resolve<IContactService>().UpdatePseudonameAsync(contactid, pseudoname) != null;
        }

        public async Task<bool> DeleteContact(string contactid, CancellationToken token = default)
        {
            var response = await _containerService.Resolve<IUserContactService>().DeleteContactsAsync(new RequestContactDTO() { ContactID = contactid });
            if (!response.Success)
            {
                return false;
            }
            // The local record and picture are removed only after the server removal succeeds.
            await _containerService.Resolve<IContactService>().RemoveAsync(contactid);
            _contactAggregation.DeletePictureFromContact(contactid);
            return true;
        }

        /// <summary>
        /// Downloads the picture of every contact the server gives a read token for.
        /// </summary>
        public async Task<bool> DownloadBlobContactPicturesAsync(string userId, CancellationToken token = default)
        {
            var pictures = await _containerService.Resolve<IBlobContactService>().ListBlobContactPictureReadToken();
            if (pictures == null)
            {
                // A null list is a failure. An empty list gives true.
                return false;
            }
            bool allDone = true;
            foreach (var picture in pictures)
            {
                var blobToken = new sync_shared.Services.OpenAPI.v2.PictureTokenDTO() { UrlToken = picture.UrlToken };
                // The right side of &= is always evaluated, so every picture is tried even after
                // one fails. Any failure makes the result false.
                allDone &= await _contactAggregation.DownloadBlobPictureToContact(picture.ContactID, blobToken, token) == CloudErrorType.Cloud_Ok
                    && await _SetPictureOperation(picture.ContactID, false, CloudOperationType.Downloaded);
            }
            return allDone;
        }

        public async Task<bool> DownloadBlobUserPictureAsync(string userId, CancellationToken token)
        {
            var blobToken = await _containerService.Resolve<IBlobPictureTokenService>().GetBlobPictureReadTokenAsync();
            if (!blobToken.Success)
            {
                return false;
            }
            return await _contactAggregation.DownloadBlobPictureToContact(userId, blobToken.Item, token) == CloudErrorType.Cloud_Ok
                && await _SetPictureOperation(userId, true, CloudOperationType.Downloaded);
        }

        /// <summary>
        /// Records on the contact (added when missing) that its picture is held locally, as the
        /// picture reads of the local image service require: a thumbnail, uploaded or downloaded.
        /// </summary>
        private async Task<bool> _SetPictureOperation(string contactid, bool isuser, CloudOperationType cloudOp)
        {
            var contactService = _containerService.Resolve<IContactService>();
            if (await contactService.GetByIdAsync(contactid, isuser) == null)
            {
                // A contact that does not exist yet is added with no pseudonym.
                return await contactService.AddAsync(contactid, null, isuser, cloudOp, BlobImageType.Thumbnail, 0) != null;
            }
            // This also resets the error to Cloud_Ok.
            return await contactService.UpdateOperationAsync(contactid, cloudOp, 0, CloudErrorType.Cloud_Ok, null) != null;
        }

        private async Task _StoreContact(string contactid, string pseudoname, bool isuser)
        {
            var contactService = _containerService.Resolve<IContactService>();
            if (await contactService.GetByIdAsync(contactid, isuser) == null)
            {
                // New contacts start with no cloud operation. Existing contacts keep theirs, and
                // only the pseudonym changes.
                await contactService.AddAsync(contactid, pseudoname, isuser, CloudOperationType.None, BlobImageType.Thumbnail, 0);
            }
            else
            {
                await contactService.UpdatePseudonameAsync(contactid, pseudoname);
            }
        }
    }
}
