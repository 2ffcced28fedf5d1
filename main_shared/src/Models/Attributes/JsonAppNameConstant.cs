/*
 * Constants for the user categories and app names that travel as text: a numeric category enum,
 * the lowercase name of each category, and the name of each app.
 */
namespace main_shared.Models.Attributes
{
    public enum JsonCategoryType
    {
        CATEGORY_UNKOWN = 0,
        CATEGORY_PUPIL = 1,
        CATEGORY_STUDENT = 2,
        CATEGORY_ADULT = 3,
        CATEGORY_TEACHER = 4
    }

    /// <summary>
    /// Holds one name per JsonCategoryType member, but nothing here links a number to its name, so
    /// a new category needs an entry in both places.
    /// </summary>
    public static class JsonCategoryConstant
    {
        public const string cCATEGORY_UNKOWN_NAME = "unkown";

        public const string cCATEGORY_PUPIL_NAME = "pupil";
        public const string cCATEGORY_STUDENT_NAME = "student";
        public const string cCATEGORY_ADULT_NAME = "adult";
        public const string cCATEGORY_TEACHER_NAME = "teacher";
    }

    public static class JsonAppNameConstant
    {
        public const string cAPPNAME_NONE = "None";
        public const string cAPPNAME_NOTES = "Notes";
        public const string cAPPNAME_CALENDAR = "Calendar";
        public const string cAPPNAME_MEMOS = "Memos";
        public const string cAPPNAME_CARDS = "Cards";
        public const string cAPPNAME_BOOKS = "Books";
        public const string cAPPNAME_FLASH = "Flashcards";
    }
}
