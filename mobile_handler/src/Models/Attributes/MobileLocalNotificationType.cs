namespace mobile_handler.Domain.Models.Attributes
{
    /// <summary>
    /// Constant defining the various types of notification displayed locally on mobile device.
    /// </summary>
    public enum MobileLocalNotificationType
    {
        /// <summary>
        /// Unknown notification
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Notification fire date at which the user created an event in a note
        /// </summary>
        CalendarEventNote = 1,

        /// <summary>
        /// Notification fire date at which the user created an appointment in agenda
        /// </summary>
        CalendarEventAppointment = 2,

        /// <summary>
        /// Notification fire date set on a event registered in a local device calendar
        /// </summary>
        CalendarEventExternal = 3,

        /// <summary>
        /// Notification displayed every 24H to advertise the user to scan pieces of informationss
        /// </summary>
        RemindMeToScan = 4,

        /// <summary>
        /// Alert launched by a user on a note page
        /// </summary>
        AlertNotePage = 5,

        /// <summary>
        /// Alert launched by a user on a card page
        /// </summary>
        AlertCardPage = 6,

        /// <summary>
        /// Alert launched by a user on a calendar page
        /// </summary>
        AlertCalendarPage = 7,

        /// <summary>
        /// Alert launched by a user on a memo page
        /// </summary>
        AlertMemoPage = 8,

        /// <summary>
        /// Alert laucnhed by a user to remind them to learn a flashcard deck
        /// </summary>
        AlertFlashCardFolder = 9,

        // The names the app (Meldaza) reads these by.
        Unknow = Unknown,
        OpenScan = RemindMeToScan,
        AlertEvent = CalendarEventNote,
        ReminderCalendarEvent = CalendarEventAppointment,
        YearlyReminder = CalendarEventExternal,
        MonthlyReminder = AlertCalendarPage,
        ReminderNote = AlertNotePage,
        ReminderCard = AlertCardPage,
        ReminderMemo = AlertMemoPage,
        ReminderFlashCardFolder = AlertFlashCardFolder,
    }
}
