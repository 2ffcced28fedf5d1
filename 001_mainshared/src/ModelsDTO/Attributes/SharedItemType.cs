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
        FlashCardFolderZip = 83
    }
}
