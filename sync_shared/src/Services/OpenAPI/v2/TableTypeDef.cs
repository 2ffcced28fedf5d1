namespace sync_shared.Services.OpenAPI.v2
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "13.15.5.0 (NJsonSchema v10.6.6.0 (Newtonsoft.Json v12.0.0.0))")]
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

        // Names main_shared uses for the kind of a shared zip
        NoteId = NoteZip,
        CardId = CardZip,
        FlashCardId = FlashCardZip,
        FlashCardFolderId = FlashCardFolderZip,
    }
    
    
}
