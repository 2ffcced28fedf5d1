namespace main_shared.ModelsDTO.Attributes
{
    /// <summary>
    /// Zip values are the plain item values plus 50, e.g. Note 12 becomes NoteZip 62.
    /// </summary>
    public enum SharedItemType
    {
        Note = 12,
        Card = 22,
        FlashCard = 32,
        FlashCardDeck = 33,

        NoteZip = 62,
        CardZip = 72,
        FlashCardZip = 82,
        FlashCardFolderZip = 83,

        // The names the app (Meldaza) uses for the same kinds
        Flashcard = FlashCard,
        FlashcardDeck = FlashCardDeck,
        FlashCardFolder = FlashCardDeck,
        FLASH_CARD_NOTE = FlashCard,
        FLASH_CARDS_FOLDER = FlashCardDeck,
        NOTES_FOLDER = Note,
        CARDS_FOLDER = Card,
        // a note or cards shared from the app (a zip), the shared detail page's zip path
        NoteFolder = NoteZip,
        CardFolder = CardZip,

        // Kinds of the code bases some of the app's files come from; no shared item here has them
        Notes_Folder = 902,
        Cards_Folder = 903,
        Flash_Cards_Folder = 904,
        FLASH_CARD_MEMO = 905,
        MyLernyDeck = 906,
        MyLernyFlashcard = 907,
        SharedFlashCardOrNote = 908,
        MyLernySharedFlashCardOrNote = 909,
        DairySharedWith = 910,
        Quote = 911,
        Link = 912,
        FlashLink = 913,
        Quicklink = 914,
    }
}
