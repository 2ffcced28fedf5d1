namespace mobile_handler.Domain.Models.Attributes
{
    /// <summary>
    /// Reflects the jalveLix.Domain.Attributes.HomeItemType.
    /// </summary>
    public enum MobileHomeItemType
    {
        /// <summary>
        /// Empty.
        /// </summary>
        Empty,

        /// <summary>
        /// Memo page.
        /// </summary>
        MemoPage = 102,

        /// <summary>
        /// Memo folder.
        /// </summary>
        MemoFolder,

        /// <summary>
        /// Note.
        /// </summary>
        Note = 112,

        /// <summary>
        /// Note folder.
        /// </summary>
        NoteFolder,

        /// <summary>
        /// Note page.
        /// </summary>
        NotePage,

        /// <summary>
        /// Card.
        /// </summary>
        Card = 122,

        /// <summary>
        /// Card folder.
        /// </summary>
        CardFolder,

        /// <summary>
        /// Card page.
        /// </summary>
        CardPage,

        /// <summary>
        /// FlashCard.
        /// </summary>
        FlashCard = 132,

        /// <summary>
        /// FlashCard folder.
        /// </summary>
        FlashCardFolder,

        /// <summary>
        /// DairyRootFolder.
        /// </summary>
        DairyRootFolder = 141,

        /// <summary>
        /// DairyMonthFolder.
        /// </summary>
        DairyMonthFolder,

        /// <summary>
        /// Agenda.
        /// </summary>
        Agenda,

        /// <summary>
        /// Calendar page.
        /// </summary>
        CalendarPage,

        /// <summary>
        /// SharedFolder.
        /// </summary>
        SharedFolder = 153,

        /// <summary>
        /// Reminders.
        /// </summary>
        Reminders = 163,

        /// <summary>
        /// FlashCardDeck.
        /// </summary>
        FlashCardDeck = 134,

        /// <summary>
        /// UnfiledFolder object.
        /// </summary>
        UnfiledFolder = 173,
    }
}
