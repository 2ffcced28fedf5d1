/*
 * Declares the analytics surface as one void method per tracked action, so callers hand over plain
 * strings, ints and bools and get nothing back, not even a success signal. Most methods pair by
 * wording with an event name in AnalyticsConstant. String arguments such as producttype,
 * notificationtype and sortoption are plain string, so the compiler does not hold them to the
 * values in the Attributes constant classes.
 */
namespace mixpanel_shared.Domain.Services
{
    public interface IAnalyticService
    {
        void TrackAppStart(bool connected);
        void TrackSignUpStart(string provider);
        void TrackConnectAccount(string userId, string email,string provider);
        void TrackOneSignal(string userId);
        void TrackSignUpComplete(string provider);
        /// <summary>
        /// Takes three plain ints, and the signature fixes no range or meaning for them.
        /// </summary>
        void TrackProfile(int profile, int ageprofile, int proprofile);
        void TrackLogout();

        void TrackScanViewOpen();
        void TrackScanComplete(string producttype, int nbOfPage);
        void TrackNotificationCenterOpenView();
        void TrackCalendarViewOpen();
        void TrackSearchViewOpen();
        void TrackProfileViewOpen();
        void TrackHomeViewOpen();
        void TrackSearchQueryComplete(int count);
        void TrackSearchQueryItemOpen(string producttype);
        void TrackCategoryFilter(string category);
        void TrackFolderCreate(string producttype, bool rootfolder);
        void TrackFolderRename(string producttype);
        void TrackItemRename(string producttype);
        void TrackReminderAdd(string notificationtype);
        void TrackItemMove(string producttype);
        void TrackItemMenuOpen(string producttype);
        void TrackItemOpen(string producttype);
        void TrackItemStatusChange(bool note, bool indexcard);
        void TrackNotificationTap(string notificationtype);
        void TrackPictureChange(bool avatar);
        void TrackQuizLaunch(bool continuequiz,int score);
        void TrackQuizComplete();
        void TrackStudyLaunch(bool continuestudy, int score);
        void TrackStudyComplete();
        void TrackImageOrPageAdd(bool note, bool indexcard, bool image, int nbofpages);
        void TrackPageReorder(bool note, bool indexcard);
        void TrackFileItemShare(string producttype, bool pdftype, bool jpegtype);
        void TrackInAppItemShare(string homeitemtype, int nbofcontact, int nbofpage);
        void TrackInvitationSend();
        void TrackContactAdd(int nbofcontact);
        void TrackCalendarEventNoteAdd();


        /// <summary>
        /// Takes six counts, one per attached item kind (notes, index cards, flashcards and their
        /// folders), in a fixed positional order; swapping two int arguments still compiles.
        /// </summary>
        void TrackEventNoteAttach(
            int nbofnote,
            int nbofindexcard,
            int nbofflashcard,
            int nbofnotefolder,
            int nbofindexcardfolder,
            int nbofflashcardfolder);

        void TrackSortOptionChange(string sortoption);
        /// <summary>
        /// Takes five flags positionally, so reordering two bool arguments at a call site compiles
        /// and silently swaps settings.
        /// </summary>
        void TrackAccountPreferenceChange(
             bool syncCalendarEnabled,
             bool remindMeToScanEnabled,
             bool noteFillingEnabled,
             bool indexCardFillingEnabled,
             bool flashCardFillingEnabled);

        /// <summary>
        /// timeBeforeReminder is an int, and the signature states no unit for it.
        /// </summary>
        void TrackOptionReminderChange(
            bool reminderEnabled,
            bool soundAlertsEnabled,
            int timeBeforeReminder);

        void TrackDeleteAccount(string email);  
        void TrackUploadSynchronisation(int remainingUpload);

        void TrackDashboardActive(string productype);
        void TrackStudyChart(bool menu);
        void TrackDeletedItem(string category, string title);
        void TrackPageEdit(bool isNote);
        void TrackCalendarDayViewOpen();
        /// <summary>
        /// eventtype is a plain string; CalendarEventTypeConstant holds the three lowercase values
        /// by name.
        /// </summary>
        void TrackCalendarEventViewOpen(string eventtype);
        void TrackOpenFolderEvent(string productype);
        void TrackReminderStudy();
    }
}
