using System;

namespace sync_shared.Services.OpenAPI.v1
{
    /// <summary>
    /// The data API's (v1) item shapes: every synced table row is one of these, sent and received
    /// as camel-case JSON. Every item carries its Id (a client-made Guid string) and the server's
    /// creation and update dates.
    /// </summary>
    public interface IItemDTO
    {
        string Id { get; set; }
        DateTimeOffset CreationDate { get; set; }
        DateTimeOffset LastUpdatedDate { get; set; }
    }

    /// <summary>
    /// A change marker: the server's answer to add, update and delete, and the entries of the
    /// change feed (deleted items stay in it with Deleted set).
    /// </summary>
    public partial class LastUpdateDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public bool Deleted { get; set; }
    }

    public enum PageTypeDef
    {
        MemoPage = 1,
        NotePage = 11,
        CardPage = 21,
        FlashCardFolder = 33,
        CalendarPage = 42,
    }

    public partial class AgendaDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public int Millesim { get; set; }
        public int PaperId { get; set; }
        public bool IsCurrent { get; set; }
        public int PagesCount { get; set; }
    }

    public partial class AlertDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public string Title { get; set; }
        public PageTypeDef PageType { get; set; }
        public DateTimeOffset AlarmDate { get; set; }
        public int AlertDelayMinutes { get; set; }
        public string BlobImageId { get; set; }
    }

    public partial class AppointmentDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset EndDate { get; set; }
        public float Top { get; set; }
        public float Bottom { get; set; }
        public float Left { get; set; }
        public float Right { get; set; }
        public int? ColorValue { get; set; }
        public int AlertDelayMinutes { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }
        public string CalendarPageId { get; set; }
        public string AlertId { get; set; }
        public string NoteEventId { get; set; }
    }

    public partial class CalendarPageDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public DateTimeOffset StartDateRange { get; set; }
        public DateTimeOffset EndDateRange { get; set; }
        public bool LandscapeMode { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int PaperId { get; set; }
        public int? PageId { get; set; }
        public int PageMonth { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }
        public string CalendarId { get; set; }
        public string AlertId { get; set; }
        public string BlobImageId { get; set; }
        public DateTime? SerialNo { get; set; }
    }

    public partial class CardDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public string Title { get; set; }
        public string GeoLocation { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public int PagesCount { get; set; }
        public int? ColorValue { get; set; }
        public int RevisionValue { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }
        public string CardFolderId { get; set; }
        public string NoteEventId { get; set; }
        public bool HasAnnotation { get; set; }
    }

    public partial class CardFolderDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public string Title { get; set; }
        public int? ColorValue { get; set; }
        public int CardsCount { get; set; }
        public int Revised { get; set; }
        public int OnRevised { get; set; }
        public int NotRevised { get; set; }
        public int NotActivated { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }
        public string ParentFolderId { get; set; }
        public string NoteEventId { get; set; }
        public string TrackerJson { get; set; }
    }

    public partial class CardPageDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public int SortOrder { get; set; }
        public bool LandscapeMode { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int PaperId { get; set; }
        public int? PageId { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }
        public string CardId { get; set; }
        public string AlertId { get; set; }
        public string BlobImageId { get; set; }
        public string BlobLayerId { get; set; }
        public DateTimeOffset? BlobLayerUpdatedAt { get; set; }
    }

    public partial class DeviceSettingDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public bool IsWifiSynchronizationEnabled { get; set; }
        public bool IsNotificationEnabled { get; set; }
        public bool IsSoundEnabled { get; set; }
        public int SnoozeMinutes { get; set; }
        public bool IsGeolocationEnabled { get; set; }
        public bool IsNotesClassifiedByColor { get; set; }
        public bool IsCardsClassifiedByColor { get; set; }
        public bool IsFlashCardsClassifiedByColor { get; set; }
        public bool IsCalendarEnabled { get; set; }
        public bool IsScanReminderEnabled { get; set; }
        public int ScanReminderDay { get; set; }
        public int ScanReminderHour { get; set; }
        public int ScanReminderMinute { get; set; }
        public string DeviceUUID { get; set; }
        public string Plateform { get; set; }
        public string OsVersion { get; set; }
        public string Locale { get; set; }
        public string Brand { get; set; }
        public string Model { get; set; }
        public string ScreenSize { get; set; }
        public string MeldazaVersion { get; set; }
        public string NoteRevisionTerms { get; set; }
        public string CardRevisionTerms { get; set; }
    }

    public partial class FlashCardDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public int PagesCount { get; set; }
        public int? ColorValue { get; set; }
        public int RevisionValue { get; set; }
        public string GeoLocation { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }
        public string FlashCardFolderId { get; set; }
        public string NoteEventId { get; set; }
        public int SessionBox { get; set; }
        public string SessionSequence { get; set; }
        public bool SessionViewed { get; set; }
    }

    public partial class FlashCardFolderDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public string Title { get; set; }
        public int? ColorValue { get; set; }
        public int FlashCardsCount { get; set; }
        public int Revised { get; set; }
        public int NotRevised { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }
        public string ParentFolderId { get; set; }
        public string AlertId { get; set; }
        public string NoteEventId { get; set; }
        public int? SessionIndex { get; set; }
        public DateTimeOffset? SessionAt { get; set; }
        public int SessionScore { get; set; }
        public int SessionFullyLearnt { get; set; }
        public int SessionCurrentCount { get; set; }
        public int SessionMaxCard { get; set; }
        public string SessionTrackerJson { get; set; }
        public int SessionCurrentLearnt { get; set; }
    }

    public partial class FlashCardPageDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public bool IsBack { get; set; }
        public bool LandscapeMode { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int PaperId { get; set; }
        public int? PageId { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }
        public string FlashCardId { get; set; }
        public string AlertId { get; set; }
        public string BlobImageId { get; set; }
    }

    public partial class GlobalNotificationDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public string Title { get; set; }
        public string Sentence { get; set; }
        public string Locale { get; set; }
        public DateTimeOffset ArticleDate { get; set; }
        public DateTimeOffset ExpirationDate { get; set; }
        public string LinkUrl { get; set; }
        public int ProfileOption { get; set; }
        public int ProfileAgeOption { get; set; }
        public int ProfileProOption { get; set; }
        public string BlobThumbnailId { get; set; }
    }

    public partial class MemoPageDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public string GeoLocation { get; set; }
        public string PhoneNumber { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int PaperId { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }
        public string OcrPhoneId { get; set; }
        public string AlertId { get; set; }
        public string BlobImageId { get; set; }
    }

    public partial class NoteDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public string Title { get; set; }
        public string GeoLocation { get; set; }
        public int PagesCount { get; set; }
        public int? ColorValue { get; set; }
        public int RevisionValue { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }
        public string NoteFolderId { get; set; }
        public string NoteEventId { get; set; }
        public string OcrTitleId { get; set; }
        public string OcrDateId { get; set; }
        public bool HasAnnotation { get; set; }
    }

    public partial class NoteEventDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public string Title { get; set; }
        public string Attendees { get; set; }
        public string Place { get; set; }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset EndDate { get; set; }
        public bool IsNotified { get; set; }
        public bool IsUserEvent { get; set; }
        public bool IsRecurrentEvent { get; set; }
        public int? ColorValue { get; set; }
        public int AlertDelayMinutes { get; set; }
        public bool IsAnAppointment { get; set; }
        public string MobileCalendarId { get; set; }
        public string MobilelEventId { get; set; }
    }

    public partial class NoteFolderDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public string Title { get; set; }
        public int? ColorValue { get; set; }
        public int NotesCount { get; set; }
        public int Revised { get; set; }
        public int OnRevised { get; set; }
        public int NotRevised { get; set; }
        public int NotActivated { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }
        public string ParentFolderId { get; set; }
        public string NoteEventId { get; set; }
        public string TrackerJson { get; set; }
    }

    public partial class NotePageDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public int SortOrder { get; set; }
        public bool LandscapeMode { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int PaperId { get; set; }
        public int? PageId { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }
        public string NoteId { get; set; }
        public string AlertId { get; set; }
        public string BlobImageId { get; set; }
        public string BlobLayerId { get; set; }
        public DateTimeOffset? BlobLayerUpdatedAt { get; set; }
    }

    public partial class NotificationDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public bool IsSharingDocument { get; set; }
        public TableTypeDef TableType { get; set; }
        public bool IsNewContact { get; set; }
        public string ContactId { get; set; }
        public string PseudoName { get; set; }
        public string SharingDocumentId { get; set; }
    }

    public partial class OCRPageDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public string OcrValue { get; set; }
        public bool OcrValidated { get; set; }
        public int? OcrType { get; set; }
        public double? Left { get; set; }
        public double? Top { get; set; }
        public double? Right { get; set; }
        public double? Bottom { get; set; }
    }

    public partial class SharingDocumentDTO : IItemDTO
    {
        public string Id { get; set; }
        public DateTimeOffset CreationDate { get; set; }
        public DateTimeOffset LastUpdatedDate { get; set; }
        public string JsonItem { get; set; }
        public string HashItem { get; set; }
        public TableTypeDef TableType { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }
        public string ParentId { get; set; }
        public string BlobImageId { get; set; }
        public string ContactId { get; set; }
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
