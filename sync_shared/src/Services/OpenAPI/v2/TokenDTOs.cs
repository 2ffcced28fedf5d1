using System;

namespace sync_shared.Services.OpenAPI.v2
{
    /// <summary>
    /// The blob-token API's (v2) shapes. UrlToken is a SAS URL of a container (or "blobnull" when
    /// the server has no blob for the id), except for the corpus and a picture read, where it is
    /// the URL of the blob itself.
    /// </summary>
    public partial class BlobTokenDTO
    {
        public string Id { get; set; }
        public string UrlToken { get; set; }
    }

    public partial class CorpusTokenDTO
    {
        public string UrlToken { get; set; }
        public DateTimeOffset? LastUpdatedDate { get; set; }
    }

    public partial class ModelTokenDTO
    {
        public string UrlToken { get; set; }
    }

    /// <summary>
    /// For a write, UrlToken is a container URL and Filename the blob to write in it.
    /// </summary>
    public partial class PictureTokenDTO
    {
        public string UrlToken { get; set; }
        public string Filename { get; set; }
    }

    public partial class ThumbnailTokenDTO
    {
        public string Id { get; set; }
        public string UrlToken { get; set; }
    }

    /// <summary>
    /// Names a zip that a contact shared: the read token is given only to its receiver.
    /// </summary>
    public partial class SharingZipDTO
    {
        public string ZipId { get; set; }
        public string FromContactId { get; set; }
        public TableTypeDef TableType { get; set; }
    }

    /// <summary>
    /// A call answered with a status other than 2xx. Message carries the status and the start of
    /// the answer's body, so the server's error text can be looked for in it.
    /// </summary>
    public partial class ApiException : Exception
    {
        public int StatusCode { get; private set; }
        public string Response { get; private set; }

        public ApiException(string message, int statusCode, string response, Exception innerException)
            : base(message + "\n\nStatus: " + statusCode + "\nResponse: \n" + ((response == null) ? "(null)" : response.Substring(0, response.Length >= 512 ? 512 : response.Length)), innerException)
        {
            StatusCode = statusCode;
            Response = response;
        }
    }

    /// <summary>
    /// A refused call whose body is the server's typed answer (a MessageDTO).
    /// </summary>
    public partial class ApiException<TResult> : ApiException
    {
        public TResult Result { get; private set; }

        public ApiException(string message, int statusCode, string response, TResult result, Exception innerException)
            : base(message, statusCode, response, innerException)
        {
            Result = result;
        }
    }

    /// <summary>
    /// The body of a refused call: the status the server gives and its error text.
    /// </summary>
    public partial class MessageDTO
    {
        public int StatusCode { get; set; }
        public string Message { get; set; }
    }
}
