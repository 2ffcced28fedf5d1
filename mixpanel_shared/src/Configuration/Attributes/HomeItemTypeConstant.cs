/*
 * Holds labels for item kinds, each a base kind with an optional Shared prefix or Folders suffix.
 * Notes, index cards and flashcards each have a shared label, but only flashcards have a
 * shared-folder label.
 */
namespace mixpanel_shared.Configuration.Attributes
{
    public static class HomeItemTypeConstant
    {
        public const string cHOMEITEMTYPE_EMPTY = "";
        public const string cHOMEITEMTYPE_NOTE = "Notes";
        public const string cHOMEITEMTYPE_SHAREDNOTE = "Shared Notes";
        public const string cHOMEITEMTYPE_INDEXCARD = "Index Cards";
        public const string cHOMEITEMTYPE_SHAREDINDEXCARD = "Shared Index Cards";
        public const string cHOMEITEMTYPE_FLASHCARD = "Flashcards";
        public const string cHOMEITEMTYPE_SHAREDFLASHCARD = "Shared Flashcards";
        public const string cHOMEITEMTYPE_NOTEFOLDER = "Note Folders";
        public const string cHOMEITEMTYPE_INDEXCARDFOLDER = "Index Cards Folders";
        public const string cHOMEITEMTYPE_FLASHCARDFOLDER = "Flashcards Folders";
        public const string cHOMEITEMTYPE_SHAREDFLASHCARDFOLDER = "Shared Flashcards Folders";
        /// <summary>
        /// The DIARY names and their values are not worded alike, so match on the constant and not
        /// on a retyped word.
        /// </summary>
        public const string cHOMEITEMTYPE_DIARYFOLDER = "Dairy Folders";
        public const string cHOMEITEMTYPE_DIARYPAGE = "Dairy Pages";
        public const string cHOMEITEMTYPE_DIARY = "Dairy";
        public const string cHOMEITEMTYPE_MEMO = "Memos";
    }
}
