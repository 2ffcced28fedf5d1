/*
 * Holds product kind labels. Four values equal category labels, and CALENDAR's value is Diaries,
 * so compare by constant and not by the name's wording.
 */
namespace mixpanel_shared.Configuration.Attributes
{
    public static class ProductTypeConstant
    {
        public const string cPRODUCTTYPE_EMPTY = "";
        public const string cPRODUCTTYPE_NOTE = "Notes";
        public const string cPRODUCTTYPE_INDEXCARD = "Index Cards";
        public const string cPRODUCTTYPE_FLASHCARD = "Flashcards";
        public const string cPRODUCTTYPE_MEMO = "Memos";
        public const string cPRODUCTTYPE_CALENDAR = "Diaries";
    }
}
