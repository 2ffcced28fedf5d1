/*
 * Resolves local file paths for page thumbnails, layer images, contact pictures and a cropped
 * calendar-event image. Most public getters delegate to one of three private helpers, which look
 * up the blob's sync record and then build the path with the file aggregation. Contact pictures go
 * through the contact service and contact aggregation instead. A path is normally returned only
 * when the record shows the blob as uploaded or downloaded. Lookup methods catch every exception
 * and return null, so null means both "not ready" and "failed".
 */
using DryIoc;
using main_shared.Aggregations;
using main_shared.Domain.Services;
using main_shared.Domains.Aggregations;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Services;
using System;
using System.Threading.Tasks;
using http_shared.Domain.Services;

namespace main_shared.Services
{
    public class SharedLocalImageService : ISharedLocalImageService
    {
        readonly private IContainer _containerService;
        readonly private IContactAggregation _contactAggregation;
        readonly private IFileSyncOperationService _fileSyncOperationService;
        readonly private IFileAggregation _fileAggregation;
        readonly private IContactService _contactService;
        /// <summary>
        /// The sync and contact services are resolved once here and reused by every call, while
        /// other services are resolved per call. Resolution errors in this constructor reach the
        /// caller, unlike the lookup methods, which all catch and return null.
        /// </summary>
        public SharedLocalImageService(IContainer containerService)
        {
            _containerService = containerService;
            _fileSyncOperationService = _containerService.Resolve<IFileSyncOperationService>();
            _contactService = _containerService.Resolve<IContactService>();
            _fileAggregation = new FileAggregation();
            _contactAggregation = new ContactAggregation();
        }

        /// <summary>
        /// Returns a path only when three checks pass: a sync record exists for the id, it is typed
        /// Thumbnail, and its cloud state is Uploaded or Downloaded. Any other state, a null id or
        /// any exception gives null. This helper calls GetAndUpdateByIdAsync, whereas the layer
        /// helper uses GetByIdAsync.
        /// </summary>
        async private Task<String> _GetImageFullPathForAPage(String blobimageid)
        {
            try
            {
                if (blobimageid == null)
                    return null;

                var fileSyncOperation = await _fileSyncOperationService.GetAndUpdateByIdAsync(blobimageid);

                if (fileSyncOperation != null && fileSyncOperation.BlobType == BlobImageType.Thumbnail)
                {
                    if ((fileSyncOperation.CloudOpType == CloudOperationType.Uploaded) ||
                        (fileSyncOperation.CloudOpType == CloudOperationType.Downloaded))
                    {
                        return _fileAggregation.GetImageFullPathInDocument(blobimageid, BlobImageType.Thumbnail);
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
     
        /// <summary>
        /// Builds the thumbnail path without consulting any sync record, so the returned path may
        /// point to a file that is not present yet. The synchronous result is wrapped with
        /// Task.FromResult to fit the async signature.
        /// </summary>
        async private Task<String> _GetLocalImageFullPathForAPage(String blobimageid)
        {
            try
            {
                if (blobimageid == null)
                    return null;

                return await Task.FromResult(_fileAggregation.GetImageFullPathInDocument(blobimageid, BlobImageType.Thumbnail));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Layer sync records and layer files share one key, which is the layer id prefixed with
        /// "L". For example, layer id "abc" is looked up as "Labc", and its path is built from
        /// "Labc" as a Layer blob. Both uses must keep the same prefix or the lookup and the path
        /// will disagree.
        /// </summary>
        async private Task<String> _GetLayerFullPathForAPage(String bloblayerid)
        {
            try
            {
                if (bloblayerid == null)
                    return null;

                var fileSyncOperation = await _fileSyncOperationService.GetByIdAsync("L" + bloblayerid);

                if (fileSyncOperation != null && fileSyncOperation.BlobType == BlobImageType.Layer)
                {
                    if ((fileSyncOperation.CloudOpType == CloudOperationType.Uploaded) ||
                        (fileSyncOperation.CloudOpType == CloudOperationType.Downloaded))
                    {
                        return _fileAggregation.GetImageFullPathInDocument("L" + bloblayerid, BlobImageType.Layer);
                    }
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The note, card, flash card, memo, calendar, shared and news image getters all route to
        /// the same sync-checked thumbnail helper and behave identically.
        /// </summary>
        async public Task<string> GetNotePageImagePath(string blobimageid)
        {
            return await _GetImageFullPathForAPage(blobimageid);
        }

        async public Task<string> GetNotePageLayerPath(string bloblayerid)
        {
            return await _GetLayerFullPathForAPage(bloblayerid);
        }

        async public Task<string> GetCardPageImagePath(string blobimageid)
        {
            return await _GetImageFullPathForAPage(blobimageid);
        }

        async public Task<string> GetCardPageLayerPath(string bloblayerid)
        {
            return await _GetLayerFullPathForAPage(bloblayerid);
        }

        async public Task<string> GetFlashCardPageImagePath(string blobimageid)
        {
            return await _GetImageFullPathForAPage(blobimageid);
        }

        async public Task<string> GetMemoPageImagePath(string blobimageid)
        {
            return await _GetImageFullPathForAPage(blobimageid);
        }

        async public Task<string> GetCalendarPageImagePath(string blobimageId)
        {
            return await _GetImageFullPathForAPage(blobimageId);
        }

        async public Task<string> GetSharedNotePageImagePath(string blobimageId)
        {
            return await _GetImageFullPathForAPage(blobimageId);
        }

        async public Task<string> GetSharedCardPageImagePath(string blobimageId)
        {
            return await _GetImageFullPathForAPage(blobimageId);
        }

        async public Task<string> GetSharedFlashCardPageImagePath(string blobimageId)
        {
            return await _GetImageFullPathForAPage(blobimageId);
        }

        /// <summary>
        /// Unlike the other shared flash card getter, this one skips the sync-state check and
        /// returns the path for the id as is.
        /// </summary>
        async public Task<string> GetSharedFlashCardPageImagePathForSession(string blobimageId)
        {
            return await _GetLocalImageFullPathForAPage(blobimageId);
        }

        async public Task<string> GetNewsThumbnailImagePath(string blobthumbnailid)
        {
            return await _GetImageFullPathForAPage(blobthumbnailid);
        }

        /// <summary>
        /// The account is resolved on each call, so the current user id is read at call time. The
        /// contact is fetched with the flag true, while GetContactPicturePath passes false. The
        /// picture path is built from the user id only after the same Thumbnail and
        /// Uploaded/Downloaded checks.
        /// </summary>
        async public Task<string> GetUserPictureImagePath()
        {
            try
            {
                IHttpClientAccount httpClientAccount = _containerService.Resolve<IHttpClientAccount>();

                var userId = httpClientAccount.UserID;

                var contact = await _contactService.GetByIdAsync(userId, true);

                if (contact != null && contact.BlobType == BlobImageType.Thumbnail)
                {
                    if ((contact.CloudOpType == CloudOperationType.Uploaded) ||
                        (contact.CloudOpType == CloudOperationType.Downloaded))
                    {
                        return _contactAggregation.GetPictureFullPathInContact(userId);
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Applies the same type and cloud-state checks as the user picture, but for an arbitrary
        /// contact id.
        /// </summary>
        async public Task<string> GetContactPicturePath(string contactId)
        {
            try
            {
                var contact = await _contactService.GetByIdAsync(contactId, false);

                if (contact != null && contact.BlobType == BlobImageType.Thumbnail)
                {
                    if ((contact.CloudOpType == CloudOperationType.Uploaded) ||
                        (contact.CloudOpType == CloudOperationType.Downloaded))
                    {
                        return _contactAggregation.GetPictureFullPathInContact(contactId);
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Follows the chain appointment, then its calendar page, then that page's thumbnail path.
        /// A missing appointment or page returns null.
        /// </summary>
        async public Task<string> GetSmartMarginEventImagePath(string appointmentid)
        {
            try
            {
                var appointmentService = _containerService.Resolve<IAppointmentService>();

                var appointment = await appointmentService.GetByIdAsync(appointmentid);

                if (appointment != null)
                {
                    var calendarPageService = _containerService.Resolve<ICalendarPageService>();

                    var calendarPage = await calendarPageService.GetByIdAsync(appointment.CalendarPageId);

                    if (calendarPage != null)
                    {
                        // The path comes from the sync-checked helper and can therefore be null.
                        // It is passed to CropImage as is, together with the appointment's Top,
                        // Left, Bottom and Right bounds, and the cropped result is returned.
                        var imageFullPath = await _GetImageFullPathForAPage(calendarPage.BlobImageId);
                        IImageAggregation imageAggregation = new ImageAggregation();
                        return imageAggregation.CropImage(
                                imageFullPath,
                                appointment.Top,
                                appointment.Left,
                                appointment.Bottom,
                                appointment.Right);
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
