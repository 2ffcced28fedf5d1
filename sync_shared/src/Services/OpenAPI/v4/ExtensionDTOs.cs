using System;

namespace sync_shared.Services.OpenAPI.v4
{
    /// <summary>
    /// The extension API's (v4) shapes: default folders and the user's profile.
    /// </summary>
    public partial class LastUpdateDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public bool Deleted { get; set; }
    }

    public partial class ColorFolderDTO
    {
        public int Color { get; set; }
        public string Title { get; set; }
    }

    public enum ProfileOptionTypeDef
    {
        _0 = 0,
    }

    public enum ProfileAgeOptionTypeDef
    {
        _0 = 0,
    }

    public enum ProfileProOptionTypeDef
    {
        _0 = 0,
    }

    public partial class UserProfileDTO
    {
        public string UserId { get; set; }
        public bool HasOneNoteFolder { get; set; }
        public int? EvernoteSubscription { get; set; }
        public ProfileOptionTypeDef ProFileOption { get; set; }
        public ProfileAgeOptionTypeDef ProFileAgeOption { get; set; }
        public ProfileProOptionTypeDef ProFileProOption { get; set; }
    }

    public partial class ProfileOptionDTO
    {
        public ProfileOptionTypeDef ProFileOption { get; set; }
        public ProfileAgeOptionTypeDef ProFileAgeOption { get; set; }
        public ProfileProOptionTypeDef ProFileProOption { get; set; }
    }

    public partial class FirstScanDTO
    {
        public int PaperId { get; set; }
    }

    public partial class LastScanDTO
    {
    }

    public partial class SurveyQueryDTO
    {
    }

    public partial class SurveyVoteDTO
    {
    }

    public partial class LikeItVoteDTO
    {
    }

    public partial class PaperNameDTO
    {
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
