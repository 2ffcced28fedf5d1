/*
 * Context menu for flash-card deck items whose folder is fixed at construction and whose pressed
 * item is the deck itself. Each action opens the FlashcardDeckViewModel page, passing the deck's
 * DTO under "Deck" plus one flag for that page. No action changes anything in place.
 */
using System.Threading.Tasks;
using main_shared.ModelsDTO.Attributes;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using Meldaza.Helpers;
using Meldaza.Models;

namespace Meldaza.ViewModels
{
    public class FlashCardDeckExternalContextActionMenu : FlashCardDeckContextActionMenuBase
    {
        /// <summary>
        /// The base gets null where the internal deck menu passes its revision-reset callback.
        /// </summary>
        public FlashCardDeckExternalContextActionMenu(FolderItemViewModel folder, INavigationService navigationService,
            IPopupNavigation popupNavigationService) : base(navigationService, popupNavigationService, null)
        {
            Folder = folder;
        }

        public override HomeItemType[] ItemTypes => new[] {HomeItemType.FlashCardDeck};
        protected FolderItemViewModel Folder { get; }
        public override string CustomTitle => null;

        public override HomeItemType GetItemType(FolderItemViewModel item)
        {
            return item.HomeTypeDef;
        }

        /// <summary>
        /// Ignores the item and returns the folder from the constructor. GetDeck below returns the
        /// item itself, the reverse of the internal menu.
        /// </summary>
        protected override FolderItemViewModel GetFolder(FolderItemViewModel item)
        {
            return Folder;
        }

        protected override FolderItemViewModel GetDeck(FolderItemViewModel item)
        {
            return item;
        }


        /// <summary>
        /// Only the deck is sent, with StartStudySessionNow false. The quiz action below sets
        /// StartQuizNow to true.
        /// </summary>
        protected override async Task ActivateStudyMode(FolderItemViewModel folder, FolderItemViewModel deck)
        {
            var parameters = new NavigationParameters {{"Deck", deck.GetDto()}, {"StartStudySessionNow", false}};
            await NavigationService.NavigateAsync("FlashcardDeckViewModel", parameters);
        }

        protected override async Task ActivateQuizMode(FolderItemViewModel deck)
        {
            var parameters = new NavigationParameters {{"Deck", deck.GetDto()}, {"StartQuizNow", true}};
            await NavigationService.NavigateAsync("FlashcardDeckViewModel", parameters);
        }

        /// <summary>
        /// Moving and deleting send identical parameters, with "Multi" set to true, so the page
        /// cannot tell which of the two was chosen.
        /// </summary>
        protected override async Task MoveFlashCards(FolderItemViewModel deck)
        {
            var parameters = new NavigationParameters {{"Deck", deck.GetDto()}, {"Multi", true}};
            await NavigationService.NavigateAsync("FlashcardDeckViewModel", parameters);
        }

        /// <summary>
        /// Same navigation and parameters as MoveFlashCards above.
        /// </summary>
        protected override async Task DeleteFlashcards(FolderItemViewModel deck)
        {
            var parameters = new NavigationParameters {{"Deck", deck.GetDto()}, {"Multi", true}};
            await NavigationService.NavigateAsync("FlashcardDeckViewModel", parameters);
        }
    }
}
