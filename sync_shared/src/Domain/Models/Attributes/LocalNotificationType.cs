namespace sync_shared.Domain.Models.Attributes
{
    /// <summary>
    /// This is one to one match across clients.
    /// enum values match with backend LocalNotificationType
    /// </summary>
    public enum LocalNotificationType
    {
        /// <summary>
        /// The ordinals must stay aligned with the backend LocalNotificationType. Add new members
        /// only at the end.
        /// </summary>
        Unknown,
        CalendarEventNote,
        CalendarEventAppointment,
        CalendarEventExternal,
        RemindMeToScan,
        AlertNotePage,
        AlertCardPage,
        AlertCalendarPage,
        AlertMemoPage,
        AlertFlashCardFolder,
        Alert
    }
}
