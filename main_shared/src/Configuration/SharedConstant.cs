using System.Linq;

namespace main_shared.Configuration
{
    // This class is used to represent shared constant
    // These constants are initialized either code or MAUI for specific constants
    public static class SharedConstant
    {

        // Storage gestion files/folders

        // Used for automatic contact image transfer 
        public const string cContactFoldername = "contact";
        // Used to store temporary files not shared by sync
        public const string cTmpFolderName = "tmp";
        // Used to cache temporary files not shared by sync
        public const string cCacheFoldername = "cache";
        // Used to export pdf/jpg to initialize sharing
        public const string cExportPdfFoldername = "exportpdf";
        // Used to store json corpus files and index files to speed up search function
        public const string cCorpusFoldername = "corpus";
        // Used to automatic appointment files 
        public const string cAppointmentFoldername = "appointment";
        // Used to store export real/demo user notes before build the zip
        public const string cExportZipFoldername = "exportzip";
        // Used to store import zip file whose note will be store on user or demo account
        public const string cImportZipFoldername = "importzip";

        //Local DB Synchronisation regarding objects

        public const string cJsonFileNameExtension = "json";
        /// <summary>
        /// Json files use the extension without a dot, while some blob names such as this one
        /// include the full file name.
        /// </summary>
        public const string cJsonFileName = "oxfordtags.json";

        public const string cBlobPictureExtension = "jpg";
        public const string cBlobUserPictureDefault = "DefautAvatar.jpg";
        public const string cBlobImageExtension = "jpg";
        public const string cBlobLayerExtension = "png";
        public const string cBlobCorpusExtension = "ind";
        public const string cBlobZipExtension = "zip";
        public const string cSmartMarginImageName = "smartmargin.jpg";

        /// <summary>
        /// These values are counts, or seconds where the name says so: 300 s is 5 minutes and 1800
        /// s is 30 minutes.
        /// </summary>
        public const int cLevelOfSubfolder = 5;
        public const int cSynchroNormalDelaySeconds = 300;
        public const int cSynchroQuickDelaySeconds = 1;
        public const int cSynchroLongDelaySeconds = 1800;
        /// <summary>
        /// The download, upload and delete batch limits are applied separately, so up to 5, 3 and
        /// 20 blobs are handled per pass.
        /// </summary>
        public const int cSynchroPerBatchToPushed = 50;
        public const int cBlobSynchroDownloadBatchMax = 5;
        public const int cBlobSynchroUploadBatchMax = 3;
        public const int cBlobSynchroDeleteBatchMax = 20;

        /// <summary>
        /// 90 days must pass before a blob is deleted.
        /// </summary>
        public const int cBlobDaysBeforeDeleted = 90;

        public const int cBlobSynchroNormalPriority = 100;
        public const int cBlobSynchroLowPriority = 50;

        // when auto calendar synchro (note or card), notification inf ro scheduled
        public const int cDaysBeforeInExternalEventsRead = 10;

        // For HWR
        public const int cMaxColorValue = 14;
        public const int cMaxHWRNoteTitleBatch = 35;
        public const int cMaxHWRNoteFolderTitleBatch = 15;


        // Day of the week are different between .NET (sunday=0) and Java (Sunday=0)
        // This needed on .NET side to be on Java style to save in data
        public const int ScanSunday = 1;
        public const int ScanMonday = 2;
        public const int ScanTuesday = 4;
        public const int ScanWednesday = 8;
        public const int ScanThursday = 16;
        public const int ScanFriday = 32;
        public const int ScanSaturday = 64;
        public const int ScanAllWeek = 127;


        /// <summary>
        /// The notification ids give one fixed id per weekday, so scheduling a day again reuses the
        /// same id.
        /// </summary>
        public const string ScanMondayNotificationId = "S_ASJRPLA28_MONDAY";
        public const string ScanTuesdayNotificationId = "S_ASJRPLA28_TUESDAY";
        public const string ScanWednesdayNotificationId = "S_ASJRPLA28_WEDNESDAY";
        public const string ScanThursdayNotificationId = "S_ASJRPLA28_THURSDAY";
        public const string ScanFridayNotificationId = "S_ASJRPLA28_FRIDAY";
        public const string ScanSaturdayNotificationId = "S_ASJRPLA28_SATURDAY";
        public const string ScanSundayNotificationId = "S_ASJRPLA28_SUNDAY";


        // diary memo
        public const int RootDiaryFolder = 0;
        public const int JanuaryMonth = 1;
        public const int FebruaryMonth = 2;
        public const int MarchMonth = 3;
        public const int AprilMonth = 4;
        public const int MayMonth = 5;
        public const int JuneMonth = 6;
        public const int JulyMonth = 7;
        public const int AugustMonth = 8;
        public const int SeptemberMonth = 9;
        public const int OctoberMonth = 10;
        public const int NovemberMonth = 11;
        public const int DecemberMonth = 12;


        // Special root folder id
        public const string RootSharedFolderId = "SharedRootFolder";
        public const string RootReminderFolderId = "ReminderRootFolder";
        public const string RootUnfilledFolderId = "UnfilledRootFolder";
        public const string RootMemoFolderId = "MemoRootFolder";

        // Flashcard quiz
        public const int cMaxFlashcardPerSessionx = 15; // has no meaning in real life !

        // Number of days before deleting notification
        public const int cMaxNotificationDuration = 7;

        // Used to distinguish original received elements from modified ones when sharing up to four times same 
        // paper document.      
        public const int cSharingPaperIdOffset = 50000;

        // Use to generate sharing url link
        public const string cExternalUrlForSharingContact = "https://online.notebook-app.example/info/contact?"; // To be accessed from external web site on all platform
        public const string cMainUrl = "https://online.notebook-app.example/";
        public const string cMeldazaUrlForSharingContact = "meldazalink://contact?"; // To be accessed from inside on all platform
        public const string cInvitationDataScheme = "meldazalink";
        public const string cMeldazaLinkDataScheme = "meldazalink://";
        public const string cMeldazaDataScheme = "meldaza";

        // OneSignal host url
        public const string cMeldazaUrlForOneSignal = "meldazalink://onesignal";

        // OneSignal action for content type
        public const string cOneSignalActionNotification = "/notification";
        public const string cOneSignalActionCamera = "/camera";
        public const string cOneSignalActionCalendar = "/calendar";
        public const string cOneSignalActionSettings = "/settings";
        public const string cOneSignalActionSearch = "/search";


        // Empty guid for folder and title
        public const int cEmptyFolderID = 0;
        public const int cEmptyTitleID = 0;

        // Specific title for collecting words by OCR and HWR
        public const int cOCRTitleID = 999;
        public const string cUnknownTitle = "?";

        // For tag collection only
        public const int cOxStartIndex = 100;
        public const int cOxEndIndex = 202;

        // A4 page size
        public const float cScaleImagePdf = 1.0F;
        /// <summary>
        /// 1240 x 1754 pixels is an A4 page at 150 dpi, since 8.27 in x 150 ≈ 1240 and 11.69 in x
        /// 150 ≈ 1754.
        /// </summary>
        public const int cA4ImageWidth = 1240;
        public const int cA4ImageHeight = 1754;

        // Number of days before since band display in cards search
        public const int cNewsNotificationRange = 15;

        // Number of days before a new day doesn'm appear in main settings
        public const int cContactNotificationPeriod = 15;
        // Number of days before a new day doesn'm appear in main settings
        public const int cDocumentNotificationPeriod = 15;
        // Number of hours before a new scan doesn'm appear in main settings
        public const int cScanNotificationPeriod = 24;
        // Number of hours before a new scan doesn'm appear in main settings
        public const int cReminderNotificationPeriod = 8;

        // For notification
        public const int cMaximumCharacterNotificationTitle = 30;
        /// <summary>
        /// This format depends on culture; "ddd" and "MMM" produce localised day and month names.
        /// </summary>
        public const string cNotificationDateFormat = "ddd,dd MMM yyyy HH:mm";

        // For sync statistics troubleshot
        public const int cValuesSizeForTracker = 35;
        public const string cLastDateSeparator = "-";

        // Current version of CGU to compare while starting app if new one should be accepted
        public const int cCGUVersion = 30; // use int to avoid issue

        // Delay before close toast error displayed for long time
        public const int cShowToastErrorLongDelayMinutes = 5;

        // Delay 100 milliseconds without any delay/skip when xamarin.forms share i.e. sharing image bug
        public const int cSharePdfDelay = 100;


        // URL for privacy/cgu webpage
        public const string cPrivacyPartURL = "/info/privacy/";
        /// <summary>
        /// These URL parts start with "/" while cMainUrl ends with "/", so joining them as plain
        /// strings gives a doubled slash.
        /// </summary>
        public const string cCguPartURL = "/info/cgu/";
        public const string cBlogPartURL = "/blog/";

        // Url for faq
        public const string cFaqURL = "https://help.notebook-app.example/hc/";

        // URL for frequent updates
        public const string cOxfordSiteUrl = "https://www.notebook-app.example/";

        // default color for events
        public const int cDefaultEventColor = 0;

        // Welcome note title
        public const string cWelcomeNoteImageName = "Welcome-notes-"; // completed by locale code

        // Demo note
        public const int cDemoNotePageNumber = 6;
        /// <summary>
        /// The demo page size of 1125 x 1625 is used for paper id 150 instead of the A4 size.
        /// </summary>
        public const int cDemoNotePagePaperId = 150; // Write Moleskine correct width/height
        public const int cDemoNotePageWidth = 1125;
        public const int cDemoNotePageHeight = 1625;

        // Stored into database with name wich may change each update -- unless it is the real name chop extension
        public const string cDemoNoteFoldername = "DemoNote";
    }
}
