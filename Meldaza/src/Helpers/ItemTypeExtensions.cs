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

namespace Meldaza
{
    public static class NavigationExtensions
    {
        /// <summary>
        /// Lets the user pick home items (the attachments popup, from the root); the items picked,
        /// or an empty list on cancel.
        /// </summary>
        public static async Task<System.Collections.Generic.List<ViewModels.FolderItemViewModel>> SelectHomeItemAsync(this Prism.Navigation.INavigationService navigationService)
        {
            var popupNavigation = (IPopupNavigation)Prism.PrismApplicationBase.Current.Container.Resolve(typeof(IDialogServices));
            var picked = await AddAttachmentsPopupPage.Show(new main_shared.ModelsDTO.HomeItemDTO[0], popupNavigation);
            return (picked ?? new System.Collections.Generic.List<main_shared.ModelsDTO.HomeItemDTO>())
                .Select(item => new ViewModels.FolderItemViewModel(item)).ToList();
        }
    }
}
