/*
 * Declares the text and small settings the app reads through one service. It holds camera prompts,
 * reminder messages, default names for notes, cards, flashcards and their folders, and names of
 * special and color folders. It also holds a set of color-labelled strings, month names,
 * revision-state terms for notes and cards, a few stored date strings, help flags and the current
 * language. Most members are read-write string properties, but the revision terms are read-only,
 * and their matching Update...Async members take all three terms at once.
 */
using System;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedTranslationService
    {
        /// <summary>
        /// Camera screen texts, each a read-write string.
        /// </summary>
        string CamTargetMarkerText { get; set; }
        string CamTargetPageText { get; set; }
        string CamProcessingText { get; set; }
        string CamNotDetectedText { get; set; }
        string CamNotSameTypeText { get; set; }
        string CamErrorText { get; set; }
        string CamHelpFCGotItText { get; set; }
        string CamHelpFCDontShowText { get; set; }

        /// <summary>
        /// Reminder messages, one for each kind of reminder named in the property.
        /// </summary>
        string YouHaveAReminderText { get; set; }
        string YouHaveAReminderDiaryText { get; set; }
        string YouHaveAReminderMemoText { get; set; }
        string YouHaveAReminderToScanText { get; set; }

        string DefaultNotenameText { get; set; }
        string DefaultDemoNotenameText { get; set; }
        string DefaultCardnameText { get; set; }
        string DefaultFlashcardnameText { get; set; }

        string DefaultNoteFoldernameText { get; set; }
        string DefaultCardFoldernameText { get; set; }
        string DefaultFlashcardFoldernameText { get; set; }

        string DefaultFlashcardDeckText { get; set; }


        
        string UnfiledFoldernameText { get; set; }
        string WithReminderFoldernameText { get; set; }
        string SharedWithMeFoldernameText { get; set; }
        string MyMemosFoldernameText { get; set; }
        string DairyPagesFoldernameText { get; set; }

        String ColorNoteFoldernameText { get; set; }
        String ColorCardFoldernameText { get; set; }
        String ColorFlashcardFoldernameText { get; set; }

        /// <summary>
        /// Fourteen read-write string properties that follow the P...UText pattern.
        /// </summary>
        String PWHITEUText { get; set; }
        String P1788UText { get; set; }
        String P101UText { get; set; }
        String P151UText { get; set; }
        String P1775UText { get; set; }
        String PBLACKUText { get; set; }
        String P225UText { get; set; }
        String P3255UText { get; set; }
        String P375UText { get; set; }
        String P298UText { get; set; }
        String P307UText { get; set; }
        String PPURPLEUText { get; set; }
        String P2655UText { get; set; }
        String P523UText { get; set; }

        /// <summary>
        /// Thirty-seven read-write string properties: Ox100 through Ox135, and Ox202.
        /// </summary>
        String Ox100 { get; set; }
        String Ox101 { get; set; }
        String Ox102 { get; set; }
        String Ox103 { get; set; }
        String Ox104 { get; set; }
        String Ox105 { get; set; }
        String Ox106 { get; set; }
        String Ox107 { get; set; }
        String Ox108 { get; set; }
        String Ox109 { get; set; }

        String Ox110 { get; set; }
        String Ox111 { get; set; }
        String Ox112 { get; set; }
        String Ox113 { get; set; }
        String Ox114 { get; set; }
        String Ox115 { get; set; }
        String Ox116 { get; set; }
        String Ox117 { get; set; }
        String Ox118 { get; set; }
        String Ox119 { get; set; }

        String Ox120 { get; set; }
        String Ox121 { get; set; }
        String Ox122 { get; set; }
        String Ox123 { get; set; }
        String Ox124 { get; set; }
        String Ox125 { get; set; }
        String Ox126 { get; set; }
        String Ox127 { get; set; }
        String Ox128 { get; set; }
        String Ox129 { get; set; }

        String Ox130 { get; set; }
        String Ox131 { get; set; }
        String Ox132 { get; set; }
        String Ox133 { get; set; }
        String Ox134 { get; set; }
        String Ox135 { get; set; }
        String Ox202 { get; set; }





        String NoteNotRevisedText { get; }
        String NoteOnRevisedText { get; }
        String NoteRevisedText { get; }
        /// <summary>
        /// Takes the not revised, on revised and revised terms in that order, matching the three
        /// read-only properties above, and returns a bool result.
        /// </summary>
        Task<bool> UpdateNoteTermsAsync(string notrevised, string onrevised, string revised);

        String CardNotRevisedText { get; }
        String CardOnRevisedText { get; }
        String CardRevisedText { get; }
        /// <summary>
        /// Uses the same three-term order as UpdateNoteTermsAsync, for the card terms.
        /// </summary>
        Task<bool> UpdateCardTermsAsync(string notrevised, string onrevised, string revised);

        String JanuaryText { get; set; }
        String FebruaryText { get; set; }
        String MarchText { get; set; }
        String AprilText { get; set; }
        String MayText { get; set; }
        String JuneText { get; set; }
        String JulyText { get; set; }
        String AugustText { get; set; }
        String SeptemberText { get; set; }
        String OctoberText { get; set; }
        String NovemberText { get; set; }
        String DecemberText { get; set; }

        /// <summary>
        /// This date and the three below are typed as String, not DateTime, so the signature sets
        /// no date format.
        /// </summary>
        String WelcomeLastDate { get; set; }

        String HWRLastNoteTitleDate { get; set; }
        String HWRLastNoteFolderTitleDate { get; set; }
        String OneSignalLastDate { get; set; }
        String  FirstLaunchDate { get; set; }

        /// <summary>
        /// Nullable bools, so null is a third possible value besides true and false.
        /// </summary>
        bool? ShowHelpScan { get; set; }
        bool? ShowSharingHelp { get; set; }

        /// <summary>
        /// Language access is asynchronous, unlike the properties above, and
        /// IsLanguageInitializedAsync can be checked before GetLanguageAsync is read.
        /// </summary>
        Task<bool> IsLanguageInitializedAsync();
        Task<string> GetLanguageAsync();
        Task<bool> SetLanguageAsync(string lang);

        /// <summary>
        /// The folder lookup takes a string key id, while the note lookup below takes an int.
        /// </summary>
        Task<string> GetSpecialFolderNameFromId(string folderKeyId);
        Task<string> GetSpecialNoteNameFromId(int folderId);
    }
}
