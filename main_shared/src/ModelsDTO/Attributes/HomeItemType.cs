/*
 * Enumerations naming the kinds of synced pages, synced single pages, synced views, calendar
 * entries and home items. Most list their distinct numbers first and then aliases that reuse those
 * numbers. An alias compares equal to its target, so Enum.ToString or a string converter may print
 * either name for the same value.
 */
namespace main_shared.ModelsDTO.Attributes
{
    /// <summary>
    /// Values 0 to 8 are the only distinct kinds, and every later member is an alias, so parsing
    /// any of their names gives one of these nine numbers.
    /// </summary>
    public enum SynchroPagesType
    {
        SyncNotePages = 0,
        SyncNotePagesInTrash = 1,
        SyncCardPages = 2,
        SyncCardPagesinTrash = 3,
        SyncFlashCardPages = 4,
        SyncFlashCardPagesinTrash = 5,
        SyncFlashCardDeckPages = 6,
        SyncOneNotePage = 7,
        SyncOneCardPage = 8,

        // The names the app (Meldaza) uses for the same kinds
        NotePages = SyncNotePages,
        NOTES_PAGES = SyncNotePages,
        DELETED_NOTES_PAGES = SyncNotePagesInTrash,
        CardPages = SyncCardPages,
        CARDS_PAGES = SyncCardPages,
        DELETED_CARDS_PAGES = SyncCardPagesinTrash,
        FolderFlashcard = SyncFlashCardDeckPages,
        /// <summary>
        /// RecordedItemPages is 4, flashcard pages, and SyncTrashedPages below is 5, flashcard
        /// pages in trash, not the note trash at 1.
        /// </summary>
        RecordedItemPages = SyncFlashCardPages,
        SyncTrashedPages = SyncFlashCardPagesinTrash,
    }

    /// <summary>
    /// Each kind sits at an even number with its trash counterpart at the next odd number, as 0 and
    /// 1 for memo pages.
    /// </summary>
    public enum SynchroOnePageType
    {
        SyncMemoPage = 0,
        SyncMemoPageInTrash = 1,
        SyncCalendarPage = 2,
        SyncCalendarPageInTrash = 3,

        // The names the app (Meldaza) uses for the same kinds
        Home = SyncMemoPage,
        Trash = SyncMemoPageInTrash,
        DiaryPage = SyncCalendarPage,
        TrashDiaryPage = SyncCalendarPageInTrash,
    }

    public enum SynchroViewType
    {
        SyncNotificationCenterView = 0,
        SyncCalendarEventsView = 1,
        SyncNoteFolderView = 2,
        SyncCardFolderView = 3,
        SyncFlashCardFolderView = 4,
        SyncAgendaFolderView = 5,
        SyncShareWithMeView = 6,
        SyncUserProfileView = 7,

        // The names the app (Meldaza) uses for the same views
        Notification = SyncNotificationCenterView,
        Calendar = SyncCalendarEventsView,
        NotesList = SyncNoteFolderView,
        CardList = SyncCardFolderView,
        FlashcardFolderView = SyncFlashCardFolderView,
        DirectoryDigitalDairy = SyncAgendaFolderView,
        /// <summary>
        /// HomeItems is the share-with-me view, 6, while the user profile view, 7, has no alias.
        /// </summary>
        HomeItems = SyncShareWithMeView,
    }

    /// <summary>
    /// Event, Normal and Agenda all equal Appointment (1), and External and EventExt equal
    /// EventExternal (2), so once stored these names cannot be told apart.
    /// </summary>
    public enum CalendarType
    {
        Alert = 0,
        Appointment = 1,
        EventExternal = 2,
        NoteEvent = 3,

        // The names the app (Meldaza) uses for the same kinds
        Reminder = Alert,
        Event = Appointment,
        Normal = Appointment,
        Agenda = Appointment,
        Digital = NoteEvent,
        External = EventExternal,
        EventExt = EventExternal,

        // Kinds of the code base some of the app's files come from; no event here has them
        None = 90,
        Assignment = 91,
        BlockOut = 92,
    }

    /// <summary>
    /// The tens digit marks a family: 10x memo, 11x note, 12x card, 13x flashcard, 14x diary, 15x
    /// shared, 16x reminders and 17x unfiled. In the first four families a last digit of 2 is an
    /// item, 3 a folder and 4 a page or deck. The diary family runs from root folder 141 to month
    /// folder 142, agenda 143 and page 144.
    /// </summary>
    public enum HomeItemType
    {
        /// <summary>
        /// Zero, so an unset field reads as Empty.
        /// </summary>
        Empty = 0,
        MemoPage = 102,
        MemoFolder = 103,

        Note = 112,
        NoteFolder = 113,
        NotePage = 114,

        Card = 122,
        CardFolder = 123,
        CardPage = 124,

        FlashCard = 132,
        FlashCardFolder = 133,
        FlashCardDeck = 134,

        DairyRootFolder = 141,
        DairyMonthFolder = 142,
        Agenda = 143,
        CalendarPage = 144,

        SharedFolder = 153,

        Reminders = 163,

        UnfiledFolder = 173,

        // The names the app (Meldaza) uses for the same kinds: the home page's root folders, its
        // items and folders, and the kinds of its converters and menus
        MemoRootFolder = MemoFolder,
        NoteRootFolder = NoteFolder,
        CardsRootFolder = CardFolder,
        FlashcardsRootFolder = FlashCardFolder,
        DairyPagesRootFolder = DairyRootFolder,
        SharedRootFolder = SharedFolder,
        WithReminderRootFolder = Reminders,
        UnfiledRootFolder = UnfiledFolder,
        NoteItem = Note,
        CardItem = Card,
        FlashcardItem = FlashCard,
        MemoItem = MemoPage,
        DairyPageScanItem = CalendarPage,
        DairyPageItem = CalendarPage,
        NoteFolderItem = NoteFolder,
        CardFolderItem = CardFolder,
        NOTE = Note,
        NOTE_PAGE = NotePage,
        NOTE_FOLDER = NoteFolder,
        NOTES_FOLDER = NoteFolder,
        /// <summary>
        /// NOTES_DECK and CARD_DECK are the note and card items (112, 122), while FLASHCARD_DECK is
        /// the deck kind 134.
        /// </summary>
        NOTES_DECK = Note,
        CARD = Card,
        CARD_PAGE = CardPage,
        CARD_FOLDER = CardFolder,
        CARDS_FOLDER = CardFolder,
        CARD_DECK = Card,
        FLASHCARD = FlashCard,
        FLASH_CARD_NOTE = FlashCard,
        FLASHCARD_FOLDER = FlashCardFolder,
        FLASH_CARDS_FOLDER = FlashCardFolder,
        FLASHCARD_DECK = FlashCardDeck,
        FLASH_CARD_DECK = FlashCardDeck,
        MEMO = MemoPage,
        MEMOS_FOLDER = MemoFolder,
        /// <summary>
        /// DIARY, Dairy and DirectoryDiary are all the diary root folder 141, while DIARY_PAGE is
        /// the page 144.
        /// </summary>
        DIARY = DairyRootFolder,
        DIARY_PAGE = CalendarPage,
        Reminder_Folder = Reminders,
        SHARED_RESOURCE_COLLECTION = SharedFolder,
        NoteFile = Note,
        IndexCardsFile = Card,
        IndexCardsFolder = CardFolder,
        FlashcardsFile = FlashCard,
        FlashcardsFolder = FlashCardFolder,
        MemoFile = MemoPage,
        DairyFile = CalendarPage,
        Dairy = DairyRootFolder,
        DairyCategory = Agenda,
        DairyFolder = DairyMonthFolder,
        DirectoryDiary = DairyRootFolder,
        AgendaViewStore = Agenda,
        AgendaViewShort = Agenda,
        AgendaPage = CalendarPage,
        Shared = SharedFolder,
        Unfiled = UnfiledFolder,
        DiaryPage = CalendarPage,
        Deck = FlashCardDeck,
        /// <summary>
        /// FlashCards is the deck 134, but FlashcardsFile above is the single flashcard 132.
        /// </summary>
        FlashCards = FlashCardDeck,
        Flashcard = FlashCard,
        FlashcardFolder = FlashCardFolder,
        /// <summary>
        /// A bare Folder means only the flashcard folder 133, not any other folder kind.
        /// </summary>
        Folder = FlashCardFolder,
        Calendar = CalendarPage,

        // Kinds of the code bases some of the app's files come from; no item here has them
        Unknown = 900,
        Notes_Folder = 901,
        Memos_Folder = 902,
        Flash_Cards_Folder = 903,
        MEMOS_FOLDER_V3 = 904,
        DIARY_MULTIPAGE = 905,
        DIARY_YEAR_PAGE = 906,
        FlashCardSetFolder = 907,
        FlashCardSet = 908,
        FlashCardLibrary = 909,
        StudyAgenda = 910,
        StudyAgendaFolder = 911,
        MemoLessonFolder = 912,
        NotesView = 913,
        NoteSideA = 914,
        IndexCardsSideA = 915,
        CalendarWorkweek = 916,
        Scan = 917,
        ScannedPage = 918,
        HomeDirectory = 919,
        CardOrNote = 920,
        ClassFolder = 922,
        Section = 923,
        FolderDocument = 924,
        Document = 925,
        RichText = 926,
        SpreadSheet = 927,
        WorkPackage = 928,
        Mindmap = 929,
        RevisionSheet = 930,
        Summary = 931,
        AudioNote = 932,
        CardA = 933,
        CardB = 934,
        Memo = 935,
    }
}
