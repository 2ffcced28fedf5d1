namespace sync_shared.Services.OpenAPI.v1
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.5.2.0 (Newtonsoft.Json v12.0.0.0)")]
    public enum TableTypeDef
    {
        MemoPage = 1,
        Alert = 2,
        NoteEvent = 3,
        OCRPage = 4,
        NotePage = 11,
        Note = 12,
        NoteFolder = 13,
        CardPage = 21,
        Card = 22,
        CardFolder = 23,
        FlashCardPage = 31,
        FlashCard = 32,
        FlashCardFolder = 33,
        Appointement = 41,
        CalendarPage = 42,
        Agenda = 43,
        BooksPage = 51,
        BooksChapter = 52,
        NoteZip = 62,
        CardZip = 72,
        FlashCardZip = 82,
        FlashCardFolderZip = 83,
        SharingDocument = 90,
        DeviceSetting = 99,

        // Names main_shared uses for the same tables, and the shared documents it adds: the JSON
        // of a shared item, a shared image or document
        NOTE = Note,
        CARD = Card,
        FLASH_CARD = FlashCard,
        FLASHCARD = FlashCard,
        NOTEPAGE = NotePage,
        CARDPAGE = CardPage,
        FLASHCARDPAGE = FlashCardPage,
        NoteImage = NotePage,
        CardImage = CardPage,
        Memo = MemoPage,
        FlashCardDeck = FlashCardFolder,
        SharingZipNote = NoteZip,
        SharingZipCard = CardZip,
        SharingZipFlashCard = FlashCardZip,
        SharingZipFlashCardFolder = FlashCardFolderZip,
        NoteJson = 61,
        CardJson = 71,
        FlashCardJson = 81,
        FlashCardFolderJson = 84,
        Image = 91,
        Document = 92,
    }
    
    
}
