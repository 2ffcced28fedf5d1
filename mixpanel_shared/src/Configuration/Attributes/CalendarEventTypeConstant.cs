/*
 * Holds three calendar event type values, all lowercase, unlike the capitalized labels in the
 * sibling constant classes.
 */
namespace mixpanel_shared.Configuration.Attributes
{
    public static class CalendarEventTypeConstant
    {
        public const string cCALENDAREVENTTYPE_DIGITAL = "digital";
        public const string cCALENDAREVENTTYPE_EXTERIOR = "exterieur";
        public const string cCALENDAREVENTTYPE_AGENDA = "agenda";
    }
}
