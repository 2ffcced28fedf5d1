/*
 * Holds four sort-order labels, two by date and two alphabetical; the order constants carry a cc
 * prefix, unlike the c-prefixed EMPTY.
 */
namespace mixpanel_shared.Configuration.Attributes
{
    public static class SortOptionConstant
    {
        public const string cSORTOPTION_EMPTY = "";
        public const string ccSORTOPTION_NEWEST = "Newest first";
        public const string ccSORTOPTION__OLDEST = "Oldest first";
        public const string ccSORTOPTION_AZ = "A-Z";
        public const string ccSORTOPTION_ZA = "Z-A";
    }
}
