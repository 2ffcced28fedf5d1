namespace mobile_handler.Domain.Models.Attributes
{
    /// <summary>
    /// Screen to open when a push notification action is handled; Url opens a page from a link
    /// rather than a fixed screen.
    /// </summary>
    public enum OneSignalActionType
    {
        /// <summary>
        /// Open jalveLix main view model
        /// </summary>
        MainViewModel,

        /// <summary>
        /// Open the notiifcation center page
        /// </summary>
        NotificationCenter,

        /// <summary>
        /// Open the calendar page
        /// </summary>
        Calendar,

        /// <summary>
        /// Open the camera page
        /// </summary>
        Camera,

        /// <summary>
        /// Open setting page
        /// </summary>
        Settings,

        /// <summary>
        /// Open search page
        /// </summary>
        Search,

        /// <summary>
        /// Open url page
        /// </summary>
        Url,

        // The names the app (Meldaza) reads these by.
        OpenNotificationView = NotificationCenter,
        OpenCalendarView = Calendar,
        OpenScanView = Camera,
        OpenSearchView = Search,
        OpenProfileView = Settings,
        OpenLink = Url
    }
}
