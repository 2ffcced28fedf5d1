/*
 * Context menu where the deck is fixed at construction and the pressed item is treated as the
 * folder; both folder and deck items are accepted. Study and quiz go through a new StudyQuizHelper
 * built from the two navigation services, given the items' DTOs. Move and delete only toggle the
 * shared multi-selection mode and leave the choice of cards to the list.
 */
using System.Threading.Tasks;
using main_shared.ModelsDTO.Attributes;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using Meldaza.Helpers;
using Meldaza.Models;

namespace Meldaza.ViewModels
{
    public class FlashCardDeckInternalContextActionMenu : FlashCardDeckContextActionMenuBase
    {
        /// <summary>
        /// The revision-reset callback is forwarded to the base unchanged. The deck and selection
        /// delegate are kept for the overrides below.
        /// </summary>
        public FlashCardDeckInternalContextActionMenu(FolderItemViewModel deck,
            MultiSelectionDelegate multiSelectionDelegate, INavigationService navigationService,
            IPopupNavigation popupNavigationService,
            System.Action onResetItemsRevisionStatus) : base(navigationService, popupNavigationService,
            onResetItemsRevisionStatus)
        {
            Deck = deck;
            MultiSelectionDelegate = multiSelectionDelegate;
        }

        /// <summary>
        /// A new array is built on each read, listing the two item types this menu handles.
        /// </summary>
        public override HomeItemType[] ItemTypes => new[] {HomeItemType.Folder, HomeItemType.FlashCardDeck};
        protected FolderItemViewModel Deck { get; }
        protected MultiSelectionDelegate MultiSelectionDelegate { get; }
        public override string CustomTitle => null;

        public override HomeItemType GetItemType(FolderItemViewModel item)
        {
            return item.HomeTypeDef;
        }

        protected override FolderItemViewModel GetFolder(FolderItemViewModel item)
        {
            return item;
        }

        protected override FolderItemViewModel GetDeck(FolderItemViewModel item)
        {
            return Deck;
        }

        /// <summary>
        /// StartStudySession gets the folder and deck DTOs, with false passed as its third
        /// argument.
        /// </summary>
        protected override async Task ActivateStudyMode(FolderItemViewModel folder, FolderItemViewModel deck)
        {
            var helper = new StudyQuizHelper(NavigationService, PopupNavigationService);
            await helper.StartStudySession(folder.GetDto(), deck.GetDto(), false);
        }

        protected override async Task ActivateQuizMode(FolderItemViewModel deck)
        {
            var helper = new StudyQuizHelper(NavigationService, PopupNavigationService);
            await helper.StartQuizMode(deck.GetDto());
        }

        /// <summary>
        /// Only flips the selection mode and completes at once. Unlike the single-card menu, no
        /// card is marked selected and no change notification is sent.
        /// </summary>
        protected override Task MoveFlashCards(FolderItemViewModel deck)
        {
            MultiSelectionDelegate.IsSelectionActive = !MultiSelectionDelegate.IsSelectionActive;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Same toggle as MoveFlashCards, so both options put the list into the same selection
        /// mode.
        /// </summary>
        protected override Task DeleteFlashcards(FolderItemViewModel deck)
        {
            MultiSelectionDelegate.IsSelectionActive = !MultiSelectionDelegate.IsSelectionActive;
            return Task.CompletedTask;
        }
    }
}
