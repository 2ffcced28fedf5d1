/*
 * Defines the analytics project identity and the fixed event names as compile-time string
 * constants in one static class. The event values are lower snake_case labels, and a different
 * string is a different event to the analytics project, so editing a value splits that event's
 * history. Because these are const, C# copies each value into every assembly that references it at
 * build time, so a change only takes effect in assemblies that are rebuilt.
 */
namespace mixpanel_shared.Configuration
{
    public static class AnalyticsConstant
    {
        /// <summary>
        /// The project name and token pick out which analytics project receives the data; a
        /// Mixpanel project token is the value that identifies a project to its ingestion API.
        /// </summary>
        public const string cMixpanelProjectName = "MELDAZA PROD";
        public const string cMixpanelProjectToken = "YOUR_MIXPANEL_PROJECT_TOKEN";
        public const string cAppStartEvent = "app_start";
        public const string cProfileOptionsEvent = "profile_options";
        public const string cSignUpStartEvent= "signup_start";
        public const string cCreateAccount = "create_account";
        public const string cConnectAccountEvent = "connect_account";
        public const string cSignUpCompleteEvent = "signup_complete";
        public const string cLogoutEvent = "logout";
        public const string cScanViewOpenEvent = "scan_view_open";        
        public const string cNotificationCenterViewOpenEvent = "notificationcenter_view_open";
        public const string cCalendarViewOpenEvent = "calendar_view_open";
        public const string cSearchViewOpenEvent =  "search_view_open";
        public const string cProfileViewOpenEvent = "profile_view_open";
        public const string cHomeViewOpenEvent = "home_view_open";
        public const string cSearchQueryItemOpenEvent = "search_query_item_open";
        public const string cFolderViewOpenEvent = "folder_open";

        /// <summary>
        /// The constant names in this pair say view open, but the values read as changes; the value
        /// is the string to search for in reports.
        /// </summary>
        public const string cAccountPreferenceViewOpenEvent = "account_prefrence_change";
        public const string cReminderOptionViewOpenEvent ="reminder_option_change";



        /// <summary>
        /// The name says manual synchronisation while the value says upload_synchronisation, which
        /// matches TrackUploadSynchronisation on IAnalyticService by wording.
        /// </summary>
        public const string cManualSynchronisationEvent = "upload_synchronisation";
        
        /// <summary>
        /// Here too the value, dashboard_active, rather than the name carries the wording used by
        /// TrackDashboardActive.
        /// </summary>
        public const string cDashboardViewOpenEvent = "dashboard_active";
        public const string cPageEditViewOpenEvent = "page_edit";

        public const string cCalendarDayOpenEvent= "calendar_day_open";
        public const string cCalendarEventNoteOpenEvent = "calendar_event_note_open";
        public const string cStudyChartOpenEvent = "study_chart_open";
        public const string cStudyReminderAddEvent = "study_reminder_add";
        public const string cScanCompleteEvent = "scan_complete";
        public const string cSearchQueryCompleteEvent = "search_query_complete";
        public const string cCategoryFilterEvent = "category_filter";
        public const string cFolderCreateEvent = "folder_create";
        public const string cFolderRenameEvent = "folder_rename";
        public const string cItemRenameEvent = "item_rename";
        public const string cItemMoveEvent = "item_move";
        public const string cItemOpenEvent = "item_open";
        public const string cItemOptionMenuEvent = "item_options_menu";
        public const string cReminderAddEvent = "reminder_add";
        public const string cNotificationTapEvent = "notification_tap";
        public const string cPictureChangeEvent = "picture_change";
        public const string cItemStatusChangeEvent = "item_status_change";
        public const string cQuizLaunchEvent = "quiz_launch";
        public const string cQuizCompleteEvent = "quiz_complete";
        public const string cStudyLaunchEvent = "study_launch";
        public const string cStudyCompleteEvent = "study_complete";
        public const string cImageOrPageAddEvent= "image_page_add";
        public const string cPageReorder = "page_reorder";
        public const string cFileItemShareEvent = "file_item_share";
        public const string cInAppItemShareEvent = "inapp_item_share";
        public const string cInvitationSendEvent = "invitation_send";
        public const string cContactAddEvent = "contact_add";
        public const string cCalendarEventNoteAddEvent = "calendar_event_note_add";
        public const string cEventNoteAttachEvent = "event_note_attach";
        public const string cSortOptionChangeEvent = "sort_option_change";

        /// <summary>
        /// Unlike the entries above, this value starts with $ and names a user id field rather than
        /// an action.
        /// </summary>
        public const string cOneSignalUserId = "$onesignal_user_id";
        public const string cDeleteMeldazaAccount = "delete_account";

    }

}
