/*
 * Maps icon names to one-character private-use strings for a second icon font. Its 78 constants
 * cover U+E900 to U+E94E except U+E909, which no constant here holds. They are not declared in
 * code-point order: the list starts at ChatBubble, U+E907, and later goes back to U+E906, U+E901
 * and U+E900. GrialIconsFont gives the same points to other icons, so a value shows its intended
 * glyph only in this class's font.
 */
namespace Meldaza
{
    public static class MeldazaIconsFont
    {
        /// <summary>
        /// ChatBubble opens the list with U+E907, the value GrialIconsFont gives Anchor.
        /// </summary>
        public const string ChatBubble = "\uE907";

        public const string CheckCircle = "\uE908";

        /// <summary>
        /// U+E90A follows CheckCircle at U+E908, and the point between them is skipped.
        /// </summary>
        public const string Check = "\uE90A";

        public const string ChevronDownCircle = "\uE90B";

        public const string ChevronDown = "\uE90C";

        public const string ChevronLeft = "\uE90D";

        public const string ChevronRight = "\uE90E";

        public const string ChevronUp = "\uE90F";

        public const string Circle = "\uE910";

        public const string Clock = "\uE911";

        public const string Close = "\uE912";

        public const string Color = "\uE913";

        public const string ContactBold = "\uE914";

        public const string Contacts = "\uE915";

        public const string Contrast = "\uE916";

        public const string Copy = "\uE917";

        public const string Edit = "\uE918";

        public const string EyeClosed = "\uE919";

        public const string EyeNo = "\uE91A";

        public const string EyeOpened = "\uE91B";

        public const string File = "\uE91C";

        public const string Files = "\uE91D";

        public const string Flash = "\uE91E";

        public const string Flashcard = "\uE91F";

        public const string FolderCards = "\uE920";

        public const string FolderFiles = "\uE921";

        public const string FolderFlashcard = "\uE922";

        public const string FolderMemo = "\uE923";

        public const string FolderOpen = "\uE924";

        public const string Folder = "\uE925";

        public const string Gear = "\uE926";

        public const string Help = "\uE927";

        public const string HorizontalScan = "\uE928";

        public const string Inbox = "\uE929";

        public const string IndexCards = "\uE92A";

        public const string Information = "\uE92B";

        public const string Location = "\uE92C";

        public const string MagicWand = "\uE92D";

        public const string Memos = "\uE92E";

        public const string Move = "\uE92F";

        public const string Notification = "\uE930";

        public const string Play = "\uE931";

        public const string Plus = "\uE932";

        public const string ProgressBar = "\uE933";

        public const string Quiz = "\uE934";

        public const string Refresh = "\uE935";

        public const string Reminder = "\uE936";

        public const string RingChart = "\uE937";

        public const string ScanMain = "\uE938";

        public const string Scan = "\uE939";

        public const string Scanner = "\uE93A";

        public const string School = "\uE93B";

        public const string SearchVariant = "\uE93C";

        /// <summary>
        /// U+E93D here, while GrialIconsFont puts Search at U+E9DF, so the same name does not mean
        /// the same value across the two classes.
        /// </summary>
        public const string Search = "\uE93D";

        public const string Share = "\uE93E";

        public const string SquareScan = "\uE93F";

        public const string Sync = "\uE940";

        public const string ThreeDots = "\uE941";

        public const string Trash = "\uE942";

        public const string User = "\uE943";

        public const string VerticalScan = "\uE944";

        /// <summary>
        /// U+E945 ends the ordered run that began with ChatBubble at U+E907.
        /// </summary>
        public const string Wifi = "\uE945";

        /// <summary>
        /// From here the declarations fill the low points U+E900 to U+E906 out of order, mixed in
        /// with U+E946 to U+E94E.
        /// </summary>
        public const string Chart = "\uE906";

        public const string AddFolder = "\uE901";

        public const string Calendar = "\uE905";

        public const string ArrowLeft = "\uE902";

        public const string AddImage = "\uE946";

        public const string AddPage = "\uE947";

        public const string Attachment = "\uE948";

        public const string HappyFace = "\uE949";

        public const string SadFace = "\uE94A";

        public const string Bookmark = "\uE904";

        public const string Book = "\uE903";

        /// <summary>
        /// U+E900 is the lowest value in the class, although it is declared near the end.
        /// </summary>
        public const string AddContact = "\uE900";

        public const string Sort = "\uE94B";

        public const string Camera = "\uE94C";

        public const string Image = "\uE94D";

        /// <summary>
        /// U+E94E is the highest value here, and GrialIconsFont holds CornerLeftDown at the same
        /// point.
        /// </summary>
        public const string Layers = "\uE94E";
    }
}
