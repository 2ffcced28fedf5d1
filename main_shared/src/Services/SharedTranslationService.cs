/*
 * Exposes localized interface texts, a few saved date strings and two help flags as synchronous
 * properties backed by an asynchronous platform settings store. Each getter reads one settings key
 * through _getStringValue or _getBoolValue and falls back to a built-in English default when the
 * store returns null. Each setter blocks until the matching write helper finishes. The settings
 * service is resolved once from the DryIoc container in the constructor and shared by every
 * property and helper, while the two language-reading methods resolve it again on each call.
 * Separate async methods handle the stored language, revision terms and special-folder names, and
 * a static array maps folder ids from 100 upward to fixed English names.
 */
using main_shared.Domain.Plateform;
using main_shared.Domain.Services;
using System;
using System.Threading.Tasks;
using DryIoc;

namespace main_shared.Services
{
    /// <summary>
    /// Every property is a thin wrapper around one settings key, so the key string is the persisted
    /// contract, not the property name. If a key string changes, values saved under the old key can
    /// no longer be reached, and the getter silently returns its English default instead.
    /// </summary>
    public class SharedTranslationService : ISharedTranslationService
    {
        /// <summary>
        /// Settings store used by every property through the four private helpers. It is null when
        /// the container has no ISettingsPlatformService registration, and then each helper call
        /// throws NullReferenceException, which callers see wrapped in an AggregateException.
        /// </summary>
        private readonly ISettingsPlatformService _settingsPlateformeService;
        /// <summary>
        /// Kept after construction so IsLanguageInitializedAsync and GetLanguageAsync can resolve
        /// the settings service again on every call.
        /// </summary>
        private readonly IContainer _containerService;
        
        //The default translation in english
        public string CamTargetMarkerText
        {
            // Task.Run starts the async read on a thread-pool thread, so its inner awaits do not
            // need to resume on the caller's synchronization context while the caller is blocked
            // on .Result. Any exception from the store comes out of .Result wrapped in an
            // AggregateException. Every property below uses this same pattern.
            get => Task.Run(async () => await _getStringValue("$S_CamTargetMarker", "Target the 4 markers...")).Result;
            // Wait returns only after the write task has completed, and it rethrows any store
            // failure wrapped in an AggregateException. Keys starting with $S_ hold strings and
            // keys starting with $B_ hold booleans.
            set => Task.Run(async () => await _setStringValue("$S_CamTargetMarker", value)).Wait();
        }
        
        public string CamTargetPageText
        {
            get => Task.Run(async () => await _getStringValue("$S_CamTargetPage", "Target the A4 page...")).Result;
            set => Task.Run(async () => await _setStringValue("$S_CamTargetPage", value)).Wait();
        }
        public string CamProcessingText
        {
            get => Task.Run(async () => await _getStringValue("$S_CamProcessing", "Processing image...")).Result;
            set => Task.Run(async () => await _setStringValue("$S_CamProcessing", value)).Wait();
        }
        public string CamNotDetectedText
        {
            get => Task.Run(async () => await _getStringValue("$S_CamNotDetected", "Markers not detected!")).Result;
            set => Task.Run(async () => await _setStringValue("$S_CamNotDetected", value)).Wait();
        }
        public string CamNotSameTypeText
        {
            get => Task.Run(async () => await _getStringValue("$S_CamNotSameType", "Not the same document type !")).Result;
            set => Task.Run(async () => await _setStringValue("$S_CamNotSameType", value)).Wait();
        }
        public string CamErrorText
        {
            get => Task.Run(async () => await _getStringValue("$S_CamError", "MELDAZA® needs to access your camera. Go to Settings > MELDAZA.")).Result;
            set => Task.Run(async () => await _setStringValue("$S_CamError", value)).Wait();
        }
        /// <summary>
        /// The two help-dialog texts use keys that start with $S_HelpFC, not $S_Cam, even though
        /// the property names start with Cam.
        /// </summary>
        public string CamHelpFCGotItText
        {
            get => Task.Run(async () => await _getStringValue("$S_HelpFCGotIt", "Got It !")).Result;
            set => Task.Run(async () => await _setStringValue("$S_HelpFCGotIt", value)).Wait();
        }
        public string CamHelpFCDontShowText {
            get => Task.Run(async () => await _getStringValue("$S_HelpFCDontShow", "Don't show me this message again")).Result;
            set => Task.Run(async () => await _setStringValue("$S_HelpFCDontShow", value)).Wait();
        }

        /// <summary>
        /// Default item and folder names. Only null from the store triggers the English fallback in
        /// _getStringValue, so a stored empty string comes back as an empty name.
        /// </summary>
        public string DefaultNotenameText
        {
            get => Task.Run(async () => await _getStringValue("$S_DefaultNotename", "Note")).Result;
            set => Task.Run(async () => await _setStringValue("$S_DefaultNotename", value)).Wait();
        }
        public string DefaultDemoNotenameText
        {
            get => Task.Run(async () => await _getStringValue("$S_DefaultDemoNotename", "Welcome Note")).Result;
            set => Task.Run(async () => await _setStringValue("$S_DefaultDemoNotename", value)).Wait();
        }
        public string DefaultCardnameText
        {
            get => Task.Run(async () => await _getStringValue("$S_DefaultCardname", "Card")).Result;
            set => Task.Run(async () => await _setStringValue("$S_DefaultCardname", value)).Wait();
        }
        public string DefaultFlashcardnameText
        {
            get => Task.Run(async () => await _getStringValue("$S_DefaultFlashcardname", "Flashcard")).Result;
            set => Task.Run(async () => await _setStringValue("$S_DefaultFlashcardname", value)).Wait();
        }
        public string DefaultNoteFoldernameText
        {
            get => Task.Run(async () => await _getStringValue("$S_DefaultNoteFoldername", "MY NOTES")).Result;
            set => Task.Run(async () => await _setStringValue("$S_DefaultNoteFoldername", value)).Wait();
        }
        public string DefaultCardFoldernameText
        {
            get => Task.Run(async () => await _getStringValue("$S_DefaultCardFoldername", "MY CARDS")).Result;
            set => Task.Run(async () => await _setStringValue("$S_DefaultCardFoldername", value)).Wait();
        }
        public string DefaultFlashcardFoldernameText
        {
            get => Task.Run(async () => await _getStringValue("$S_DefaultFlashcardFoldername", "MY FLASHCARDS")).Result;
            set => Task.Run(async () => await _setStringValue("$S_DefaultFlashcardFoldername", value)).Wait();
        }
        public string DefaultFlashcardDeckText
        {
            get => Task.Run(async () => await _getStringValue("$S_DefaultFlashcardDeck", "DECK")).Result;
            set => Task.Run(async () => await _setStringValue("$S_DefaultFlashcardDeck", value)).Wait();
        }
        /// <summary>
        /// Names of fixed folders. Each one has a setter, so a stored translation replaces the
        /// English default until another value is written under the same key.
        /// </summary>
        public string UnfiledFoldernameText
        {
            get => Task.Run(async () => await _getStringValue("$S_UnfiledFoldername", "Unfiled")).Result;
            set => Task.Run(async () => await _setStringValue("$S_UnfiledFoldername", value)).Wait();
        }
        public string WithReminderFoldernameText
        {
            get => Task.Run(async () => await _getStringValue("$S_WithReminderFoldername", "With Reminder")).Result;
            set => Task.Run(async () => await _setStringValue("$S_WithReminderFoldername", value)).Wait();
        }
        public string SharedWithMeFoldernameText
        {
            get => Task.Run(async () => await _getStringValue("$S_SharedWithMeFoldername", "Shared With Me")).Result;
            set => Task.Run(async () => await _setStringValue("$S_SharedWithMeFoldername", value)).Wait();
        }
        public string MyMemosFoldernameText
        {
            get => Task.Run(async () => await _getStringValue("$S_MyMemosFoldername", "My Memos")).Result;
            set => Task.Run(async () => await _setStringValue("$S_MyMemosFoldername", value)).Wait();
        }
        public string DairyPagesFoldernameText
        {
            get => Task.Run(async () => await _getStringValue("$S_DairyPagesFoldername", "Dairy Pages")).Result;
            set => Task.Run(async () => await _setStringValue("$S_DairyPagesFoldername", value)).Wait();
        }
        /// <summary>
        /// The three Color folder texts have defaults in upper case. The card and flashcard
        /// properties below store under $S_CardFoldername and $S_FlashcardFoldername, keys without
        /// the Color part of their property names.
        /// </summary>
        public string ColorNoteFoldernameText
        {
            get => Task.Run(async () => await _getStringValue("$S_ColorNoteFoldername", "NOTES")).Result;
            set => Task.Run(async () => await _setStringValue("$S_ColorNoteFoldername", value)).Wait();
        }
        public string ColorCardFoldernameText
        {
            get => Task.Run(async () => await _getStringValue("$S_CardFoldername", "CARDS")).Result;
            set => Task.Run(async () => await _setStringValue("$S_CardFoldername", value)).Wait();
        }
        public string ColorFlashcardFoldernameText
        {
            get => Task.Run(async () => await _getStringValue("$S_FlashcardFoldername", "FLASHCARDS")).Result;
            set => Task.Run(async () => await _setStringValue("$S_FlashcardFoldername", value)).Wait();
        }
        /// <summary>
        /// Reminder message texts, each stored under its own key. The diary, memo and scan variants
        /// are separate keys, so translating the plain reminder leaves the other three on their
        /// defaults.
        /// </summary>
        public string YouHaveAReminderText
        {
            get => Task.Run(async () => await _getStringValue("$S_YouHaveAReminder", "You have a reminder")).Result;
            set => Task.Run(async () => await _setStringValue("$S_YouHaveAReminder", value)).Wait();
        }
        public string YouHaveAReminderDiaryText
        {
            get => Task.Run(async () => await _getStringValue("$S_YouHaveAReminderDiary", "You have a reminder on a diary page")).Result;
            set => Task.Run(async () => await _setStringValue("$S_YouHaveAReminderDiary", value)).Wait();
        }
        public string YouHaveAReminderMemoText
        {
            get => Task.Run(async () => await _getStringValue("$S_YouHaveAReminderMemo", "You have a reminder on a memo")).Result;
            set => Task.Run(async () => await _setStringValue("$S_YouHaveAReminderMemo", value)).Wait();
        }
        public string YouHaveAReminderToScanText
        {
            get => Task.Run(async () => await _getStringValue("$S_YouHaveAReminderToScan", "You have a reminder to scan")).Result;
            set => Task.Run(async () => await _setStringValue("$S_YouHaveAReminderToScan", value)).Wait();
        }
        /// <summary>
        /// Colour-name texts keyed by the code in each property name. For example, P1788UText
        /// returns "RED" until a translation is stored under $S_P1788U.
        /// </summary>
        public string PWHITEUText {
            get => Task.Run(async () => await _getStringValue("$S_PWHITEU", "WHITE")).Result;
            set => Task.Run(async () => await _setStringValue("$S_PWHITEU", value)).Wait();
        }
        public string P1788UText {
            get => Task.Run(async () => await _getStringValue("$S_P1788U", "RED")).Result;
            set => Task.Run(async () => await _setStringValue("$S_P1788U", value)).Wait();
        }
        public string P101UText
        {
            get => Task.Run(async () => await _getStringValue("$S_P101U", "YELLOW")).Result;
            set => Task.Run(async () => await _setStringValue("$S_P101U", value)).Wait();
        }
        public string P151UText
        {
            get => Task.Run(async () => await _getStringValue("$S_P151U", "ORANGE")).Result;
            set => Task.Run(async () => await _setStringValue("$S_P151U", value)).Wait();
        }
        public string P1775UText
        {
            get => Task.Run(async () => await _getStringValue("$S_P1775U", "LIGHT PINK")).Result;
            set => Task.Run(async () => await _setStringValue("$S_P1775U", value)).Wait();
        }
        /// <summary>
        /// This property reads and writes $S_BLACKU, so its key has no P after the prefix, unlike
        /// the $S_P... keys of the other colour properties.
        /// </summary>
        public string PBLACKUText {
            get => Task.Run(async () => await _getStringValue("$S_BLACKU", "BLACK")).Result;
            set => Task.Run(async () => await _setStringValue("$S_BLACKU", value)).Wait();
        }
        public string P225UText
        {
            get => Task.Run(async () => await _getStringValue("$S_P225U", "FUCHSIA PIN")).Result;
            set => Task.Run(async () => await _setStringValue("$S_P225U", value)).Wait();
        }
        public string P3255UText
        {
            get => Task.Run(async () => await _getStringValue("$S_P3255U", "ICE MINT")).Result;
            set => Task.Run(async () => await _setStringValue("$S_P3255U", value)).Wait();
        }
        public string P375UText
        {
            get => Task.Run(async () => await _getStringValue("$S_P375U", "GREEN")).Result;
            set => Task.Run(async () => await _setStringValue("$S_P375U", value)).Wait();
        }
        public string P298UText
        {
            get => Task.Run(async () => await _getStringValue("$S_P298U", "TURQUOISE")).Result;
            set => Task.Run(async () => await _setStringValue("$S_P298U", value)).Wait();
        }
        public string P307UText
        {
            get => Task.Run(async () => await _getStringValue("$S_P307U", "NAVY BLUE")).Result;
            set => Task.Run(async () => await _setStringValue("$S_P307U", value)).Wait();
        }
        public string PPURPLEUText {
            get => Task.Run(async () => await _getStringValue("$S_PPURPLEU", "PURPLE")).Result;
            set => Task.Run(async () => await _setStringValue("$S_PPURPLEU", value)).Wait();
        }
        public string P2655UText
        {
            get => Task.Run(async () => await _getStringValue("$S_P2655U", "VIOLET")).Result;
            set => Task.Run(async () => await _setStringValue("$S_P2655U", value)).Wait();
        }
        public string P523UText
        {
            get => Task.Run(async () => await _getStringValue("$S_P523U", "LILAC")).Result;
            set => Task.Run(async () => await _setStringValue("$S_P523U", value)).Wait();
        }

        /// <summary>
        /// The six revision-state labels have no setter, and nothing in this class writes their
        /// keys directly. The note and card sets use separate keys but share the English defaults
        /// "Had a look", "Nearly there" and "Nailed it!".
        /// </summary>
        public string NoteNotRevisedText => Task.Run(async () => await _getStringValue( "$S_NoteNotRevised", "Had a look")).Result;
        public string NoteOnRevisedText => Task.Run(async () => await _getStringValue( "$S_NoteOnRevised", "Nearly there")) .Result;
        public string NoteRevisedText => Task.Run(async () => await _getStringValue( "$S_NoteRevised", "Nailed it!")).Result;
        public string CardNotRevisedText => Task.Run(async () => await _getStringValue( "$S_CardNotRevised", "Had a look")).Result;
        public string CardOnRevisedText => Task.Run(async () => await _getStringValue( "$S_CardOnRevised", "Nearly there")).Result;
        public string CardRevisedText => Task.Run(async () => await _getStringValue( "$S_CardRevised", "Nailed it!")).Result;

        /// <summary>
        /// Month names. Each key is the English month name followed by Month, for example
        /// $S_JanuaryMonth.
        /// </summary>
        public string JanuaryText
        {
            get => Task.Run(async () => await _getStringValue("$S_JanuaryMonth", "January")).Result;
            set => Task.Run(async () => await _setStringValue("$S_JanuaryMonth", value)).Wait();
        }

        public string FebruaryText
        {
            get => Task.Run(async () => await _getStringValue("$S_FebruaryMonth", "February")).Result;
            set => Task.Run(async () => await _setStringValue("$S_FebruaryMonth", value)).Wait();
        }

        public string MarchText
        {
            get => Task.Run(async () => await _getStringValue("$S_MarchMonth", "March")).Result;
            set => Task.Run(async () => await _setStringValue("$S_MarchMonth", value)).Wait();
        }

        public string AprilText
        {
            get => Task.Run(async () => await _getStringValue("$S_AprilMonth", "April")).Result;
            set => Task.Run(async () => await _setStringValue("$S_AprilMonth", value)).Wait();
        }

        public string MayText
        {
            get => Task.Run(async () => await _getStringValue("$S_MayMonth", "May")).Result;
            set => Task.Run(async () => await _setStringValue("$S_MayMonth", value)).Wait();
        }

        public string JuneText
        {
            get => Task.Run(async () => await _getStringValue("$S_JuneMonth", "June")).Result;
            set => Task.Run(async () => await _setStringValue("$S_JuneMonth", value)).Wait();
        }

        public string JulyText
        {
            get => Task.Run(async () => await _getStringValue("$S_JulyMonth", "July")).Result;
            set => Task.Run(async () => await _setStringValue("$S_JulyMonth", value)).Wait();
        }

        public string AugustText
        {
            get => Task.Run(async () => await _getStringValue("$S_AugustMonth", "August")).Result;
            set => Task.Run(async () => await _setStringValue("$S_AugustMonth", value)).Wait();
        }

        public string SeptemberText
        {
            get => Task.Run(async () => await _getStringValue("$S_SeptemberMonth", "September")).Result;
            set => Task.Run(async () => await _setStringValue("$S_SeptemberMonth", value)).Wait();
        }

        public string OctoberText
        {
            get => Task.Run(async () => await _getStringValue("$S_OctoberMonth", "October")).Result;
            set => Task.Run(async () => await _setStringValue("$S_OctoberMonth", value)).Wait();
        }

        public string NovemberText
        {
            get => Task.Run(async () => await _getStringValue("$S_NovemberMonth", "November")).Result;
            set => Task.Run(async () => await _setStringValue("$S_NovemberMonth", value)).Wait();
        }

        public string DecemberText
        {
            get => Task.Run(async () => await _getStringValue("$S_DecemberMonth", "December")).Result;
            set => Task.Run(async () => await _setStringValue("$S_DecemberMonth", value)).Wait();
        }

        /// <summary>
        /// Dates are stored as plain strings, and the setters do no format check, so the store
        /// holds whatever string was last written. The defaults use two shapes: "01/01/2000" for
        /// WelcomeLastDate, OneSignalLastDate and FirstLaunchDate, and "01/01/2000 00:00:00 +00:00"
        /// for the two HWR keys.
        /// </summary>
        public string WelcomeLastDate
        {
            get => Task.Run(async () => await _getStringValue("$S_WelcomeLastDate", "01/01/2000")).Result;
            set => Task.Run(async () => await _setStringValue("$S_WelcomeLastDate", value)).Wait();
        }

        /// <summary>
        /// The default here carries a time and a zero offset, unlike WelcomeLastDate. Code that
        /// parses this value must accept that longer form.
        /// </summary>
        public string HWRLastNoteTitleDate
        {
            get => Task.Run(async () => await _getStringValue("$S_HWRLastNoteTitleDate", "01/01/2000 00:00:00 +00:00")).Result;
            set => Task.Run(async () => await _setStringValue("$S_HWRLastNoteTitleDate", value)).Wait();
        }

        public string HWRLastNoteFolderTitleDate
        {
            get => Task.Run(async () => await _getStringValue("$S_HWRLastNoteFolderTitleDate", "01/01/2000 00:00:00 +00:00")).Result;
            set => Task.Run(async () => await _setStringValue("$S_HWRLastNoteFolderTitleDate", value)).Wait();
        }

        public string OneSignalLastDate
        {
            get => Task.Run(async () => await _getStringValue("$S_OneSignalLastDate", "01/01/2000")).Result;
            set => Task.Run(async () => await _setStringValue("$S_OneSignalLastDate", value)).Wait();
        }

        public string FirstLaunchDate
        {
            get => Task.Run(async () => await _getStringValue("$S_FirstLaunchDate", "01/01/2000")).Result;
            set => Task.Run(async () => await _setStringValue("$S_FirstLaunchDate", value)).Wait();
        }
        
        /// <summary>
        /// The getter never yields null, because _getBoolValue turns a missing stored value into
        /// the default true. Assigning null throws InvalidOperationException from the cast in
        /// _setBoolValue, and Wait rethrows it wrapped in an AggregateException.
        /// </summary>
        public bool? ShowHelpScan
        {
            get => Task.Run(async () => await _getBoolValue("$B_ShowHelpScan", true)).Result;
            set => Task.Run(async () => await _setBoolValue("$B_ShowHelpScan", value)).Wait();
        }
        
        /// <summary>
        /// Same defaulting and null handling as ShowHelpScan: the getter returns true when nothing
        /// is stored, and setting null throws.
        /// </summary>
        public bool? ShowSharingHelp
        {
            get => Task.Run(async () => await _getBoolValue("$B_ShowHelpScan", true)).Result;
            set => Task.Run(async () => await _setBoolValue("$B_ShowHelpScan", value)).Wait();
        }

        /// <summary>
        /// The defaults of Ox100 to Ox135 follow SpecialFolderDict entry for entry, so OxN defaults
        /// to SpecialFolderDict[N - 100]. For example, Ox113 defaults to "Memo", which is entry 13.
        /// If only one side is edited, GetSpecialNoteNameFromId and the property default will
        /// disagree.
        /// </summary>
        public string Ox100
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox100", "Address book")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox100", value)).Wait();
        }

        public string Ox101
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox101", "Timetable")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox101", value)).Wait();
        }

        public string Ox102
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox102", "Grade record sheet")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox102", value)).Wait();
        }

        public string Ox103
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox103", "Subjects and Teachers")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox103", value)).Wait();
        }

        public string Ox104
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox104", "Exams")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox104", value)).Wait();
        }

        public string Ox105
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox105", "Absences")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox105", value)).Wait();
        }

        public string Ox106
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox106", "Permits")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox106", value)).Wait();
        }

        public string Ox107
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox107", "Communication")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox107", value)).Wait();
        }

        public string Ox108
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox108", "Loans")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox108", value)).Wait();
        }

        public string Ox109
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox109", "Bibliography")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox109", value)).Wait();
        }

        public string Ox110
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox110", "Culture and Art")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox110", value)).Wait();
        }

        public string Ox111
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox111", "Sport")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox111", value)).Wait();
        }

        public string Ox112
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox112", "My money")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox112", value)).Wait();
        }

        public string Ox113
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox113", "Memo")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox113", value)).Wait();
        }

        public string Ox114
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox114", "My works")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox114", value)).Wait();
        }

        public string Ox115
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox115", "Important dates")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox115", value)).Wait();
        }

        public string Ox116
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox116", "Birthdays")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox116", value)).Wait();
        }

        public string Ox117
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox117", "Internet")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox117", value)).Wait();
        }

        public string Ox118
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox118", "WeekList")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox118", value)).Wait();
        }

        public string Ox119
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox119", "MonthList")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox119", value)).Wait();
        }

        /// <summary>
        /// The default text is the same string as entry 20 of SpecialFolderDict, keeping the
        /// property and the array aligned for id 120.
        /// </summary>
        public string Ox120
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox120", "Tehers")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox120", value)).Wait();
        }

        public string Ox121
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox121", "To-do list")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox121", value)).Wait();
        }

        public string Ox122
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox122", "Directory")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox122", value)).Wait();
        }

        public string Ox123
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox123", "Month")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox123", value)).Wait();
        }

        public string Ox124
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox124", "Week")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox124", value)).Wait();
        }

        public string Ox125
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox125", "Annual planner")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox125", value)).Wait();
        }

        public string Ox126
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox126", "Training sessions")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox126", value)).Wait();
        }

        public string Ox127
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox127", "Class lists")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox127", value)).Wait();
        }

        public string Ox128
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox128", "Important events records")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox128", value)).Wait();
        }

        public string Ox129
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox129", "Record sheets for grades")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox129", value)).Wait();
        }

        public string Ox130
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox130", "Record of attendance")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox130", value)).Wait();
        }

        public string Ox131
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox131", "Pupil information sheets")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox131", value)).Wait();
        }

        public string Ox132
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox132", "Information sheets")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox132", value)).Wait();
        }

        public string Ox133
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox133", "Calendar")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox133", value)).Wait();
        }

        public string Ox134
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox134", "Planning")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox134", value)).Wait();
        }

        public string Ox135
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox135", "Student lists")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox135", value)).Wait();
        }

        /// <summary>
        /// Id 202 lies outside the 100 to 135 range covered by SpecialFolderDict, so
        /// GetSpecialNoteNameFromId(202) returns null even though this property has a default.
        /// </summary>
        public string Ox202
        {
            get => Task.Run(async () => await _getStringValue("$S_Ox202", "Quick notes")).Result;
            set => Task.Run(async () => await _setStringValue("$S_Ox202", value)).Wait();
        }
        
        /// <summary>
        /// Fixed English names indexed by folder id minus 100. With 36 entries, ids 100 to 135 are
        /// valid. GetSpecialNoteNameFromId reads only this array, so it always returns these
        /// English defaults and never a stored translation.
        /// </summary>
        public static string[] SpecialFolderDict = new string[]
        {
            "Address book",
            "Timetable",
            "Grade record sheet",
            "Subjects and Teachers",
            "Exams",
            "Absences",
            "Permits",
            "Communication",
            "Loans",
            "Bibliography",
            "Culture and Art",
            "Sport",
            "My money",
            "Memo",
            "My works",
            "Important dates",
            "Birthdays",
            "Internet",
            "WeekList",
            "MonthList",
            "Tehers",
            "To-do list",
            "Directory",
            "Month",
            "Week",
            "Annual planner",
            "Training sessions",
            "Class lists",
            "Important events records",
            "Record sheets for grades",
            "Record of attendance",
            "Pupil information sheets",
            "Information sheets",
            "Calendar",
            "Planning",
            "Student lists",
        };
        
        /// <summary>
        /// IfUnresolved.ReturnDefault makes Resolve return null instead of throwing when no
        /// ISettingsPlatformService is registered. Construction then succeeds, but the first
        /// property access fails inside a helper.
        /// </summary>
        public SharedTranslationService(IContainer containerService)
        {
            _containerService = containerService;
            _settingsPlateformeService = _containerService.Resolve<ISettingsPlatformService>( IfUnresolved.ReturnDefault);
        }
        
        /// <summary>
        /// Only null from the store counts as missing; a stored false is returned as false. The
        /// result is therefore never null even though its type is bool?. For example, if nothing is
        /// stored under $B_ShowHelpScan, the default true is returned.
        /// </summary>
        private async Task<bool?> _getBoolValue(string key, bool defaultvalue)
        {
            var answer = await _settingsPlateformeService.GetPropertyToBoolAsync(key);
            if (answer == null)
            {
                return defaultvalue;
            }
            return answer;
        }
        
        /// <summary>
        /// The cast to bool throws InvalidOperationException when value is null, before the store
        /// is called, so nothing is written in that case.
        /// </summary>
        private async Task _setBoolValue(string key, bool? value)
        {
            await _settingsPlateformeService.SetPropertyFromBoolAsync(key, (bool) value);
        }
        
        /// <summary>
        /// Only null from the store selects defaultvalue; an empty string is returned unchanged.
        /// GetLanguageAsync and GetSpecialFolderNameFromId treat an empty string as missing
        /// instead.
        /// </summary>
        private async Task<string> _getStringValue(string key, string defaultvalue)
        {
            var answer = await _settingsPlateformeService.GetPropertyToStringAsync(key);
            if (answer == null)
            {
                return defaultvalue;
            }
            return answer;
        }
        
        /// <summary>
        /// Writes value under key exactly as given. No trimming or default substitution happens on
        /// the way in.
        /// </summary>
        private async Task _setStringValue(string key, string value)
        {
            await _settingsPlateformeService.SetPropertyFromStringAsync(key, value);
        }
        
        /// <summary>
        /// Resolves the settings service from the container on each call instead of using the
        /// field. A null or empty stored $S_Language both count as not initialized.
        /// </summary>
        public async Task<bool> IsLanguageInitializedAsync()
        {
            var t = _containerService.Resolve<ISettingsPlatformService>(IfUnresolved.ReturnDefault);
            var answer = await t.GetPropertyToStringAsync("$S_Language");
            if (!string.IsNullOrEmpty(answer))
            {
                return true;
            }
            return false;
        }
        
        public async Task<string> GetLanguageAsync()
        {
            // A fresh resolve, as in IsLanguageInitializedAsync. Both null and an empty stored
            // value map to an empty string, so callers cannot tell a missing language from an
            // empty one.
            var t = _containerService.Resolve<ISettingsPlatformService>( IfUnresolved.ReturnDefault);
            var answer = await t.GetPropertyToStringAsync("$S_Language");
            if (!string.IsNullOrEmpty(answer))
            {
                return answer;
            }
            return "";
        }
        
        /// <summary>
        /// Writes the language only after finding a non-null stored value under $S_CamTargetMarker;
        /// if that key holds nothing, it returns false and writes nothing. Any exception is
        /// swallowed and reported as false. This includes the NullReferenceException from ToLower
        /// on a null value and any store failure.
        /// </summary>
        public async Task<bool> SetLanguageAsync(string value)
        {
            try
            {
                // A stored empty string passes this check, because only null stops the write.
                var t =  await _settingsPlateformeService.GetPropertyToStringAsync("$S_CamTargetMarker");
                
                if (t == null)
                {
                    return false;
                }
                
                // The language is lowercased before it is stored, so "EN" is saved as "en".
                // ToLower without arguments applies the current culture's casing rules.
                await _settingsPlateformeService.SetPropertyFromStringAsync("$S_Language", value.ToLower());
                   
                return true;
            }
            catch (Exception)
            {
                //ignored
            }
            return false;
        }

        /// <summary>
        /// Passes the platform's boolean result straight through. Any exception is swallowed, so
        /// false can mean either that the platform returned false or that the call threw.
        /// </summary>
        public async Task<bool> UpdateNoteTermsAsync(string notrevised, string onrevised, string revised)
        {
            try
            {
                var t = await _settingsPlateformeService.UpdateNoteTerms(notrevised, onrevised, revised);
                return t;
            }
            catch (Exception)
            {
                //ignored.
            }
            return false;
        }

        /// <summary>
        /// Same pass-through and exception handling as UpdateNoteTermsAsync, applied to the card
        /// terms.
        /// </summary>
        public async Task<bool> UpdateCardTermsAsync(string notrevised, string onrevised, string revised)
        {
            try
            {
                var t = await _settingsPlateformeService.UpdateCardTerms(notrevised, onrevised, revised);
                return t;
            }
            catch (Exception)
            {
                //ignored.
            }
            return false;
        }
        
        /// <summary>
        /// folderKeyId is used directly as the settings key, with no prefix added. Unlike
        /// _getStringValue, there is no default: a missing or empty stored value returns null.
        /// </summary>
        public async Task<string> GetSpecialFolderNameFromId(string folderKeyId)
        {
            string answer = await _settingsPlateformeService.GetPropertyToStringAsync( folderKeyId);
            if (!string.IsNullOrEmpty(answer) )
            {
                return answer;
            }
            return null;
        }

        public async Task<string> GetSpecialNoteNameFromId(int folderId)
        {
            // Rejects ids below 100 and ids at or past 100 plus the array length. With 36 entries,
            // ids 100 to 135 pass; for example, 99, 136 and 202 all return null.
            if (folderId < 100 || folderId - 100 >= SpecialFolderDict.Length)
            {
                return null;
            }
            // The id is shifted to a zero-based index, so 113 becomes index 13 and returns "Memo".
            string answer = SpecialFolderDict[folderId-100];
            
            // Task.FromResult wraps a value that is already known, so the await completes at once
            // and the method returns without any real asynchronous work. The null branch applies
            // only if the array slot itself holds null.
            return answer != null ? await Task.FromResult(answer) : null;
        }
    }
}
