namespace main_shared.ModelsDTO.Attributes
{
    /// <summary>
    /// Values are explicit, so renumbering changes what stored or exchanged values mean.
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
    }

    public enum SynchroOnePageType
    {
        SyncMemoPage = 0,
        SyncMemoPageInTrash = 1,
        SyncCalendarPage = 2,
        SyncCalendarPageInTrash = 3,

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
        SyncUserProfileView = 7
    }

    public enum CalendarType
    {
        Alert = 0,
        Appointment = 1,
        EventExternal = 2,
        NoteEvent = 3,
    }

    /// <summary>
    /// Values skip in blocks of ten by kind; within a block the last digit is 2 for an item, 3 for
    /// a folder, 4 for a page or deck.
    /// </summary>
    public enum HomeItemType
    {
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

        /// <summary>
        /// Only the folder slot of this block is used.
        /// </summary>
        SharedFolder = 153,

        Reminders = 163,

        UnfiledFolder = 173
    }
}
