/*
 * Holds notification kind labels: three calendar kinds, one scan reminder, five page alerts and
 * one flashcard deck alert. The values mix casing styles, so compare against these constants
 * rather than retyped text.
 */
namespace mixpanel_shared.Configuration.Attributes
{
    public static class NotificationtTypeConstant
    {
        public const string cNOTIFICATIONTYPE_EMPTY= "";
        public const string cNOTIFICATIONTYPE_CALENDARNOTEEVENT = "Calendar Note Event";
        public const string cNOTIFICATIONTYPE_CALENDARAPPOINTMENTEVENT = "Calendar Appointment Event";
        public const string cNOTIFICATIONTYPE_CALENDAREXTERNALEVENT = "Calendar External Event";
        public const string cNOTIFICATIONTYPE_REMINDMETOSCAN = "RemindMe To Scan";
        public const string cNOTIFICATIONTYPE_ALERTNOTEPAGE = "Alert Note Page";
        /// <summary>
        /// The name says CARD while the value says IndexCard, which keeps it apart from the
        /// flashcard page alert below.
        /// </summary>
        public const string cNOTIFICATIONTYPE_ALERTCARDPAGE = "Alert IndexCard Page";
        public const string cNOTIFICATIONTYPE_ALERTFLASHCARDPAGE = "Alert Flashcard Page";
        public const string cNOTIFICATIONTYPE_ALERTCALENDARPAGE = "Alert Calendar Page";
        public const string cNOTIFICATIONTYPE_ALERTMEMOPAGE = "Alert Memo Page";
        public const string cNOTIFICATIONTYPE_ALERTFLASHCARDDECK = "Alert Flashcard Deck";
    }
}
