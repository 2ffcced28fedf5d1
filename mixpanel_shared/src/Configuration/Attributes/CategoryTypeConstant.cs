/*
 * Holds category labels as human-readable, capitalized strings with spaces. Four values (Notes,
 * Index Cards, Flashcards, Memos) equal entries in ProductTypeConstant and HomeItemTypeConstant,
 * so an == comparison treats them as the same across classes, and that comparison is
 * case-sensitive.
 */
namespace mixpanel_shared.Configuration.Attributes
{
    public static class CategoryTypeConstant
    {
        public const string cCATEGORYTYPE_EMPTY = "";
        public const string cCATEGORYTYPE_ALL = "All";
        public const string cCATEGORYTYPE_NOTE = "Notes";
        public const string cCATEGORYTYPE_INDEXCARD = "Index Cards";
        public const string cCATEGORYTYPE_FLASHCARD = "Flashcards";
        public const string cCATEGORYTYPE_MEMO = "Memos";
        public const string cCATEGORYTYPE_UNFILED = "Unfiled";
        public const string cCATEGORYTYPE_RECENT = "Recent";
        public const string cCATEGORYTYPE_AGENDA = "Agendas";
        public const string cCATEGORYTYPE_SHAREDWITHME = "Shared with me";
        public const string cCATEGORYTYPE_WITHREMINDER = "With reminder";
        public const string cCATEGORYTYPE_TRASH = "Trash";
    }
}
