/*
 * Keeps one JPEG per contact in a "contact" folder under the user's Documents folder, named from
 * the contact id, and moves it between that folder, other local files and Azure Blob Storage. The
 * methods share no state: each one rebuilds the same path itself, and most create the folder on
 * the way, so they can be called in any order. No method lets an exception escape; each catches it
 * and returns null, false or a CloudErrorType value instead. Downloads read a blob URL from a
 * PictureTokenDTO, while uploads treat the token's URL as a container and its Filename as the blob
 * name.
 */
using Azure.Storage.Blobs;
using main_shared.Domains.Aggregations;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Azure.Storage.Blobs.Specialized;
using sync_shared;
using sync_shared.Services.OpenAPI.v2;
using sync_shared.Domain.Models.Attributes;

namespace main_shared.Aggregations
{
    public class ContactAggregation : IContactAggregation
    {
        #region Public Methods
        /// <summary>
        /// Copies an existing file at fullpath into the contact folder as the contact's picture and
        /// returns the new path. It returns null when the source file is missing or the copy
        /// throws.
        /// </summary>
        public string CopyPictureFromFolderToContact(string fullpath, string contactid)
        {
            try
            {
                // The copy is always named "<contactid>.jpg", the name every other method looks for.
                var filename = contactid + ".jpg";

                var docpath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "contact");
                System.IO.Directory.CreateDirectory(docpath);

                var ContactPicturePath = System.IO.Path.Combine(docpath, filename);

                if (File.Exists(fullpath))
                {
                    // File.Copy is called without overwrite, so it throws when the contact already
                    // has a picture and the catch returns null. A caller replacing a picture can
                    // call DeletePictureFromContact first.
                    File.Copy(fullpath, ContactPicturePath);
                    return ContactPicturePath;
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Looks for "DefautAvatar.jpg" directly in the Documents folder, not in the contact
        /// folder, and returns its path or null. Unlike the contact methods, it creates no folder.
        /// </summary>
        public string GetDefaultUserPictureFullPath()
        {
            try
            {
                var filename = "DefautAvatar.jpg";

                var docpath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), filename);
                if (File.Exists(docpath))
                {
                    return docpath;
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the picture path only when the file is present, otherwise null. For contactid
        /// "42" the path ends in contact/42.jpg.
        /// </summary>
        public string GetPictureFullPathInContact(string contactid)
        {
            try
            {
                var ext = "jpg";
                var filename = contactid + "." + ext;

                var docpath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "contact");
                // CreateDirectory does nothing when the folder already exists, so calling it on
                // every lookup is harmless.
                System.IO.Directory.CreateDirectory(docpath);

                var ContactPicturePath = System.IO.Path.Combine(docpath, filename);

                if (File.Exists(ContactPicturePath))
                {
                    return ContactPicturePath;
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns false both when the picture is absent and when building the path or checking for
        /// the file throws.
        /// </summary>
        public bool IsPictureExistsInContact(string contactid)
        {
            try
            {
                var ext = "jpg";
                var filename = contactid + "." + ext;

                var docpath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "contact");
                System.IO.Directory.CreateDirectory(docpath);

                var ContactPicturePath = System.IO.Path.Combine(docpath, filename);

                return File.Exists(ContactPicturePath);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when a picture was found and deleted. A false result means either
        /// there was no picture or the delete threw, and the caller cannot tell which.
        /// </summary>
        public bool DeletePictureFromContact(string contactid)
        {
            try
            {
                var ext = "jpg";
                var filename = contactid + "." + ext;

                var docpath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "contact");
                System.IO.Directory.CreateDirectory(docpath);

                var ContactPicturePath = System.IO.Path.Combine(docpath, filename);

                if (File.Exists(ContactPicturePath))
                {
                    File.Delete(ContactPicturePath);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Results: a null token gives Cloud_NotFound, an empty URL gives Cloud_Exception, the
        /// marker "blobnull" gives Cloud_NotFound, a missing blob gives Cloud_Exception, success
        /// gives Cloud_Ok, and any thrown exception gives Cloud_Exception.
        /// </summary>
        public async Task<CloudErrorType> DownloadBlobPictureToContact(string contactid, PictureTokenDTO blobToken, CancellationToken token)
        {
            try
            {
                if (blobToken == null)
                {
                    return CloudErrorType.Cloud_NotFound;
                }

                if (string.IsNullOrEmpty(blobToken.UrlToken))
                {
                    return CloudErrorType.Cloud_Exception;
                }

                // A URL equal to "blobnull" means the server holds no picture, so the method stops
                // before any network call.
                if (blobToken.UrlToken.CompareTo("blobnull") == 0)
                {
                    return CloudErrorType.Cloud_NotFound;
                }

                var ext = "jpg";
                var filename = contactid + "." + ext;

                var docpath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "contact");
                System.IO.Directory.CreateDirectory(docpath);

                var PicturePath = System.IO.Path.Combine(docpath, filename);

                // UrlToken is used as the complete blob address, with no separate credential
                // passed to the client.
                var blob = new Uri(blobToken.UrlToken);
                var blobClient = new BlobClient(blob);

                if (!await blobClient.ExistsAsync(token))
                {
                    return CloudErrorType.Cloud_Exception;
                }
                // The blob is downloaded beside the picture first, so the local picture is only
                // replaced once the download has completed.
                var TempPath = PicturePath + ".tmp";
                await blobClient.DownloadToAsync(TempPath, token);
                // The File.Move overload used here does not overwrite an existing target, so the
                // old picture is deleted before the rename.
                if (File.Exists(PicturePath))
                {
                    File.Delete(PicturePath);
                }
                File.Move(TempPath, PicturePath);
                return CloudErrorType.Cloud_Ok;
            }
            catch (Exception ex)
            {
                return CloudErrorType.Cloud_Exception;
            }
        }

        /// <summary>
        /// Results: no local picture gives Cloud_Locked, success gives Cloud_Ok, and any exception,
        /// including one from a null blobToken, gives Cloud_Error.
        /// </summary>
        public async Task<CloudErrorType> UploadBlobPictureFromContact(string contactid, PictureTokenDTO blobToken, CancellationToken token)
        {
            try
            {
                var ext = "jpg";
                var filename = contactid + "." + ext;

                var docpath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "contact");
                System.IO.Directory.CreateDirectory(docpath);

                var ContactPicturePath = System.IO.Path.Combine(docpath, filename);
                if (File.Exists(ContactPicturePath))
                {
                    // Here UrlToken addresses a container, not a single blob as in the download,
                    // and Filename names the blob inside it.
                    var container = new BlobContainerClient(new Uri(blobToken.UrlToken));
                    var blob = container.GetBlobClient(blobToken.Filename);
                    // overwrite: true replaces an existing blob of the same name instead of
                    // failing.
                    await blob.UploadAsync(ContactPicturePath, overwrite: true, token);
                    return CloudErrorType.Cloud_Ok;
                }
                return CloudErrorType.Cloud_Locked;
            }
            catch (Exception ex)
            {
                return CloudErrorType.Cloud_Error;
            }
        }

        #endregion

    }

}
