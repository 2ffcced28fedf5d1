/*
 * Manages image, corpus and sharing-archive files kept under the user's Documents folder, and
 * moves them to and from Azure Blob Storage through URL tokens. Images sit directly in Documents
 * as <id>.jpg or <id>.png, corpus files as corpus/<id>.ind, outgoing shares are assembled in
 * exportzip and incoming ones land in importzip/zip<id>. For export, exportzip is emptied, filled
 * with a JSON file and images, packed into zip<id>.zip and uploaded. For import, the JSON or zip
 * is downloaded into importzip/zip<id>, its images are moved or extracted into Documents, and the
 * JSON is parsed back into sharing objects. Nearly every method catches exceptions and reports
 * failure as null, false or a CloudErrorType.
 */
using main_shared.Domains.Aggregations;
using main_shared.Domain.Models.Sharing;
using Newtonsoft.Json;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Azure.Storage;
using Azure.Storage.Blobs;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Services.OpenAPI.v2;
namespace main_shared.Aggregations
{
    /// <summary>
    /// Holds no fields, so each call recomputes its paths from Environment.GetFolderPath and
    /// depends only on its arguments and the files on disk.
    /// </summary>
    public class FileAggregation: IFileAggregation
    {

        // Copy image in document
        public string CopyImageFromCacheToDocument(string fullpath, string newblobid, BlobImageType blobtype = BlobImageType.ImageJpg)
        {
            // The output extension comes from the source path when the path has a dot, and from
            // blobtype only otherwise, so blobtype mainly decides whether a PNG source is
            // re-encoded. Examples: cache/a.png with ImageJpg is decoded and written as
            // Documents/<newblobid>.jpg. cache/a.png with ImagePng is copied to <newblobid>.png.
            // cache/a.jpeg becomes <newblobid>.jpg. cache/a.jpg with ImagePng is still copied as
            // <newblobid>.jpg.
            try
            {
                string extension = "jpg";
                if (blobtype == BlobImageType.ImagePng)
                {
                    extension = "png";
                }                    
                // Splitting the whole path on '.' takes the text after the last dot as the
                // extension; a path with no dot keeps the extension chosen from blobtype.
                string[] splittext = fullpath.Split('.');
                if (splittext.Count()>1)
                {
                    extension = splittext[splittext.Count()-1];
                }
                // Normalises jpeg to jpg so the result carries the same suffix that the lookups in
                // this class build from BlobImageType.
                if (extension == "jpeg")
                {
                    extension = "jpg";
                }

                // Only a PNG source with a JPEG target is re-encoded; every other combination is a
                // plain byte copy that keeps the detected extension.
                if (extension == "png" && blobtype == BlobImageType.ImageJpg)
                {
                    // convert to jpeg 
                    string ConvertBlobId = newblobid + ".jpg";
                    string newpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), ConvertBlobId);
                    if (File.Exists(fullpath))
                    {
                        // Re-encodes at quality 100 into a new JPEG; any exception during decode,
                        // encode or write falls to the catch and yields null.
                        SKData data = SKBitmap.Decode(fullpath).Encode(SKEncodedImageFormat.Jpeg, 100);
                        File.WriteAllBytes(newpath, data.ToArray());
                        return newpath;
                    }
                    else
                    {
                        // A missing source and a thrown exception both produce null.
                        return null;
                    }
                }
                else
                {
                    // just copy file
                    string blobfilename = newblobid + "." + extension;
                    string newpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), blobfilename);
                    if (File.Exists(fullpath))
                    {
                        // File.Copy without overwrite throws when <newblobid>.<ext> already exists
                        // in Documents, and the catch then returns null instead of a path.
                        File.Copy(fullpath, newpath);
                        return newpath;
                    }
                    else
                    {
                        return null;
                    }
                }                   
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        // Copy image in document
        public string CopyImageFromRessourceToDocument(byte[] streamInput, string newblobid)
        {
            // Decodes raw image bytes in any format SkiaSharp can read and writes a quality-100
            // JPEG named <newblobid>.jpg in Documents. File.WriteAllBytes replaces an existing
            // file of that name. Any exception returns null.
            try
            {
                string blobfilename = newblobid + ".jpg"; ;
                string newpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), blobfilename);
                SKData data = SKBitmap.Decode(streamInput).Encode(SKEncodedImageFormat.Jpeg, 100);
                File.WriteAllBytes(newpath, data.ToArray());
                return newpath;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        // Copy image in document and delete the previous one
        public string CopyImageFromDocumentToDocumentAndDeleteOldImage(string blobid, string newblobid, BlobImageType blobtype = BlobImageType.ImageJpg)
        {
            // Renames an image within Documents by copy-then-delete, so <blobid>.<ext> becomes
            // <newblobid>.<ext>; the extension comes only from blobtype. If the copy throws, for
            // instance because the target exists, the old file stays and null is returned. If the
            // delete throws after a successful copy, both files exist and null is still returned.
            try
            {
                string extension = "jpg";
                if (blobtype == BlobImageType.ImagePng)
                {
                    extension = "png";
                }
                string blobfilename = newblobid + "." + extension;
                string documentdirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string newpath = Path.Combine(documentdirectory, blobfilename);
                string oldblobfilename = blobid + "." + extension;
                string oldpath = Path.Combine(documentdirectory, oldblobfilename);
                if (File.Exists(oldpath))
                {
                    File.Copy(oldpath, newpath);
                    File.Delete(oldpath);
                    return newpath;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        // Copy image in document
        public string CopyImageFromDocumentToDocument(string blobid, string newblobid, BlobImageType blobtype = BlobImageType.ImageJpg)
        {
            // Uses the same naming as the move variant but leaves the source in place. The copy
            // does not overwrite, so an existing <newblobid>.<ext> makes the call return null.
            try
            {
                string extension = "jpg";
                if (blobtype == BlobImageType.ImagePng)
                {
                    extension = "png";
                }
                string blobfilename = newblobid + "." + extension;
                string documentdirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string newpath = Path.Combine(documentdirectory, blobfilename);
                string oldblobfilename = blobid + "." + extension;
                string oldpath = Path.Combine(documentdirectory, oldblobfilename);
                if (File.Exists(oldpath))
                {
                    File.Copy(oldpath, newpath);
                    return newpath;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Empties exportzip before a new export is assembled, because SaveExportZipInFolder packs
        /// every file found there. Only top-level files are deleted and subfolders remain. There is
        /// no try/catch here, so a file that cannot be deleted throws to the caller.
        /// </summary>
        public void CleanExportZipFolder()
        {
            string exportZipFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),"exportzip");
            // Creating the folder first keeps EnumerateFiles from failing on a first run;
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(exportZipFolder);
            IEnumerable<string> fileList = Directory.EnumerateFiles(exportZipFolder);
            if (fileList != null && fileList.Count() > 0)
            {
                foreach (var file in fileList)
                {
                    File.Delete(file);
                }
            }
        }

        // Copy image in document to zip export folder with new image name but not a copy to document 
        public string CopyImageFromDocumentToZipExportFolderWithNewId(string blobid, string newId, BlobImageType blobtype = BlobImageType.ImageJpg)
        {
            // Copies Documents/<blobid>.<ext> into exportzip under the name <newId>.<ext>, so an
            // export can rename images without touching Documents. Overwrite is enabled, so
            // repeated calls with the same newId replace the earlier copy. Example: blobid a1,
            // newId b2 and ImagePng give Documents/exportzip/b2.png.
            try
            {
                string extension = "jpg";
                if (blobtype == BlobImageType.ImagePng)
                {
                    extension = "png";
                }
                string oldblobfilename = blobid + "." + extension;
                string newblobfilename = newId + "." + extension;
                string documentdirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string exportzipfolder = Path.Combine(documentdirectory, "exportzip");
                string newpath = Path.Combine(documentdirectory, "exportzip", newblobfilename);
                // Ensures exportzip exists before the copy, since File.Copy does not create the
                // destination directory.
                Directory.CreateDirectory(exportzipfolder);
                string oldpath = Path.Combine(documentdirectory, oldblobfilename);
                if (File.Exists(oldpath))
                {
                    File.Copy(oldpath, newpath,true);
                    return newpath;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        // Copy image in document to zip export folder 
        public string CopyImageFromDocumentToZipExportFolder(string blobid, BlobImageType blobtype = BlobImageType.ImageJpg)
        {
            // Works like the renaming variant but keeps the file name, so the exported image
            // carries its existing blob id; overwrite is again enabled.
            try
            {
                string extension = "jpg";
                if (blobtype == BlobImageType.ImagePng)
                {
                    extension = "png";
                }
                string blobfilename = blobid + "." + extension;
                string documentdirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string exportzipfolder = Path.Combine(documentdirectory, "exportzip");
                string newpath = Path.Combine(documentdirectory, "exportzip", blobfilename);
                Directory.CreateDirectory(exportzipfolder);
                string oldpath = Path.Combine(documentdirectory, blobfilename);
                if (File.Exists(oldpath))
                {
                    File.Copy(oldpath, newpath,true);
                    return newpath;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                return null;
            }
        }




        // Get Image full path from document folder
        public string GetImageFullPathInDocument(string blobid, BlobImageType blobtype = BlobImageType.ImageJpg)
        {
            // Returns the full path only when the file is present, so a non-null result doubles as
            // an existence check; the extension comes only from blobtype.
            try
            {
                string extension = "jpg";
                if (blobtype == BlobImageType.ImagePng)
                {
                    extension = "png";
                }
                string blobfilename = blobid + "." + extension;
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), blobfilename);
                if (File.Exists(path))
                {
                    return path;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        // Check if blobid exists in Document Folder
        public bool IsFileExistsInDocumentAndIsNotEmpty(string blobid, BlobImageType blobtype = BlobImageType.ImageJpg)
        {
            // A zero-length file counts as absent here, which separates a written image from an
            // empty file left on disk; IsFileExistsInDocument below accepts any size.
            try
            {
                string extension = "jpg";
                if (blobtype == BlobImageType.ImagePng)
                {
                    extension = "png";
                }
                string blobfilename = blobid + "." + extension;
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), blobfilename);
                if (File.Exists(path))
                {
                    // Check file size 
                    FileInfo infofile = new System.IO.FileInfo(path);
                    if (infofile.Length > 0)
                    {
                        // File ok
                        return true;
                    }
                    else
                    {
                        // Error in file , wrong size
                        return false;
                    }
                    
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool IsFileExistsInDocument(string blobid, BlobImageType blobtype = BlobImageType.ImageJpg)
        {
            // Plain existence test with no size check; any exception maps to false.
            try
            {
                string extension = "jpg";
                if (blobtype == BlobImageType.ImagePng)
                {
                    extension = "png";
                }
                string blobfilename = blobid + "." + extension;
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), blobfilename);
                if (File.Exists(path))
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                return false;
            }
        }



        // Check if blobid exists in Document Folder and delete it
        public bool DeleteFileFromDocument(string blobid, BlobImageType blobtype = BlobImageType.ImageJpg)
        {
            // Returns true only when a file was found and deleted; false covers both a missing
            // file and a failed delete.
            try
            {
                string extension = "jpg";
                if (blobtype == BlobImageType.ImagePng)
                {
                    extension = "png";
                }
                string blobfilename = blobid + "." + extension;
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), blobfilename);
                if (File.Exists(path))
                {
                    // File exists
                    File.Delete(path);
                    return true;
                    
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                return false;
            }
        }



        // Download blob to Document from BlobToken
        public async Task<CloudErrorType> DownloadBlobFileToDocument(BlobTokenDTO blobToken, BlobImageType blobtype, CancellationToken token)
        {
            // Validates the token, removes any old local copy, then downloads <Id>.<ext> from the
            // container addressed by UrlToken. A null token or the literal "blobnull" yields
            // ErrorNoTokenReturn. An empty URL yields ErrorServerTokenProblem, and so does any
            // exception, including cancellation.
            try
            {
                if (blobToken == null)
                {
                    return CloudErrorType.ErrorNoTokenReturn;
                }

                if (string.IsNullOrEmpty(blobToken.UrlToken))
                {
                    return CloudErrorType.ErrorServerTokenProblem;
                }

                // A UrlToken equal to "blobnull" is handled the same way as a null token.
                if (blobToken.UrlToken.CompareTo("blobnull") == 0)
                {
                    return CloudErrorType.ErrorNoTokenReturn;
                }
                              
                // Delete file if exit
                string extension = "jpg";
                if (blobtype == BlobImageType.ImagePng)
                {
                    extension = "png";
                }
                    
                string blobfilename = blobToken.Id + "." + extension;
                string documentdirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string PicturePath = Path.Combine(documentdirectory, blobfilename);
                // PNG downloads are saved under an L prefix while the blob name stays <Id>.png:
                // for Id 42 the blob 42.png is written to Documents/L42.png. The lookup and upload
                // methods in this class build the name without that prefix.
                if (blobtype == BlobImageType.ImagePng)
                {
                    PicturePath = Path.Combine(documentdirectory, "L" + blobfilename);
                }

                // The earlier local file is removed before downloading, so after a failed transfer
                // the previous image is gone rather than kept.
                if (File.Exists(PicturePath))
                {
                    File.Delete(PicturePath);
                }

                // The URL is used as a container address with default client options, and
                // GetBlobClient appends the blob name to it.
                BlobContainerClient blobcontainerclient = new BlobContainerClient(new Uri(blobToken.UrlToken), null);
                BlobClient blobclient = blobcontainerclient.GetBlobClient(blobfilename);
                await blobclient.DownloadToAsync(PicturePath, token);

                return CloudErrorType.Ok;
            } catch (Exception ex)
            {
                return CloudErrorType.ErrorServerTokenProblem;
            }
            
        }

        // Upload blob from Document to Blob with BlobToken
        public async Task<CloudErrorType> UploadBlobFileFromDocument(BlobTokenDTO blobToken, BlobImageType blobtype, CancellationToken token)
        {
            // Uploads Documents/<Id>.<ext> to the blob of the same name in the container from
            // UrlToken. Unlike the download, the token is not checked first, so a null blobToken
            // or an unusable URL raises an exception that becomes ErrorUploadProblem. A missing
            // local file gives ErrorFileNotExit.
            try
            {
                // File to upload 
                string extension = "jpg";
                if (blobtype == BlobImageType.ImagePng)
                {
                    extension = "png";
                }
                string blobfilename = blobToken.Id + "." + extension;
                string documentdirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string filepath = Path.Combine(documentdirectory, blobfilename);

                if (File.Exists(filepath))
                {
                    BlobContainerClient blobcontainerclient = new BlobContainerClient(new Uri(blobToken.UrlToken), null);
                    BlobClient blobclient = blobcontainerclient.GetBlobClient(blobfilename);
                    // The true argument allows overwrite, so re-uploading the same Id replaces the
                    // blob instead of failing.
                    await blobclient.UploadAsync(filepath,true,token);

                    return CloudErrorType.Ok;
                }
                else
                {
                    // no file to upload 
                    return CloudErrorType.ErrorFileNotExit;
                }

            }
            catch (Exception ex)
            {
                return CloudErrorType.ErrorUploadProblem;
            }

        }


        // Upload zip file to Cloud

        // Upload blob from Document to Blob with BlobToken
        public async Task<CloudErrorType> UploadZipFileFromDocument(string zipNameId, BlobTokenDTO blobToken, CancellationToken token)
        {
            // Uploads exportzip/zip<zipNameId>.zip, the archive that SaveExportZipInFolder leaves
            // there, under the same blob name. A missing archive returns ErrorFileNotExit and any
            // exception returns ErrorUploadProblem.
            try
            {
                // File to upload 
                string fileName = "zip" + zipNameId + ".zip";
                string documentpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "exportzip", fileName);

                if (File.Exists(documentpath))
                {
                    BlobContainerClient blobcontainerclient = new BlobContainerClient(new Uri(blobToken.UrlToken), null);
                    BlobClient blobclient = blobcontainerclient.GetBlobClient(fileName);
                    await blobclient.UploadAsync(documentpath, true, token);

                    return CloudErrorType.Ok;
                }
                else
                {
                    // no file to upload 
                    return CloudErrorType.ErrorFileNotExit;
                }

            }
            catch (Exception ex)
            {
                return CloudErrorType.ErrorUploadProblem;
            }

        }

        // Upload blob from Document to Blob with BlobToken
        public async Task<CloudErrorType> UploadJsonZipFileFromDocument(string zipNameId, BlobTokenDTO blobToken, CancellationToken token)
        {
            // Counterpart for the JSON written by SaveJsonZipInFolder: uploads
            // exportzip/zip<zipNameId>.json with overwrite and the same result codes.
            try
            {
                // File to upload 
                string fileName = "zip" + zipNameId + ".json";
                string documentpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "exportzip", fileName);

                if (File.Exists(documentpath))
                {
                    BlobContainerClient blobcontainerclient = new BlobContainerClient(new Uri(blobToken.UrlToken), null);
                    BlobClient blobclient = blobcontainerclient.GetBlobClient(fileName);
                    await blobclient.UploadAsync(documentpath, true, token);

                    return CloudErrorType.Ok;
                }
                else
                {
                    // no file to upload 
                    return CloudErrorType.ErrorFileNotExit;
                }

            }
            catch (Exception ex)
            {
                return CloudErrorType.ErrorUploadProblem;
            }

        }


        // Download blob from Blob to Document with BlobToken
        public async Task<CloudErrorType> DownloadZipFileAndExtractToDocument(SharingZipDTO sharingZipDTO, string urlToken, CancellationToken token)
        {
            // Downloads zip<ZipId>.zip into importzip/zip<ZipId>/ and extracts its entries
            // relative to Documents, not relative to the import folder. An empty ZipId or
            // "blobnull" gives ErrorNoTokenReturn. An empty URL, a missing blob or any exception,
            // including a null sharingZipDTO, gives ErrorServerTokenProblem.
            try
            {
                if (string.IsNullOrEmpty(sharingZipDTO.ZipId))
                {
                    return CloudErrorType.ErrorNoTokenReturn;
                }

                if (string.IsNullOrEmpty(urlToken))
                {
                    return CloudErrorType.ErrorServerTokenProblem;
                }

                if (urlToken.CompareTo("blobnull") == 0)
                {
                    return CloudErrorType.ErrorNoTokenReturn;
                }

                // File to download 
                string fileName = "zip" + sharingZipDTO.ZipId + ".zip";
                string documentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string documentImportDirectory = Path.Combine(documentDirectory, "importzip");

                string documentImportJsonDirectory = Path.Combine(documentDirectory, "importzip", "zip" + sharingZipDTO.ZipId);
                string zipPath = Path.Combine(documentDirectory, "importzip", "zip" + sharingZipDTO.ZipId, fileName);

                // Creates importzip and its per-share subfolder so that zipPath has an existing
                // parent before the download writes to it.
                Directory.CreateDirectory(documentImportDirectory);
                Directory.CreateDirectory(documentImportJsonDirectory);

                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }
           
                BlobContainerClient blobcontainerclient = new BlobContainerClient(new Uri(urlToken), null);
                BlobClient blobclient = blobcontainerclient.GetBlobClient(fileName);
                // Checking existence first turns an absent blob into ErrorServerTokenProblem
                // without attempting the transfer.
                bool bexists = await blobclient.ExistsAsync(token);
                if (!bexists)
                {
                    return CloudErrorType.ErrorServerTokenProblem;
                }
                var result = await blobclient.DownloadToAsync(zipPath, token);
                // When the response reports an error or the file is absent, extraction is skipped
                // and the method still returns Ok.
                if (!result.IsError && File.Exists(zipPath))
                {
                    ZipArchive archive = ZipFile.OpenRead(zipPath);
                    // An empty Documents path falls back to the current directory. The trailing
                    // separator makes the prefix test below match whole folder names, so with base
                    // /home/u/Documents/ the path /home/u/Documents2/x does not pass.
                    string baseFullPath = Path.GetFullPath(string.IsNullOrEmpty(documentDirectory) ? "." : documentDirectory);
                    if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    {
                        baseFullPath += Path.DirectorySeparatorChar;
                    }
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Each entry name is resolved to an absolute path, and entries that land
                        // outside Documents are skipped. Example: with base /home/u/Documents/,
                        // entry a.jpg resolves to /home/u/Documents/a.jpg and is extracted, while
                        // ../a.jpg resolves to /home/u/a.jpg and is ignored.
                        string extfilepath = Path.GetFullPath(Path.Combine(baseFullPath, entry.FullName));
                        if (!extfilepath.StartsWith(baseFullPath, StringComparison.Ordinal))
                        {
                            continue;
                        }
                        // Existing files of the same name in Documents are overwritten by the
                        // extracted entry.
                        entry.ExtractToFile(extfilepath,true);
                    }
                }
                
                return CloudErrorType.Ok;

            }
            catch (Exception ex)
            {
                return CloudErrorType.ErrorServerTokenProblem;
            }

        }

        /// <summary>
        /// Reports whether importzip/zip&lt;zipId&gt;/zip&lt;zipId&gt;.json is present. It also
        /// creates that folder when it is missing, so the check can leave an empty directory
        /// behind.
        /// </summary>
        public bool IsJsonZipExistsInImportFolder(string zipId)
        {
            try
            {
                string fileName = "zip" + zipId + ".json";

                string documentImportJsonDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "importzip", "zip" + zipId);
                Directory.CreateDirectory(documentImportJsonDirectory);
                return File.Exists(Path.Combine(documentImportJsonDirectory,fileName));
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the whole importzip/zip&lt;zipId&gt; folder with all its contents. An absent
        /// folder also counts as success, and only an exception returns false.
        /// </summary>
        public bool CleanShareZipFolder(string zipId)
        {
            try
            {
                string documentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string documentImportJsonDirectory = Path.Combine(documentDirectory, "importzip", "zip" + zipId);
                if (Directory.Exists(documentImportJsonDirectory))
                {
                    Directory.Delete(documentImportJsonDirectory,true);
                    return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        // Download blob from Blob to Document with BlobToken
        public async Task<CloudErrorType> DownloadJsonZipFileToDocument(SharingZipDTO sharingZipDTO, string urlToken, CancellationToken token = default)
        {
            // Downloads zip<ZipId>.json into importzip/zip<ZipId>/ with the same validation and
            // result codes as the zip download. It then moves every top-level .jpg in that folder
            // into Documents.
            try
            {
                if (string.IsNullOrEmpty(sharingZipDTO.ZipId))
                {
                    return CloudErrorType.ErrorNoTokenReturn;
                }

                if (string.IsNullOrEmpty(urlToken))
                {
                    return CloudErrorType.ErrorServerTokenProblem;
                }

                if (urlToken.CompareTo("blobnull") == 0)
                {
                    return CloudErrorType.ErrorNoTokenReturn;
                }

                // File to download 
                string fileName = "zip" + sharingZipDTO.ZipId + ".json";
                string documentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string documentImportDirectory = Path.Combine(documentDirectory, "importzip");

                string zipFolderDestination = Path.Combine(documentDirectory, "importzip", "zip" + sharingZipDTO.ZipId);
                string jsonPath = Path.Combine(documentDirectory, "importzip", "zip" + sharingZipDTO.ZipId, fileName);

                Directory.CreateDirectory(documentImportDirectory);
                Directory.CreateDirectory(zipFolderDestination);
            
                // Removing a previous JSON first means the later File.Exists check cannot be
                // satisfied by a file from an earlier download.
                if (File.Exists(jsonPath))
                {
                    File.Delete(jsonPath);
                }
              
                BlobContainerClient blobcontainerclient = new BlobContainerClient(new Uri(urlToken), null);
                BlobClient blobclient = blobcontainerclient.GetBlobClient(fileName);
                bool bexists = await blobclient.ExistsAsync(token);
                if (!bexists)
                {
                    return CloudErrorType.ErrorServerTokenProblem;
                }
                var result = await blobclient.DownloadToAsync(jsonPath, token);
                if (!result.IsError && File.Exists(jsonPath) )
                {
                    // We have to share image , jpg image inside the json file 
                    // All jpg image in the zip folder need to copy in the ocument folder
                    // After , We will have a cache of image in document folder 
                    // After, we wille save in file when the choice will be finally validate otherwise we will clean certaine files
                    IEnumerable<string> files = Directory.EnumerateFiles(zipFolderDestination, "*.jpg", SearchOption.TopDirectoryOnly);
                    foreach (var file in files)
                    {
                        // The copy does not overwrite, so an image already in Documents under the
                        // same name throws. The remaining files are then left unmoved and the call
                        // returns ErrorServerTokenProblem. Each file is deleted only after its own
                        // copy succeeds.
                        File.Copy(file, Path.Combine(documentDirectory, Path.GetFileName(file)));
                        File.Delete(file);
                    }

                }

                return CloudErrorType.Ok;

            }
            catch (Exception ex)
            {
                return CloudErrorType.ErrorServerTokenProblem;
            }

        }

        /// <summary>
        /// Collects the BlobImageId of each page in the imported JSON for the given table type.
        /// Card, note and flashcard files contribute one page list. A flashcard folder concatenates
        /// the pages of all its flashcards in order, keeping duplicates. Other table types, an
        /// absent or empty file, and a parse error all give an empty list.
        /// </summary>
        public async Task<List<string>> GetBlobImageIdListFromJsonZipFileInDocument(string zipId, TableTypeDef tableType, CancellationToken token = default)
        {
            List<string> blobImageIdList = new List<string>();
            try
            {
                string fileName = "zip" + zipId + ".json";
                string documentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string documentImportDirectory = Path.Combine(documentDirectory, "importzip");

                string documentJsonDirectory = Path.Combine(documentDirectory, "importzip", "zip" + zipId);
                string jsonPath = Path.Combine(documentDirectory, "importzip", "zip" + zipId, fileName);

                if (File.Exists(jsonPath))
                {
                    var jsonstring = File.ReadAllText(jsonPath);
                    if (string.IsNullOrEmpty(jsonstring))
                    {
                        return blobImageIdList;
                    }

                    switch (tableType)
                    {
                        case TableTypeDef.CardId:
                            {
                                // Read the json zip card file 
                                var json = JsonConvert.DeserializeObject(jsonstring);
                                var sharingCard = JsonConvert.DeserializeObject<JsonSharingZipCard>(json.ToString());
                                if (sharingCard != null)
                                {
                                    // If listPage is null, Select throws and the catch returns the
                                    // list as built so far, which is still empty in the
                                    // single-list cases.
                                    blobImageIdList = sharingCard.listPage.Select(p => p.BlobImageId).ToList();
                                }
                            }
                            break;
                        case TableTypeDef.NoteId:
                            {
                                var json = JsonConvert.DeserializeObject(jsonstring);
                                var sharingNote = JsonConvert.DeserializeObject<JsonSharingZipNote>(json.ToString());
                                if (sharingNote != null)
                                {
                                    blobImageIdList = sharingNote.listPage.Select(p => p.BlobImageId).ToList();
                                }
                            }
                            break;
                        case TableTypeDef.FlashCardId:
                            {
                                var json = JsonConvert.DeserializeObject(jsonstring);
                                var sharingFlashCard = JsonConvert.DeserializeObject<JsonSharingZipFlashCard>(json.ToString());
                                if (sharingFlashCard != null)
                                {
                                    blobImageIdList = sharingFlashCard.ListPage.Select(p => p.BlobImageId).ToList();
                                }
    
                            }
                            break;
                        case TableTypeDef.FlashCardFolderId:
                            {
                                var json = JsonConvert.DeserializeObject(jsonstring);
                                var sharingFlashCardFolder = JsonConvert.DeserializeObject<JsonSharingZipFlashCardFolder>(json.ToString());
                                if (sharingFlashCardFolder != null)
                                {
                                    var sharingListFlashCard = sharingFlashCardFolder.listFlashCard.ToList();
                                    foreach (var card in sharingListFlashCard)
                                    {
                                        // Page ids are appended card by card; if a later card
                                        // throws, for example because its ListPage is null, the
                                        // catch returns the ids already added from earlier cards.
                                        blobImageIdList.AddRange(card.ListPage.Select(p => p.BlobImageId).ToList());
                                    }
                                }

                            }
                            break;

                    }
                }
                // Task.FromResult wraps a list that is already computed; all work above runs
                // synchronously on the caller's thread and the token is not consulted.
                return await Task.FromResult(blobImageIdList);

            }
            catch (Exception ex)
            {
                return blobImageIdList;
            }
        }

        /// <summary>
        /// Reads importzip/zip&lt;zipId&gt;/zip&lt;zipId&gt;.json and deserializes it directly as a
        /// card share; a missing file or a parse failure gives null.
        /// </summary>
        public JsonSharingZipCard GetCardZipJsonSharingZipCard(string zipId, CancellationToken token)
        {
            List<string> blobImageIdList = new List<string>();
            try
            {
                string fileName = "zip" + zipId + ".json";
                string documentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string documentImportDirectory = Path.Combine(documentDirectory, "importzip");

                string documentJsonDirectory = Path.Combine(documentDirectory, "importzip", "zip" + zipId);
                string jsonPath = Path.Combine(documentDirectory, "importzip", "zip" + zipId, fileName);

                if (File.Exists(jsonPath))
                {
                    var jsonstring = File.ReadAllText(jsonPath);
                    return JsonConvert.DeserializeObject<JsonSharingZipCard>(jsonstring);                    
                }
                return null;

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the same file lookup as the card reader, typed as a note share; a missing file or a
        /// parse failure gives null.
        /// </summary>
        public JsonSharingZipNote GetNoteZipJsonSharingZipNote(string zipId, CancellationToken token)
        {
            List<string> blobImageIdList = new List<string>();
            try
            {
                string fileName = "zip" + zipId + ".json";
                string documentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string documentImportDirectory = Path.Combine(documentDirectory, "importzip");

                string documentJsonDirectory = Path.Combine(documentDirectory, "importzip", "zip" + zipId);
                string jsonPath = Path.Combine(documentDirectory, "importzip", "zip" + zipId, fileName);

                if (File.Exists(jsonPath))
                {
                    var jsonstring = File.ReadAllText(jsonPath);
                    return JsonConvert.DeserializeObject<JsonSharingZipNote>(jsonstring);
                }
                return null;

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the same file lookup, typed as a single flashcard share, with null on a missing
        /// file or a failure.
        /// </summary>
        public JsonSharingZipFlashCard GetFlashCardZipJsonSharingZipFlashCard(string zipId, CancellationToken token)
        {
            List<string> blobImageIdList = new List<string>();
            try
            {
                string fileName = "zip" + zipId + ".json";
                string documentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string documentImportDirectory = Path.Combine(documentDirectory, "importzip");

                string documentJsonDirectory = Path.Combine(documentDirectory, "importzip", "zip" + zipId);
                string jsonPath = Path.Combine(documentDirectory, "importzip", "zip" + zipId, fileName);

                if (File.Exists(jsonPath))
                {
                    var jsonstring = File.ReadAllText(jsonPath);
                    return JsonConvert.DeserializeObject<JsonSharingZipFlashCard>(jsonstring);
                }
                return null;

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the same file lookup, typed as a flashcard folder share whose listFlashCard holds
        /// the individual cards; null on a missing file or a failure.
        /// </summary>
        public JsonSharingZipFlashCardFolder GetFlashCardZipJsonSharingZipFlashCardFolder(string zipId, CancellationToken token = default)
        {
            List<string> blobImageIdList = new List<string>();
            try
            {
                string fileName = "zip" + zipId + ".json";
                string documentDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string documentImportDirectory = Path.Combine(documentDirectory, "importzip");

                string documentJsonDirectory = Path.Combine(documentDirectory, "importzip", "zip" + zipId);
                string jsonPath = Path.Combine(documentDirectory, "importzip", "zip" + zipId, fileName);

                if (File.Exists(jsonPath))
                {
                    var jsonstring = File.ReadAllText(jsonPath);
                    return JsonConvert.DeserializeObject<JsonSharingZipFlashCardFolder>(jsonstring);
                }
                return null;

            }
            catch (Exception ex)
            {
                return null;
            }
        }



        // Corpus

        // Get Corpus full Path
        public string GetCorpusFullPathInContact(string userid)
        {
            // Returns Documents/corpus/<userid>.ind when it exists, else null. The corpus folder
            // is created on every call, so even a lookup prepares the folder that downloads write
            // into.
            try
            {
                string extension = "ind";
                string filename = userid + "." + extension;
                string contactdirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),"corpus");
                Directory.CreateDirectory(contactdirectory);
                string path = Path.Combine(contactdirectory,filename);
                if (File.Exists(path))
                {
                    return path;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        // Check if corpus exists in Corpus Folder
        public bool IsCorpusExistsInCorpus(string userid)
        {
            // Existence test for the same corpus path; it also creates the corpus folder when
            // missing and maps any exception to false.
            try
            {
                string extension = "ind";
                string filename = userid + "." + extension;
                string contactdirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "corpus");
                Directory.CreateDirectory(contactdirectory);
                string path = Path.Combine(contactdirectory, filename);
                if (File.Exists(path))
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                return false;
            }
        }


        // Check if corpus exists in Corpus Folder and delete it
        public bool DeleteCorpusFromCorpus(string userid)
        {
            // Deletes corpus/<userid>.ind and returns true only when a file existed and was
            // removed.
            try
            {
                string extension = "ind";
                string filename = userid + "." + extension;
                string contactdirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "corpus");
                Directory.CreateDirectory(contactdirectory);
                string path = Path.Combine(contactdirectory, filename);
                if (File.Exists(path))
                {
                    File.Delete(path);
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                return false;
            }
        }




        // Download blob to Corpus Folder from url token
        public async Task<CloudErrorType> DownloadBlobCorpusToCorpus(string userid, string urltoken, CancellationToken token)
        {
            // Downloads a user's corpus to corpus/<userid>.ind. Here the token URL addresses the
            // blob itself, so a BlobClient is built directly from it rather than through a
            // container. An empty userid or "blobnull" gives ErrorNoTokenReturn. An empty URL, a
            // missing blob or any exception gives ErrorServerTokenProblem.
            try
            {
                if (string.IsNullOrEmpty(userid))
                {
                    return CloudErrorType.ErrorNoTokenReturn;
                }

                if (string.IsNullOrEmpty(urltoken))
                {
                    return CloudErrorType.ErrorServerTokenProblem;
                }

                if (urltoken.CompareTo("blobnull") == 0)
                {
                    return CloudErrorType.ErrorNoTokenReturn;
                }

                // Delete file if exit
                string extension = "ind";
                string blobfilename = userid + "." + extension;
                string contactdirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "corpus");
                Directory.CreateDirectory(contactdirectory);
                string PicturePath = Path.Combine(contactdirectory, blobfilename);
                // The local corpus file is deleted before the server existence check, so a blob
                // that turns out to be absent still leaves no local copy.
                if (File.Exists(PicturePath))
                {
                    File.Delete(PicturePath);
                }
                
                Uri myuri = new Uri(urltoken);
                BlobClient blobclient = new BlobClient(myuri);
                bool bexists = await blobclient.ExistsAsync(token);
                if (!bexists)
                {
                    return CloudErrorType.ErrorServerTokenProblem;
                }
                await blobclient.DownloadToAsync(PicturePath, token);

                return CloudErrorType.Ok;
            }
            catch (Exception ex)
            {
                return CloudErrorType.ErrorServerTokenProblem;
            }

        }

        /// <summary>
        /// Writes jsonString as exportzip/zip&lt;itemId&gt;.json, replacing an earlier file, and
        /// returns false for a null string or any exception. The work is synchronous and wrapped in
        /// Task.FromResult; the token is not checked.
        /// </summary>
        public Task<bool> SaveJsonZipInFolder(string itemId, string jsonString, CancellationToken token)
        {
            try
            {
                if (jsonString == null)
                {
                    return Task.FromResult(false);
                }
                string extension = "json";
                string fileName = "zip" + itemId + "." + extension;
                string contactdirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "exportzip");
                Directory.CreateDirectory(contactdirectory);
                string path = Path.Combine(contactdirectory, fileName);

                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                File.WriteAllText(path, jsonString);
                return Task.FromResult(true);          

            }
            catch (Exception ex)
            {
                return Task.FromResult(false);        }

        }

        /// <summary>
        /// Packs every file in exportzip into zip&lt;zipTitle&gt;.zip and leaves that archive
        /// inside exportzip for UploadZipFileFromDocument. The archive is first written in
        /// Documents so it is not created inside the directory being compressed. It is then copied
        /// in and the temporary file removed. Example: zipTitle 7 gives Documents/zip7.zip, then
        /// Documents/exportzip/zip7.zip.
        /// </summary>
        public Task<bool> SaveExportZipInFolder(string zipTitle, CancellationToken token)
        {
            try
            {
                string extension = "zip";
                string fileName = "zip" + zipTitle + "." + extension;
                // Path.Combine with a single argument returns it unchanged, so this is just the
                // Documents path.
                string documentDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
                string zipPath = Path.Combine(documentDirectory, fileName);
                string contactdirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "exportzip");

                // zip file where we will save file to export as json and img
                string fileNameFolder = zipPath;
                string fullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "exportzip", fileName );

                //files we will copy as the zip file in export zip folder 
                ZipFile.CreateFromDirectory(contactdirectory, fileNameFolder);
                File.Copy(zipPath, fullPath);
                File.Delete(zipPath);
                if (File.Exists(fullPath))
                {
                    return Task.FromResult(true);
                }

                return Task.FromResult(false);

            }
            catch (Exception ex)
            {
                return Task.FromResult(false);
            }

        }

    }
}
