using main_shared.ModelsDTO.Attributes;

namespace Meldaza
{
    public static class ItemTypeExtensions
    {
        /// <summary>
        /// The home item kind of a shared item (its zipped form is the same kind); kinds with no
        /// home item give Empty.
        /// </summary>
        public static HomeItemType ToHomeItemType(this SharedItemType type)
        {
            switch (type)
            {
                case SharedItemType.Note:
                case SharedItemType.NoteZip:
                    return HomeItemType.Note;
                case SharedItemType.Card:
                case SharedItemType.CardZip:
                    return HomeItemType.Card;
                case SharedItemType.FlashCard:
                case SharedItemType.FlashCardZip:
                    return HomeItemType.FlashCard;
                case SharedItemType.FlashCardDeck:
                case SharedItemType.FlashCardFolderZip:
                    return HomeItemType.FlashCardFolder;
                default:
                    return HomeItemType.Empty;
            }
        }
    }
}
