/*
 * Declares the preference keys and default values for per-device and per-user settings as
 * compile-time constants, mostly in pairs of a key string and its default. Every key that has a
 * default follows a type prefix: $S_ keys pair with string defaults, $B_ with bool and $I_ with
 * int. Anyone reading or writing a setting needs to use the matching C# type. Because these are
 * const fields, C# copies their values into each calling assembly at compile time, so changing a
 * value only takes effect where callers are rebuilt. The class holds no state and has no methods;
 * it only supplies names and starting values.
 */
namespace main_shared.Configuration
{
    // This class is used to represent preferences for current device/user
    // These constants are initialized once by MAUI in SettingsConfiguration
    // then all are loaded to local memory cache by SettingsHandler
    // These constants corresponds to keys saved in preferences (SettingsManager, SettingsHandler)
    public static class SettingsConstant
    {
        /// <summary>
        /// Key for local settings (main user email address)
        /// </summary>
        public const string cUserEmailAddressKey = "$S_UserEmailAddress";
        /// <summary>
        /// Both email defaults and the language default are empty strings, unlike the English text
        /// defaults further down. Code comparing a stored address with this default is comparing
        /// against a zero-length string, not null.
        /// </summary>
        public const string defaultUserEmailAddressValue = "";

        /// <summary>
        /// The backup address is stored under its own $S_ key, separate from the main address, so
        /// each can be written without touching the other.
        /// </summary>
        public const string cBackupEmailAddressKey = "$S_BackupEmailAddress";
        public const string defaultBackupEmailAddressValue = "";

        /// <summary>
        /// Key for local settings (language)
        /// </summary>
        public const string cLanguageKey = "$S_Language";
        /// <summary>
        /// The language default is empty, like the email defaults, rather than a language name.
        /// </summary>
        public const string defaultLanguageValue = "";

        // local used specific setting key
        public const string cSyncCalendarActiveKey = "$B_SyncCalendarActive";
        /// <summary>
        /// Calendar sync starts switched off until the user turns it on.
        /// </summary>
        public const bool defaultSyncCalendarActiveValue = false;

        /// <summary>
        /// This $B_ flag starts false. A fresh set of preferences therefore reports the database as
        /// not yet synchronized.
        /// </summary>
        public const string cDatabaseSynchronizedDoneKey = "$B_DatabaseSynchronizedDone";
        public const bool defaultDatabaseSynchronizedDoneValue = false;

        /// <summary>
        /// The three external calendar keys (name, id and account name) each default to empty. They
        /// are separate entries, so clearing one leaves the other two as they were.
        /// </summary>
        public const string cExternalCalendarNameKey = "$S_ExternalCalendarName";
        public const string defaultExternalCalendarNameValue = "";

        public const string cExternalCalendarIdKey = "$S_ExternalCalendarId";
        public const string defaultExternalCalendarIdValue = "";

        public const string cExternalCalendarAccountNameKey = "$S_ExternalCalendarAccountName";
        public const string defaultExternalCalendarAccountNameValue = "";


        /// <summary>
        /// The scan reminder starts off, but the day set and time below still carry defaults.
        /// Enabling the reminder therefore has a complete schedule without further input.
        /// </summary>
        public const string cRemindMeToScanActiveKey = "$B_RemindMeToScanActive";
        public const bool defaultRemindMeToScanActiveValue = false;

        /// <summary>
        /// 127 is the sum of the seven day bits in SharedConstant: 1+2+4+8+16+32+64, which equals
        /// ScanAllWeek. Days combine by OR: Monday plus Friday gives 2|32 = 34, and Sunday alone
        /// gives 1. All seven bits fit easily in an int.
        /// </summary>
        public const string cRemindMeToScanDaysKey = "$I_RemindMeToScanDays";
        public const int defaultRemindMeToScanDaysValue = 127;

        /// <summary>
        /// 1080 is 18 × 60, so this value counts minutes rather than hours. The key name repeats
        /// the doubled "HourMinutes" form, and the default's constant name ends in "KValue".
        /// </summary>
        public const string cRemindMeToScanHourMinutesKey = "$I_RemindMeToScanHourMinutes";
        public const int defaultRemindMeToScanHourMinutesKValue = 1080; // 1080=> 18 hours

        /// <summary>
        /// The Evernote master switch defaults to false, while both export sub-options below
        /// default to true. When the switch is turned on, notes and folder names are already
        /// selected for export.
        /// </summary>
        public const string cEvernoteActiveKey = "$B_EvernoteActive";
        public const bool defaultEvernoteActiveValue = false;

        public const string cEvernoteExportNotesActiveKey = "$B_EvernoteExportNotesActive";
        public const bool defaultEvernoteExportNotesActiveValue = true;

        public const string cEvernoteExportFoldernamesActiveKey = "$B_EvernoteExportFoldernamesActive";
        public const bool defaultEvernoteExportFoldernamesActiveValue = true;

        /// <summary>
        /// The classification switches for notes, cards and flashcards all default to true.
        /// </summary>
        public const string cNotesClassificationActiveKey = "$B_NotesClassificationActive";
        public const bool defaultNotesClassificationActiveValue = true;

        public const string cCardsClassificationActiveKey = "$B_CardsClassificationActive";
        public const bool defaultCardsClassificationActiveValue = true;

        public const string cFlashcardsClassificationActiveKey = "$B_FlashcardsClassificationActive";
        public const bool defaultFlashcardsClassificationActiveValue = true;

        public const string cGeoLocalisationActiveKey = "$B_GeoLocalisationActive";
        public const bool defaultGeoLocalisationActiveValue = true;

        /// <summary>
        /// Wi-Fi-only restriction defaults to off, while geolocation above defaults to on.
        /// </summary>
        public const string cRestrictToWifiOnlyActiveKey = "$B_RestrictToWifiOnlyActive";
        public const bool defaultRestrictToWifiOnlyActiveValue = false;

        public const string cReminderPopupActiveKey = "$B_cReminderPopupActive";
        public const bool defaultReminderPopupActiveValue = true;

        public const string cSoundAlertsActiveKey = "$B_SoundAlertsActive";
        public const bool defaultSoundAlertsActiveValue = true;

        /// <summary>
        /// The alert lead time is an $I_ value in minutes and defaults to 0.
        /// </summary>
        public const string cDurationBeforeAlertMinutesKey = "$I_DurationBeforeAlertMinutes";
        public const int defaultDurationBeforeAlertMinutesValue = 0;


        /// <summary>
        /// These eight App* keys describe the device and app build. Unlike the other keys, none of
        /// them has a default constant in this class, and all use the $S_ string prefix.
        /// </summary>
        public const string cAppDeviceUUIDKey = "$S_AppDeviceUUID";
        public const string cAppPlateformKey = "$S_AppPlateform";
        public const string cAppOsVersionKey = "$S_AppOsVersion";
        public const string cAppLocaleKey = "$S_AppLocale";
        public const string cAppBrandKey = "$S_AppBrand";
        public const string cAppModelKey = "$S_AppModel";
        public const string cAppScreenSizeKey = "$S_AppScreenSize";
        public const string cAppVersionKey = "$S_AppVersion";


        /// <summary>
        /// Unlike the other keys, the stored string itself ends in "Key". Searching for the stored
        /// name needs "$S_CorpuslastDateTimeKey", not a version without the suffix. Its default is
        /// empty rather than a fixed date string like the sync dates near the end of the class.
        /// </summary>
        public const string cCorpuslastDateTimeKey = "$S_CorpuslastDateTimeKey";
        public const string defaultCorpuslastDateTimeValue = "";


        /// <summary>
        /// The first-flashcard help shows by default and is a $B_ flag. Setting it false is the
        /// only change a "don't show again" choice needs to store.
        /// </summary>
        public const string cHelpFirstFlashcardActiveKey = "$B_HelpFirstFlashcardActive";
        public const bool defaultHelpFirstFlashcardActiveValue = true;

        /// <summary>
        /// The three profile option keys are $I_ integers, and each defaults to 0.
        /// </summary>
        public const string cUserProfileOptionsKey = "$I_UserProfileOptions";
        public const int defaultUserProfileOptionsValue = 0;
        public const string cUserProfileAgeOptionsKey = "$I_UserProfileAgeOptions";
        public const int defaultUserProfileAgeOptionsValue = 0;
        public const string cUserProfileProOptionsKey = "$I_UserProfileProOptions";
        public const int defaultUserProfileProOptionsValue = 0;

        /// <summary>
        /// The three tutorial flags default to true. The flashcard one is stored as
        /// "$B_FlashCardTutorialActive" with a capital C, which differs from its constant name, so
        /// search by the exact string.
        /// </summary>
        public const string cNoteTutorialActiveKey = "$B_NoteTutorialActive";
        public const bool defaultNoteTutorialActiveValue = true;

        public const string cCardTutorialActiveKey = "$B_CardTutorialActive";
        public const bool defaultCardTutorialActiveValue = true;

        public const string cFlashcardTutorialActiveKey = "$B_FlashCardTutorialActive";
        public const bool defaultFlashcardTutorialActiveValue = true;

        // Camera messages
        public const string cCamTargetMarkerKey = "$S_CamTargetMarker";
        /// <summary>
        /// Camera status texts are kept as $S_ string preferences like any other setting, with
        /// English defaults. Each text has its own key, so one message can be replaced without
        /// affecting the rest.
        /// </summary>
        public const string defaultCamTargetMarkerValue = "Target the 4 markers...";
        public const string cCamTargetPageKey = "$S_CamTargetPage";
        public const string defaultCamTargetPageValue = "Target the A4 page...";
        public const string cCamProcessingKey = "$S_CamProcessing";
        public const string defaultCamProcessingValue = "Processing image...";
        public const string cCamNotDetectedKey = "$S_CamNotDetected";
        public const string defaultCamNotDetectedValue = "Markers not detected!";
        public const string cCamNotSameTypeKey = "$S_CamNotSameType";
        public const string defaultCamNotSameTypeValue = "Not the same document type !";
        public const string cCamErrorKey = "$S_CamError";
        public const string defaultCamErrorValue = "MELDAZA® needs to access your camera. Go to Settings > MELDAZA.";

        // Help flashcard message
        public const string cHelpFCGotItKey = "$S_HelpFCGotIt";
        /// <summary>
        /// These two help-dialog button texts follow the same key-plus-English-default pattern as
        /// the camera messages.
        /// </summary>
        public const string defaultHelpFCGotItValue = "Got It !";
        public const string cHelpFCDontShowKey = "$S_HelpFCDontShow";
        public const string defaultHelpFCDontShowValue = "Don't show me this message again";

        // Reminder notification strings
        public const string cYouHaveAReminderKey = "$S_YouHaveAReminder";
        /// <summary>
        /// There are four reminder texts: a generic one, one for a diary page, one for a memo and
        /// one for a scan reminder. Each has its own key and default.
        /// </summary>
        public const string defaultYouHaveAReminderValue = "You have a reminder";
        public const string cYouHaveAReminderDiaryKey = "$S_YouHaveAReminderDiary";
        public const string defaultYouHaveAReminderDiaryValue = "You have a reminder on a diary page";
        public const string cYouHaveAReminderMemoKey = "$S_YouHaveAReminderMemo";
        public const string defaultYouHaveAReminderMemoValue = "You have a reminder on a memo";
        public const string cYouHaveAReminderToScanKey = "$S_YouHaveAReminderToScan";
        public const string defaultYouHaveAReminderToScanValue = "You have a reminder to scan";

        /// <summary>
        /// These hold default names for new items. The constant names vary, for example
        /// cDefaultDefaultFlashcardnameKey, but each stored key is "$S_Default" followed by the
        /// item.
        /// </summary>
        public const string cDefaultNotenameKey = "$S_DefaultNotename";
        public const string defaultDefaultNotenameValue = "Note";

        public const string cDefaultDemoNotenameKey = "$S_DefaultDemoNotename";
        public const string defaultDefaultDemoNotenameValue = "Welcome Note";

        public const string cDefaultCardnameKey = "$S_DefaultCardname";
        public const string defaultDefaultCardnameValue = "Card";

        public const string cDefaultDefaultFlashcardnameKey = "$S_DefaultFlashcardname";
        public const string defaultDefaultFlashcardnameValue = "Flashcard";

        /// <summary>
        /// The default folder names are upper case ("MY NOTES", "MY CARDS", "MY FLASHCARDS",
        /// "DECK"), unlike the title-case special folders below.
        /// </summary>
        public const string cDefaultNoteFoldernameKey = "$S_DefaultNoteFoldername";
        public const string defaultDefaultNoteFoldernameValue = "MY NOTES";

        public const string cDefaultCardFoldernameKey = "$S_DefaultCardFoldername";
        public const string defaultDefaultCardFoldernameValue = "MY CARDS";

        public const string cDefaultFlashcardFoldernameKey = "$S_DefaultFlashcardFoldername";
        public const string defaultDefaultFlashcardFoldernameValue = "MY FLASHCARDS";

        public const string cDefaultFlashcardDeckKey = "$S_DefaultFlashcardDeck";
        public const string defaultDefaultFlashcardDeckValue = "DECK";

        /// <summary>
        /// These five special-folder display names use the $S_…Foldername pattern. The diary
        /// constant is named cSharedDairyPagesFoldernameKey, but its stored string is
        /// "$S_DairyPagesFoldername" with no "Shared".
        /// </summary>
        public const string cUnfiledFoldernameKey = "$S_UnfiledFoldername";
        public const string defaultUnfiledFoldernameValue = "Unfiled";

        public const string cWithReminderFoldernameKey = "$S_WithReminderFoldername";
        public const string defaultWithReminderFoldernameValue = "With Reminder";

        public const string cSharedWithMeFoldernameKey = "$S_SharedWithMeFoldername";
        public const string defaultSharedWithMeFoldernameValue = "Shared With Me";

        public const string cMyMemosFoldernameKey = "$S_MyMemosFoldername";
        public const string defaultMyMemosFoldernameValue = "My Memos";

        public const string cSharedDairyPagesFoldernameKey = "$S_DairyPagesFoldername";
        public const string defaultDairyPagesFoldernameValue = "Dairy Pages";


        /// <summary>
        /// These three colour-folder labels are separate keys from the "MY …" default folder names
        /// above, with shorter upper-case defaults.
        /// </summary>
        public const string cColorNoteFoldernameKey = "$S_ColorNoteFoldername";
        public const string defaultColorNoteFoldernameValue = "NOTES";

        public const string cCardFoldernameKey = "$S_CardFoldername";
        public const string defaultCardFoldernameValue = "CARDS";

        public const string cFlashcardFoldernameKey = "$S_FlashcardFoldername";
        public const string defaultFlashcardFoldernameValue = "FLASHCARDS";

        /// <summary>
        /// The fourteen colour-name entries from here to cP523UKey match
        /// SharedConstant.cMaxColorValue, which is also 14. Each stored key is "$S_" plus the part
        /// of the constant name between "c" and "Key", for example cP375UKey gives "$S_P375U".
        /// </summary>
        public const string cPWHITEUKey = "$S_PWHITEU";
        public const string defaultPWHITEUValue = "WHITE";

        public const string cP1788UKey = "$S_P1788U";
        public const string defaultP1788UValue = "RED";

        public const string cP101UKey = "$S_P101U";
        public const string defaulP101UValue = "YELLOW";

        public const string cP151UKey = "$S_P151U";
        public const string defaultP151UValue = "ORANGE";

        public const string cP1775UKey = "$S_P1775U";
        public const string defaultP1775UValue = "LIGHT PINK";

        public const string cBLACKUKey = "$S_BLACKU";
        public const string defaultBLACKUValue = "BLACK";

        public const string cP225UKey = "$S_P225U";
        public const string defaultP225UValue = "FUCHSIA PIN";

        public const string cP3255UKey = "$S_P3255U";
        public const string defaultP3255UValue = "ICE MINT";

        public const string cP375UKey = "$S_P375U";
        public const string defaultP375UValue = "GREEN";

        public const string cP298UKey = "$S_P298U";
        public const string defaultP298UValue = "TURQUOISE";

        public const string cP307UKey = "$S_P307U";
        public const string defaultP307UValue = "NAVY BLUE";

        public const string cPPURPLEUKey = "$S_PPURPLEU";
        public const string defaultPPURPLEUValue = "PURPLE";

        public const string cP2655UKey = "$S_P2655U";
        public const string defaultP2655UValue = "VIOLET";

        public const string cP523UKey = "$S_P523U";
        public const string defaultP523UValue = "LILAC";


        /// <summary>
        /// The cOX constant names drop the usual "Key" suffix. Each stored key is cOxMatchingKey
        /// ("$S_Ox") followed by a three-digit id, for example "$S_Ox" + "117" gives "$S_Ox117",
        /// which is cOX117 with default "Internet". Ids run contiguously from 100 to 135, then jump
        /// to 202.
        /// </summary>
        public const string cOX100 = "$S_Ox100";
        public const string defaultOX100Value = "Address book";

        public const string cOX101 = "$S_Ox101";
        public const string defaultOX101Value = "Timetable";

        public const string cOX102 = "$S_Ox102";
        public const string defaultOX102Value = "Grade record sheet";

        public const string cOX103 = "$S_Ox103";
        public const string defaultOX103Value = "Subjects and Teachers";

        public const string cOX104 = "$S_Ox104";
        public const string defaultOX104Value = "Exams";

        public const string cOX105 = "$S_Ox105";
        public const string defaultOX105Value = "Absences";

        public const string cOX106 = "$S_Ox106";
        public const string defaultOX106Value = "Permits";

        public const string cOX107 = "$S_Ox107";
        public const string defaultOX107Value = "Communication";

        public const string cOX108 = "$S_Ox108";
        public const string defaultOX108Value = "Loans";

        public const string cOX109 = "$S_Ox109";
        public const string defaultOX109Value = "Bibliography";

        public const string cOX110 = "$S_Ox110";
        public const string defaultOX110Value = "Culture and Art";

        public const string cOX111 = "$S_Ox111";
        public const string defaultOX111Value = "Sport";

        public const string cOX112 = "$S_Ox112";
        public const string defaultOX112Value = "My money";

        public const string cOX113 = "$S_Ox113";
        public const string defaultOX113Value = "Memo";

        public const string cOX114 = "$S_Ox114";
        public const string defaultOX114Value = "My works";

        public const string cOX115 = "$S_Ox115";
        public const string defaultOX115Value = "Important dates";

        public const string cOX116 = "$S_Ox116";
        public const string defaultOX116Value = "Birthdays";

        public const string cOX117 = "$S_Ox117";
        public const string defaultOX117Value = "Internet";

        public const string cOX118 = "$S_Ox118";
        public const string defaultOX118Value = "WeekList";

        public const string cOX119 = "$S_Ox119";
        public const string defaultOX119Value = "MonthList";

        public const string cOX120 = "$S_Ox120";
        public const string defaultOX120Value = "Tehers";

        public const string cOX121 = "$S_Ox121";
        public const string defaultOX121Value = "To-do list";

        public const string cOX122 = "$S_Ox122";
        public const string defaultOX122Value = "Directory";

        public const string cOX123 = "$S_Ox123";
        public const string defaultOX123Value = "Month";

        public const string cOX124 = "$S_Ox124";
        public const string defaultOX124Value = "Week"; 

        public const string cOX125 = "$S_Ox125";
        public const string defaultOX125Value = "Annual planner";

        public const string cOX126 = "$S_Ox126";
        public const string defaultOX126Value = "Training sessions";

        public const string cOX127 = "$S_Ox127";
        public const string defaultOX127Value = "Class lists"; // first printed line second column => printed on formular page

        public const string cOX128 = "$S_Ox128";
        public const string defaultOX128Value = "Important events records";

        public const string cOX129 = "$S_Ox129";
        public const string defaultOX129Value = "Record sheets for grades";

        public const string cOX130 = "$S_Ox130";
        public const string defaultOX130Value = "Record of attendance";

        public const string cOX131 = "$S_Ox131";
        public const string defaultOX131Value = "Pupil information sheets";

        public const string cOX132 = "$S_Ox132";
        public const string defaultOX132Value = "Information sheets";

        public const string cOX133 = "$S_Ox133";
        public const string defaultOX133Value = "Calendar";

        public const string cOX134 = "$S_Ox134";
        public const string defaultOX134Value = "Planning";

        public const string cOX135 = "$S_Ox135";
        public const string defaultOX135Value = "Student lists";

        /// <summary>
        /// Together with 100, id 202 marks the ends of SharedConstant's cOxStartIndex to
        /// cOxEndIndex range. Ids 136 to 201 inside that range have no constant in this class.
        /// </summary>
        public const string cOX202 = "$S_Ox202";
        public const string defaultOX202Value = "Quick notes"; // No print doc id

        // convention
        public const string cOxMatchingKey = "$S_Ox"; // INT+3 digits note id

        /// <summary>
        /// Notes have three revision labels, from not revised through in progress to revised.
        /// </summary>
        public const string cNoteNotRevisedKey = "$S_NoteNotRevised";
        public const string defaultNoteNotRevisedValue = "Had a look";
        public const string cNoteOnRevisedKey = "$S_NoteOnRevised";
        public const string defaultNoteOnRevisedValue = "Nearly there";
        public const string cNoteRevisedKey = "$S_NoteRevised";
        public const string defaultNoteRevisedValue = "Nailed it!";

        /// <summary>
        /// Cards repeat the same three default texts as notes but under their own keys, so each
        /// side can be relabelled without changing the other.
        /// </summary>
        public const string cCardNotRevisedKey = "$S_CardNotRevised";
        public const string defaultCardNotRevisedValue = "Had a look";
        public const string cCardOnRevisedKey = "$S_CardOnRevised";
        public const string defaultCardOnRevisedValue = "Nearly there";
        public const string cCardRevisedKey = "$S_CardRevised";
        public const string defaultCardRevisedValue = "Nailed it!";


        // Names of month for calendar control
        public const string cJanuaryMonthKey = "$S_JanuaryMonth";
        /// <summary>
        /// There are twelve month-name keys in calendar order, matching SharedConstant's
        /// JanuaryMonth = 1 through DecemberMonth = 12.
        /// </summary>
        public const string defaultJanuaryMonthValue = "January";
        public const string cFebruaryMonthKey = "$S_FebruaryMonth";
        public const string defaultFebruaryMonthValue = "February";
        public const string cMarchMonthKey = "$S_MarchMonth";
        public const string defaultMarchMonthValue = "March";
        public const string cAprilMonthKey = "$S_AprilMonth";
        public const string defaultAprilMonthValue = "April";
        public const string cMayMonthKey = "$S_MayMonth";
        public const string defaultMayMonthValue = "May";
        public const string cJuneMonthKey = "$S_JuneMonth";
        public const string defaultJuneMonthValue = "June";
        public const string cJulyMonthKey = "$S_JulyMonth";
        public const string defaultJulyMonthValue = "July";
        public const string cAugustMonthKey = "$S_AugustMonth";
        public const string defaultAugustMonthValue = "August";
        public const string cSeptemberMonthKey = "$S_SeptemberMonth";
        public const string defaultSeptemberMonthValue = "September";
        public const string cOctoberMonthKey = "$S_OctoberMonth";
        public const string defaultOctoberMonthValue = "October";
        public const string cNovemberMonthKey = "$S_NovemberMonth";
        public const string defaultNovemberMonthValue = "November";
        public const string cDecemberMonthKey = "$S_DecemberMonth";
        public const string defaultDecemberMonthValue = "December";


        /// <summary>
        /// Before the first scan, the done flag is false and the paper id is 0.
        /// </summary>
        public const string cFirstScanDoneKey = "$B_FirstScanDone";
        public const bool defaultFirstScanDoneValue = false;

        public const string cFirstScanPaperIDKey = "$I_FirstScanPaperID";
        public const int defaultFirstScanPaperIDValue = 0;

        public const string cFirstScanProductTypeKey = "$S_FirstScanPaperProductType";
        /// <summary>
        /// These three first-scan details default to the literal "unknown", not the empty string
        /// most other text keys use. A check for "not yet recorded" must compare against that word.
        /// </summary>
        public const string defaultFirstScanProductTypeValue = "unknown";

        public const string cFirstScanCategoryKey = "$S_FirstScanPaperCategory";
        public const string defaultFirstScanCategoryValue = "unknown";

        public const string cFirstScanBrandKey = "$S_FirstScanPaperBrand";
        public const string defaultFirstScanBrandValue = "unknown";


        // For data synchronization of welcome notes
        public const string cWelcomeLastDateKey = "$S_WelcomeLastDate";
        /// <summary>
        /// The welcome-note sync marker is a date-only string.
        /// </summary>
        public const string defaultWelcomeLastDateValue = "01/01/2000";

        // For data synchronization of HWR titles
        public const string cHWRLastNoteTitleDateKey = "$S_HWRLastNoteTitleDate";
        /// <summary>
        /// Both HWR title markers carry a time and a UTC offset as well as a date. Any code parsing
        /// them needs a different format from the date-only markers around them.
        /// </summary>
        public const string defaultHWRLastNoteTitleDateValue = "01/01/2000 00:00:00 +00:00";
        public const string cHWRLastNoteFolderTitleDateKey = "$S_HWRLastNoteFolderTitleDate";
        public const string defaultHWRLastNoteFolderTitleDateValue = "01/01/2000 00:00:00 +00:00";

        // For migration popup date
        public const string cMigrationPopUpDateKey = "$S_MigrationPopUpDate";
        /// <summary>
        /// The migration and quiz popup markers default to the same date-only string.
        /// </summary>
        public const string defaultMigrationPopUpDateKeyValue = "01/01/2000";

        // For next quiz popup date
        public const string cQuizPopUpDateKey = "$S_QuizPopUpDate"; 
        public const string defaultQuizPopUpDateKeyValue = "01/01/2000";

        // On Product data synchro date
        public const string cOneSignalLastDateKey = "$S_OneSignalLastDate";
        /// <summary>
        /// The OneSignal sync marker uses the same date-only default.
        /// </summary>
        public const string defaultOneSignalLastDateValue = "01/01/2000";


        // First App Launch date
        public const string cFirstLaunchDateKey = "$S_FirstLaunchDate";
        /// <summary>
        /// The first-launch marker also defaults to that date-only string, not an empty value.
        /// </summary>
        public const string defaultFirstLaunchDateDateValue = "01/01/2000";

        /// <summary>
        /// Both help prompts start enabled. The sharing default's constant name lacks the "Value"
        /// suffix used by the others, so search for defaultShowHelpSharing as written.
        /// </summary>
        public const string cShowHelpScanKey = "$B_ShowHelpScan";
        public const bool defaultShowHelpScanValue = true;

        public const string cShowHelpSharingKey = "$B_ShowHelpSharing";
        public const bool defaultShowHelpSharing = true;

    }
}
