/*
 * Entity Framework Core migration that builds the starting schema. Up creates twenty-seven tables,
 * then adds one unique single-column index per table; Down removes the tables. Each table has a
 * single string key: twenty-two use Id, and the rest use ContactId, BlobId, SearchQueryId, KeyId
 * or TableName. Booleans are stored in INTEGER columns, and DateTime and DateTimeOffset values in
 * TEXT. No foreign keys and no default values are declared, so the database does not check that a
 * TEXT column ending in Id names an existing row.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace sync_shared.Migrations
{
    public partial class InitalDatabase : Migration
    {
        /// <summary>
        /// Creates every table of AppDbContext with its keys and unique indexes.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Agendas holds one row per Id with required CreationDate and LastUpdatedDate. Title
            // and SubTitle may be null; Millesim, PaperId, IsCurrent and PagesCount are required.
            // IsCurrent is a plain boolean with no uniqueness rule, so any number of rows may have
            // it set at once. PagesCount is a stored integer that no other table derives.
            migrationBuilder.CreateTable(
                name: "Agendas",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    SubTitle = table.Column<string>(type: "TEXT", nullable: true),
                    Millesim = table.Column<int>(type: "INTEGER", nullable: false),
                    PaperId = table.Column<int>(type: "INTEGER", nullable: false),
                    IsCurrent = table.Column<bool>(type: "INTEGER", nullable: false),
                    PagesCount = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The Id column here has no maxLength, unlike the key columns of Contacts,
                    // FileSyncOperations or TrackOperations, so its declared type carries no
                    // length limit.
                    table.PrimaryKey("PK_Agendas", x => x.Id);
                });

            // Alerts keeps AlarmDate as a required DateTimeOffset in TEXT, so the offset is kept
            // with the instant. AlertDelayMinutes is a required integer with no range check, so
            // zero or negative delays are accepted. Many other tables carry a nullable AlertId
            // text column, but nothing here ties those values to Alerts.Id.
            migrationBuilder.CreateTable(
                name: "Alerts",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    PageType = table.Column<int>(type: "INTEGER", nullable: false),
                    AlarmDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    AlertDelayMinutes = table.Column<int>(type: "INTEGER", nullable: false),
                    BlobImageId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Alerts", x => x.Id);
                });

            // Appointments holds four required float REAL columns: Top, Bottom, Left and Right.
            // The schema never compares Top with Bottom or Left with Right. StartDate and EndDate
            // are both required and unordered, so an EndDate earlier than StartDate is accepted.
            // CalendarPageId, AlertId and NoteEventId are nullable text with no foreign key, so
            // they can name rows that do not exist.
            migrationBuilder.CreateTable(
                name: "Appointments",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    OpenedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    StartDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    EndDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    Top = table.Column<float>(type: "REAL", nullable: false),
                    Bottom = table.Column<float>(type: "REAL", nullable: false),
                    Left = table.Column<float>(type: "REAL", nullable: false),
                    Right = table.Column<float>(type: "REAL", nullable: false),
                    ColorValue = table.Column<int>(type: "INTEGER", nullable: true),
                    AlertDelayMinutes = table.Column<int>(type: "INTEGER", nullable: false),
                    DeletedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    CalendarPageId = table.Column<string>(type: "TEXT", nullable: true),
                    AlertId = table.Column<string>(type: "TEXT", nullable: true),
                    NoteEventId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Appointments", x => x.Id);
                });

            // CalendarPages pairs a required StartDateRange and EndDateRange with page geometry in
            // Height, Width and LandscapeMode. PageMonth is a required integer with no range
            // check, so any int is stored as given. SerialNo is a DateTime rather than a
            // DateTimeOffset, so its stored text carries no offset, unlike the table's other
            // timestamps. PaperId is required while PageId may be null.
            migrationBuilder.CreateTable(
                name: "CalendarPages",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    OpenedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    StartDateRange = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    EndDateRange = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LandscapeMode = table.Column<bool>(type: "INTEGER", nullable: false),
                    Height = table.Column<int>(type: "INTEGER", nullable: false),
                    Width = table.Column<int>(type: "INTEGER", nullable: false),
                    PaperId = table.Column<int>(type: "INTEGER", nullable: false),
                    PageId = table.Column<int>(type: "INTEGER", nullable: true),
                    PageMonth = table.Column<int>(type: "INTEGER", nullable: false),
                    DeletedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    CalendarId = table.Column<string>(type: "TEXT", nullable: true),
                    AlertId = table.Column<string>(type: "TEXT", nullable: true),
                    BlobImageId = table.Column<string>(type: "TEXT", nullable: true),
                    SerialNo = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CalendarPages", x => x.Id);
                });

            // CardFolders stores CardsCount, Revised, OnRevised, NotRevised and NotActivated as
            // required integers. The schema neither derives them from Cards nor checks that they
            // agree, so they stay in step only if whatever writes Cards also updates them.
            // ParentFolderId is unchecked nullable text, so a folder may name itself or a missing
            // folder as parent. TrackerJson is free text with no length limit.
            migrationBuilder.CreateTable(
                name: "CardFolders",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    ColorValue = table.Column<int>(type: "INTEGER", nullable: true),
                    CardsCount = table.Column<int>(type: "INTEGER", nullable: false),
                    Revised = table.Column<int>(type: "INTEGER", nullable: false),
                    OnRevised = table.Column<int>(type: "INTEGER", nullable: false),
                    NotRevised = table.Column<int>(type: "INTEGER", nullable: false),
                    NotActivated = table.Column<int>(type: "INTEGER", nullable: false),
                    DeletedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    ParentFolderId = table.Column<string>(type: "TEXT", nullable: true),
                    NoteEventId = table.Column<string>(type: "TEXT", nullable: true),
                    TrackerJson = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CardFolders", x => x.Id);
                });

            // CardPages has the same columns as NotePages, with CardId where NotePages has NoteId.
            // SortOrder is required but not unique, so two pages of one card can share a value;
            // their relative order is then not fixed by the schema. BlobLayerId and
            // BlobLayerUpdatedAt are separate nullable columns, so either can be set without the
            // other.
            migrationBuilder.CreateTable(
                name: "CardPages",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    LandscapeMode = table.Column<bool>(type: "INTEGER", nullable: false),
                    Height = table.Column<int>(type: "INTEGER", nullable: false),
                    Width = table.Column<int>(type: "INTEGER", nullable: false),
                    PaperId = table.Column<int>(type: "INTEGER", nullable: false),
                    PageId = table.Column<int>(type: "INTEGER", nullable: true),
                    DeletedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    CardId = table.Column<string>(type: "TEXT", nullable: true),
                    AlertId = table.Column<string>(type: "TEXT", nullable: true),
                    BlobImageId = table.Column<string>(type: "TEXT", nullable: true),
                    BlobLayerId = table.Column<string>(type: "TEXT", nullable: true),
                    BlobLayerUpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CardPages", x => x.Id);
                });

            // Cards matches Notes column for column except three: it links through CardFolderId
            // instead of NoteFolderId and has no OcrTitleId or OcrDateId. Latitude and Longitude
            // are separate nullable REAL columns, so one can be set without the other. GeoLocation
            // is separate free text and is not checked against them. RevisionValue and
            // HasAnnotation are required, and RevisionValue has no range check.
            migrationBuilder.CreateTable(
                name: "Cards",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    OpenedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    GeoLocation = table.Column<string>(type: "TEXT", nullable: true),
                    Latitude = table.Column<double>(type: "REAL", nullable: true),
                    Longitude = table.Column<double>(type: "REAL", nullable: true),
                    PagesCount = table.Column<int>(type: "INTEGER", nullable: false),
                    ColorValue = table.Column<int>(type: "INTEGER", nullable: true),
                    RevisionValue = table.Column<int>(type: "INTEGER", nullable: false),
                    DeletedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    CardFolderId = table.Column<string>(type: "TEXT", nullable: true),
                    NoteEventId = table.Column<string>(type: "TEXT", nullable: true),
                    HasAnnotation = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Cards", x => x.Id);
                });

            // Contacts uses the second timestamp style: CreatedAt is required and UpdatedAt is
            // nullable, so a row can be created with no UpdatedAt at all. ContactId is declared
            // with a 36-character limit and PseudoName with 50. BlobType, CloudOpType, Priority
            // and CloudErrType are required integers with no check, so any int is stored as given.
            // Deleted is a required boolean rather than a nullable date.
            migrationBuilder.CreateTable(
                name: "Contacts",
                columns: table => new
                {
                    ContactId = table.Column<string>(type: "TEXT", maxLength: 36, nullable: false),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    IsUser = table.Column<bool>(type: "INTEGER", nullable: false),
                    PseudoName = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    BlobType = table.Column<int>(type: "INTEGER", nullable: false),
                    CloudOpType = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    Priority = table.Column<int>(type: "INTEGER", nullable: false),
                    CloudErrType = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Notifications and SharingDocuments also hold a nullable ContactId text
                    // column. Those columns declare no length limit and no foreign key to this
                    // key.
                    table.PrimaryKey("PK_Contacts", x => x.ContactId);
                });

            // DeviceSettings holds required boolean switches plus the scan reminder's day, hour
            // and minute as three separate required integers. None of them has a range check, so
            // an hour of 25 is stored as given; SnoozeMinutes is likewise unchecked. DeviceUUID,
            // Plateform, OsVersion, Locale, Brand, Model, ScreenSize and the two revision-terms
            // strings are nullable text. Id alone is the key, so nothing limits the table to a
            // single row.
            migrationBuilder.CreateTable(
                name: "DeviceSettings",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    IsWifiSynchronizationEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsNotificationEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsSoundEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    SnoozeMinutes = table.Column<int>(type: "INTEGER", nullable: false),
                    IsGeolocationEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsNotesClassifiedByColor = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsCardsClassifiedByColor = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsFlashCardsClassifiedByColor = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsCalendarEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsScanReminderEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    ScanReminderDay = table.Column<int>(type: "INTEGER", nullable: false),
                    ScanReminderHour = table.Column<int>(type: "INTEGER", nullable: false),
                    ScanReminderMinute = table.Column<int>(type: "INTEGER", nullable: false),
                    DeviceUUID = table.Column<string>(type: "TEXT", nullable: true),
                    Plateform = table.Column<string>(type: "TEXT", nullable: true),
                    OsVersion = table.Column<string>(type: "TEXT", nullable: true),
                    Locale = table.Column<string>(type: "TEXT", nullable: true),
                    Brand = table.Column<string>(type: "TEXT", nullable: true),
                    Model = table.Column<string>(type: "TEXT", nullable: true),
                    ScreenSize = table.Column<string>(type: "TEXT", nullable: true),
                    MeldazaVersion = table.Column<string>(type: "TEXT", nullable: true),
                    NoteRevisionTerms = table.Column<string>(type: "TEXT", nullable: true),
                    CardRevisionTerms = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DeviceSettings", x => x.Id);
                });

            // FileSyncOperations is keyed by BlobId itself, so it holds at most one row per
            // BlobId. A second operation for the same blob must update that row, because an insert
            // fails on PK_FileSyncOperations. OpenedAt is required here, whereas it is nullable in
            // every other table that has it. BlobType, CloudOpType, Deleted, Priority and
            // CloudErrType match the Contacts columns of the same names in name and type.
            migrationBuilder.CreateTable(
                name: "FileSyncOperations",
                columns: table => new
                {
                    BlobId = table.Column<string>(type: "TEXT", maxLength: 36, nullable: false),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    OpenedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    BlobType = table.Column<int>(type: "INTEGER", nullable: false),
                    CloudOpType = table.Column<int>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    Priority = table.Column<int>(type: "INTEGER", nullable: false),
                    CloudErrType = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FileSyncOperations", x => x.BlobId);
                });

            // FlashCardFolders adds session state to the usual folder columns. SessionIndex and
            // SessionAt are nullable, so a folder can exist with no session. SessionScore,
            // SessionFullyLearnt, SessionCurrentCount, SessionMaxCard and SessionCurrentLearnt are
            // required integers with no cross-check; a row with SessionCurrentCount 12 and
            // SessionMaxCard 10 is accepted. Unlike CardFolders, it has an AlertId, lacks
            // OnRevised and NotActivated, and keeps its JSON in SessionTrackerJson.
            migrationBuilder.CreateTable(
                name: "FlashCardFolders",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    ColorValue = table.Column<int>(type: "INTEGER", nullable: true),
                    FlashCardsCount = table.Column<int>(type: "INTEGER", nullable: false),
                    Revised = table.Column<int>(type: "INTEGER", nullable: false),
                    NotRevised = table.Column<int>(type: "INTEGER", nullable: false),
                    DeletedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    ParentFolderId = table.Column<string>(type: "TEXT", nullable: true),
                    AlertId = table.Column<string>(type: "TEXT", nullable: true),
                    NoteEventId = table.Column<string>(type: "TEXT", nullable: true),
                    SessionIndex = table.Column<int>(type: "INTEGER", nullable: true),
                    SessionAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    SessionScore = table.Column<int>(type: "INTEGER", nullable: false),
                    SessionFullyLearnt = table.Column<int>(type: "INTEGER", nullable: false),
                    SessionCurrentCount = table.Column<int>(type: "INTEGER", nullable: false),
                    SessionMaxCard = table.Column<int>(type: "INTEGER", nullable: false),
                    SessionTrackerJson = table.Column<string>(type: "TEXT", nullable: true),
                    SessionCurrentLearnt = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FlashCardFolders", x => x.Id);
                });

            // FlashCardPages marks each page with a required IsBack boolean and a nullable
            // FlashCardId. No unique constraint covers FlashCardId together with IsBack, so the
            // database lets one flash card have several pages with the same IsBack value. Unlike
            // CardPages and NotePages, it has no SortOrder and no BlobLayerId or
            // BlobLayerUpdatedAt columns.
            migrationBuilder.CreateTable(
                name: "FlashCardPages",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    IsBack = table.Column<bool>(type: "INTEGER", nullable: false),
                    LandscapeMode = table.Column<bool>(type: "INTEGER", nullable: false),
                    Height = table.Column<int>(type: "INTEGER", nullable: false),
                    Width = table.Column<int>(type: "INTEGER", nullable: false),
                    PaperId = table.Column<int>(type: "INTEGER", nullable: false),
                    PageId = table.Column<int>(type: "INTEGER", nullable: true),
                    DeletedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    FlashCardId = table.Column<string>(type: "TEXT", nullable: true),
                    AlertId = table.Column<string>(type: "TEXT", nullable: true),
                    BlobImageId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FlashCardPages", x => x.Id);
                });

            // FlashCards keeps per-card session fields. SessionBox is a required integer with no
            // range check, SessionSequence is nullable free text, and SessionViewed is a required
            // boolean. FlashCardFolderId is nullable text with no foreign key. Removing a
            // FlashCardFolders row therefore neither cascades to these rows nor clears this
            // column.
            migrationBuilder.CreateTable(
                name: "FlashCards",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    OpenedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    PagesCount = table.Column<int>(type: "INTEGER", nullable: false),
                    ColorValue = table.Column<int>(type: "INTEGER", nullable: true),
                    RevisionValue = table.Column<int>(type: "INTEGER", nullable: false),
                    GeoLocation = table.Column<string>(type: "TEXT", nullable: true),
                    Latitude = table.Column<double>(type: "REAL", nullable: true),
                    Longitude = table.Column<double>(type: "REAL", nullable: true),
                    DeletedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    FlashCardFolderId = table.Column<string>(type: "TEXT", nullable: true),
                    NoteEventId = table.Column<string>(type: "TEXT", nullable: true),
                    SessionBox = table.Column<int>(type: "INTEGER", nullable: false),
                    SessionSequence = table.Column<string>(type: "TEXT", nullable: true),
                    SessionViewed = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FlashCards", x => x.Id);
                });

            // GlobalNotifications stores ArticleDate and ExpirationDate as required values with no
            // ordering check, so an ExpirationDate before the ArticleDate is accepted.
            // ProfileOption, ProfileAgeOption and ProfileProOption are required integers with no
            // range check. Title, Sentence, Locale, LinkUrl and BlobThumbnailId may be null and
            // declare no length limit.
            migrationBuilder.CreateTable(
                name: "GlobalNotifications",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    Sentence = table.Column<string>(type: "TEXT", nullable: true),
                    Locale = table.Column<string>(type: "TEXT", nullable: true),
                    ArticleDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    ExpirationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LinkUrl = table.Column<string>(type: "TEXT", nullable: true),
                    ProfileOption = table.Column<int>(type: "INTEGER", nullable: false),
                    ProfileAgeOption = table.Column<int>(type: "INTEGER", nullable: false),
                    ProfileProOption = table.Column<int>(type: "INTEGER", nullable: false),
                    BlobThumbnailId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GlobalNotifications", x => x.Id);
                });

            // LocalNotifications declares limits on its text columns: 36 characters for Id and
            // AlertId, 100 for Title and 200 for Message. Alerts.Id, by contrast, has no declared
            // limit. AlarmDate and the AlertSound, IsAlarmSet and IsAlarmNotified flags are
            // required. MessageId is a required integer rather than text, and nothing makes it
            // unique, so two rows may share one MessageId.
            migrationBuilder.CreateTable(
                name: "LocalNotifications",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", maxLength: 36, nullable: false),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    Title = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    Message = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    AlarmDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    AlertId = table.Column<string>(type: "TEXT", maxLength: 36, nullable: true),
                    AlertSound = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsAlarmSet = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsAlarmNotified = table.Column<bool>(type: "INTEGER", nullable: false),
                    MessageId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LocalNotifications", x => x.Id);
                });

            // MemoPages has page Height, Width and PaperId but, unlike the other page tables, no
            // LandscapeMode, PageId or SortOrder. It also has no NoteId, CardId or CalendarId
            // column. PhoneNumber and OcrPhoneId are nullable text, and no constraint ties
            // OcrPhoneId to OCRPages.Id. Latitude and Longitude are nullable independently of each
            // other.
            migrationBuilder.CreateTable(
                name: "MemoPages",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    GeoLocation = table.Column<string>(type: "TEXT", nullable: true),
                    PhoneNumber = table.Column<string>(type: "TEXT", nullable: true),
                    Latitude = table.Column<double>(type: "REAL", nullable: true),
                    Longitude = table.Column<double>(type: "REAL", nullable: true),
                    Height = table.Column<int>(type: "INTEGER", nullable: false),
                    Width = table.Column<int>(type: "INTEGER", nullable: false),
                    PaperId = table.Column<int>(type: "INTEGER", nullable: false),
                    DeletedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    OcrPhoneId = table.Column<string>(type: "TEXT", nullable: true),
                    AlertId = table.Column<string>(type: "TEXT", nullable: true),
                    BlobImageId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MemoPages", x => x.Id);
                });

            // NoteEvents stores StartDate and EndDate as required values with no ordering check,
            // plus required IsNotified, IsUserEvent, IsRecurrentEvent and IsAnAppointment flags.
            // MobileCalendarId and MobilelEventId are nullable text with no uniqueness rule, so
            // the same pair of values can appear on several rows. Appointments, CardFolders,
            // Cards, FlashCardFolders, FlashCards, Notes and NotesFolders each hold a nullable
            // NoteEventId with no foreign key to this table.
            migrationBuilder.CreateTable(
                name: "NoteEvents",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    Attendees = table.Column<string>(type: "TEXT", nullable: true),
                    Place = table.Column<string>(type: "TEXT", nullable: true),
                    StartDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    EndDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    IsNotified = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsUserEvent = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsRecurrentEvent = table.Column<bool>(type: "INTEGER", nullable: false),
                    ColorValue = table.Column<int>(type: "INTEGER", nullable: true),
                    AlertDelayMinutes = table.Column<int>(type: "INTEGER", nullable: false),
                    IsAnAppointment = table.Column<bool>(type: "INTEGER", nullable: false),
                    MobileCalendarId = table.Column<string>(type: "TEXT", nullable: true),
                    MobilelEventId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NoteEvents", x => x.Id);
                });

            // NotePages matches CardPages except that NoteId takes the place of CardId. SortOrder
            // is required but not unique within a NoteId. BlobLayerId and BlobLayerUpdatedAt are
            // separate nullable columns, so a layer id without a timestamp, or the reverse, is
            // accepted.
            migrationBuilder.CreateTable(
                name: "NotePages",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false),
                    LandscapeMode = table.Column<bool>(type: "INTEGER", nullable: false),
                    Height = table.Column<int>(type: "INTEGER", nullable: false),
                    Width = table.Column<int>(type: "INTEGER", nullable: false),
                    PaperId = table.Column<int>(type: "INTEGER", nullable: false),
                    PageId = table.Column<int>(type: "INTEGER", nullable: true),
                    DeletedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    NoteId = table.Column<string>(type: "TEXT", nullable: true),
                    AlertId = table.Column<string>(type: "TEXT", nullable: true),
                    BlobImageId = table.Column<string>(type: "TEXT", nullable: true),
                    BlobLayerId = table.Column<string>(type: "TEXT", nullable: true),
                    BlobLayerUpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NotePages", x => x.Id);
                });

            // Notes holds OcrTitleId and OcrDateId as nullable text with no foreign key to
            // OCRPages, so removing an OCRPages row leaves these values in place. NoteFolderId
            // matches NotesFolders.Id only by name, not by any constraint. PagesCount is a stored
            // required integer and is not computed from NotePages.
            migrationBuilder.CreateTable(
                name: "Notes",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    OpenedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    GeoLocation = table.Column<string>(type: "TEXT", nullable: true),
                    PagesCount = table.Column<int>(type: "INTEGER", nullable: false),
                    ColorValue = table.Column<int>(type: "INTEGER", nullable: true),
                    RevisionValue = table.Column<int>(type: "INTEGER", nullable: false),
                    Latitude = table.Column<double>(type: "REAL", nullable: true),
                    Longitude = table.Column<double>(type: "REAL", nullable: true),
                    DeletedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    NoteFolderId = table.Column<string>(type: "TEXT", nullable: true),
                    NoteEventId = table.Column<string>(type: "TEXT", nullable: true),
                    OcrTitleId = table.Column<string>(type: "TEXT", nullable: true),
                    OcrDateId = table.Column<string>(type: "TEXT", nullable: true),
                    HasAnnotation = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Notes", x => x.Id);
                });

            // NotesFolders has the same columns as CardFolders, with NotesCount where CardFolders
            // has CardsCount. No check makes Revised, OnRevised, NotRevised and NotActivated add
            // up to NotesCount; a row with NotesCount 5 and Revised 7 is accepted. ParentFolderId
            // is unchecked, as in the other folder tables.
            migrationBuilder.CreateTable(
                name: "NotesFolders",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: true),
                    ColorValue = table.Column<int>(type: "INTEGER", nullable: true),
                    NotesCount = table.Column<int>(type: "INTEGER", nullable: false),
                    Revised = table.Column<int>(type: "INTEGER", nullable: false),
                    OnRevised = table.Column<int>(type: "INTEGER", nullable: false),
                    NotRevised = table.Column<int>(type: "INTEGER", nullable: false),
                    NotActivated = table.Column<int>(type: "INTEGER", nullable: false),
                    DeletedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    ParentFolderId = table.Column<string>(type: "TEXT", nullable: true),
                    NoteEventId = table.Column<string>(type: "TEXT", nullable: true),
                    TrackerJson = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NotesFolders", x => x.Id);
                });

            // Notifications has its own ContactId and PseudoName columns with no reference to
            // Contacts. A change to a Contacts row's PseudoName therefore does not alter this
            // table. IsSharingDocument, IsNewContact and TableType are required. SharingDocumentId
            // is nullable text without a foreign key to SharingDocuments.
            migrationBuilder.CreateTable(
                name: "Notifications",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    IsSharingDocument = table.Column<bool>(type: "INTEGER", nullable: false),
                    TableType = table.Column<int>(type: "INTEGER", nullable: false),
                    IsNewContact = table.Column<bool>(type: "INTEGER", nullable: false),
                    ContactId = table.Column<string>(type: "TEXT", nullable: true),
                    PseudoName = table.Column<string>(type: "TEXT", nullable: true),
                    SharingDocumentId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Notifications", x => x.Id);
                });

            // OCRPages holds OcrValue text and four double-precision REAL coordinates: Left, Top,
            // Right and Bottom. Each coordinate is nullable on its own, so a box with only some
            // sides set can be stored. OcrType is a nullable integer and OcrValidated a required
            // boolean. The coordinates appear in a different column order from Appointments, where
            // they are float and required; this matters only to raw SQL that reads columns by
            // position.
            migrationBuilder.CreateTable(
                name: "OCRPages",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    OcrValue = table.Column<string>(type: "TEXT", nullable: true),
                    OcrValidated = table.Column<bool>(type: "INTEGER", nullable: false),
                    OcrType = table.Column<int>(type: "INTEGER", nullable: true),
                    Left = table.Column<double>(type: "REAL", nullable: true),
                    Top = table.Column<double>(type: "REAL", nullable: true),
                    Right = table.Column<double>(type: "REAL", nullable: true),
                    Bottom = table.Column<double>(type: "REAL", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OCRPages", x => x.Id);
                });

            // SearchQuerys keeps Keywords and an optional date range. StartDateRange and
            // EndDateRange are both nullable and unordered, so either may be null or they may be
            // reversed. SearchQueryId is declared with a 36-character limit. Nothing makes
            // Keywords unique, so running the same search text again can add another row.
            migrationBuilder.CreateTable(
                name: "SearchQuerys",
                columns: table => new
                {
                    SearchQueryId = table.Column<string>(type: "TEXT", maxLength: 36, nullable: false),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    Keywords = table.Column<string>(type: "TEXT", nullable: true),
                    StartDateRange = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    EndDateRange = table.Column<DateTimeOffset>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SearchQuerys", x => x.SearchQueryId);
                });

            // Settings is a key-value table. KeyId, declared up to 100 characters, is the primary
            // key, and KeyValue, up to 200, is required, so a setting cannot be stored with a null
            // value. Saving an existing key again must update its row, because a second insert
            // with the same KeyId fails on PK_Settings. CloudOpType and CloudErrType match the
            // same-named columns in Contacts and FileSyncOperations.
            migrationBuilder.CreateTable(
                name: "Settings",
                columns: table => new
                {
                    KeyId = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    CreatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    KeyValue = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    CloudOpType = table.Column<int>(type: "INTEGER", nullable: false),
                    CloudErrType = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Settings", x => x.KeyId);
                });

            // SharingDocuments stores JsonItem and HashItem as nullable text, and nothing checks
            // one against the other. TableType is a required integer. ParentId, BlobImageId and
            // ContactId are nullable text without foreign keys, so a row can name a contact that
            // is absent from Contacts.
            migrationBuilder.CreateTable(
                name: "SharingDocuments",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    OpenedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    CreationDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    LastUpdatedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    JsonItem = table.Column<string>(type: "TEXT", nullable: true),
                    HashItem = table.Column<string>(type: "TEXT", nullable: true),
                    TableType = table.Column<int>(type: "INTEGER", nullable: false),
                    DeletedDate = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    ParentId = table.Column<string>(type: "TEXT", nullable: true),
                    BlobImageId = table.Column<string>(type: "TEXT", nullable: true),
                    ContactId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SharingDocuments", x => x.Id);
                });

            // TrackOperations is keyed by its own Id, so any number of rows can share one ItemId
            // and TableName. For example, two rows with ItemId X, TableName Notes and different Id
            // values are both accepted. ItemId, OpType and TableName are required. TableName is
            // declared up to 20 characters; GlobalNotifications, the longest table name in this
            // migration, has 19. PushedAt is nullable while StatusCode is required.
            migrationBuilder.CreateTable(
                name: "TrackOperations",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", maxLength: 36, nullable: false),
                    CreationAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    ItemId = table.Column<string>(type: "TEXT", maxLength: 36, nullable: false),
                    OpType = table.Column<int>(type: "INTEGER", nullable: false),
                    TableName = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    PushedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    StatusCode = table.Column<int>(type: "INTEGER", nullable: false),
                    Error = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TrackOperations", x => x.Id);
                });

            // TrackTables is keyed on TableName alone, so it holds at most one row per table name.
            // With a row for Notes and ItemId a, inserting Notes with ItemId b fails on
            // PK_TrackTables; only an update can change ItemId or OpType. NbOfPushed and
            // NbOfPulled are required integer counters. SynchronizedAt and UpdatedAt are required,
            // so a row cannot be created without both.
            migrationBuilder.CreateTable(
                name: "TrackTables",
                columns: table => new
                {
                    TableName = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    ItemId = table.Column<string>(type: "TEXT", maxLength: 36, nullable: false),
                    OpType = table.Column<int>(type: "INTEGER", nullable: false),
                    UpdatedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false),
                    NbOfPushed = table.Column<int>(type: "INTEGER", nullable: false),
                    NbOfPulled = table.Column<int>(type: "INTEGER", nullable: false),
                    Error = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    SynchronizedAt = table.Column<DateTimeOffset>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TrackTables", x => x.TableName);
                });

            // Indexes are created only after every table exists, because each CreateIndex names a
            // table that must already be there. IX_Agendas_Id covers the same column as
            // PK_Agendas, so a duplicate Id is rejected by both.
            migrationBuilder.CreateIndex(
                name: "IX_Agendas_Id",
                table: "Agendas",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Alerts_Id",
                table: "Alerts",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Appointments_Id",
                table: "Appointments",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_CalendarPages_Id",
                table: "CalendarPages",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_CardFolders_Id",
                table: "CardFolders",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_CardPages_Id",
                table: "CardPages",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Cards_Id",
                table: "Cards",
                column: "Id",
                unique: true);

            // Each unique index in Up sits on its table's key column. Non-key columns such as
            // ItemId, MessageId, KeyValue or SortOrder therefore have no uniqueness rule and no
            // index of their own.
            migrationBuilder.CreateIndex(
                name: "IX_Contacts_ContactId",
                table: "Contacts",
                column: "ContactId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_DeviceSettings_Id",
                table: "DeviceSettings",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_FileSyncOperations_BlobId",
                table: "FileSyncOperations",
                column: "BlobId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_FlashCardFolders_Id",
                table: "FlashCardFolders",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_FlashCardPages_Id",
                table: "FlashCardPages",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_FlashCards_Id",
                table: "FlashCards",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_GlobalNotifications_Id",
                table: "GlobalNotifications",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_LocalNotifications_Id",
                table: "LocalNotifications",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_MemoPages_Id",
                table: "MemoPages",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_NoteEvents_Id",
                table: "NoteEvents",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_NotePages_Id",
                table: "NotePages",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Notes_Id",
                table: "Notes",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_NotesFolders_Id",
                table: "NotesFolders",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Notifications_Id",
                table: "Notifications",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_OCRPages_Id",
                table: "OCRPages",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SearchQuerys_SearchQueryId",
                table: "SearchQuerys",
                column: "SearchQueryId",
                unique: true);

            // IX_Settings_KeyId gives lookups by KeyId an index. KeyValue has none, so a search by
            // value reads the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_Settings_KeyId",
                table: "Settings",
                column: "KeyId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SharingDocuments_Id",
                table: "SharingDocuments",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_TrackOperations_Id",
                table: "TrackOperations",
                column: "Id",
                unique: true);

            // The last index in Up covers only the TrackTables key column, so ItemId in
            // TrackTables is left unindexed.
            migrationBuilder.CreateIndex(
                name: "IX_TrackTables_TableName",
                table: "TrackTables",
                column: "TableName",
                unique: true);
        }

        /// <summary>
        /// Reverting this migration drops all the tables with their data, leaving no schema
        /// behind. Tables are dropped in alphabetical order with no foreign-key handling, so this
        /// relies on no table here referencing another; adding such references means reordering
        /// drops children first.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table also removes its indexes, which is why no DropIndex call precedes
            // any DropTable here. Each IX_ index created in Up goes away with its table.
            migrationBuilder.DropTable("Agendas");

            migrationBuilder.DropTable("Alerts");

            migrationBuilder.DropTable("Appointments");

            migrationBuilder.DropTable("CalendarPages");

            migrationBuilder.DropTable("CardFolders");

            migrationBuilder.DropTable("CardPages");

            migrationBuilder.DropTable("Cards");

            migrationBuilder.DropTable("Contacts");

            migrationBuilder.DropTable("DeviceSettings");

            migrationBuilder.DropTable("FileSyncOperations");

            migrationBuilder.DropTable("FlashCardFolders");

            migrationBuilder.DropTable("FlashCardPages");

            migrationBuilder.DropTable("FlashCards");

            migrationBuilder.DropTable("GlobalNotifications");

            migrationBuilder.DropTable("LocalNotifications");

            migrationBuilder.DropTable("MemoPages");

            migrationBuilder.DropTable("NoteEvents");

            migrationBuilder.DropTable("NotePages");

            migrationBuilder.DropTable("Notes");

            migrationBuilder.DropTable("NotesFolders");

            migrationBuilder.DropTable("Notifications");

            migrationBuilder.DropTable("OCRPages");

            migrationBuilder.DropTable("SearchQuerys");

            migrationBuilder.DropTable("Settings");

            migrationBuilder.DropTable("SharingDocuments");

            migrationBuilder.DropTable("TrackOperations");

            // Once this last drop runs, applying Up again recreates every table and unique index
            // with no rows in them.
            migrationBuilder.DropTable("TrackTables");
        }
    }
}
