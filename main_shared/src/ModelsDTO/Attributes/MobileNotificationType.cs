/*
 * Names mobile notification kinds: three calendar event sources, a scan reminder and page alerts,
 * with zero as Unknown.
 */
namespace main_shared.ModelsDTO.Attributes
{
    public enum MobileNotificationType
    {
        Unknown = 0,
        CalendarEventNote = 1,
        CalendarEventAppointment = 2,
        CalendarEventExternal = 3,
        RemindMeToScan = 4,
        AlertNotePage = 5,
        AlertCardPage = 6,
        AlertCalendarPage = 7,
        AlertMemoPage = 8,
        AlertFlashCardFolder = 9
    }
}
