/*
 * Builds the long-press menu for items shared with the current user, offering open, move and
 * delete. GetOptions returns three popup entries whose actions capture the tapped item, so each
 * action runs against that item when it is chosen. Delete asks for confirmation and calls the
 * shared-item delete on the saver. It then removes the row from its parent and reports the outcome
 * by toast and analytics. GetItemType converts the item's shared type into the same home item enum
 * that ItemTypes lists.
 */
using Meldaza.Models;
using Meldaza.Resx;
using main_shared.ModelsCommon;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using main_shared;

namespace Meldaza.ViewModels
{
    public partial class SharedWithMeContextActionMenu : FileBasedContextActionMenu<SharedItemViewModel>
    {
        /// <summary>
        /// Only the popup navigation is stored here; CheckNewDeckCreation hands it to the new-deck
        /// popup.
        /// </summary>
        public SharedWithMeContextActionMenu(IPopupNavigation popupNavigationService) => PopupNavigationService = popupNavigationService;

        /// <summary>
        /// A new array is built on each read, so a caller that changes the result does not affect
        /// later reads.
        /// </summary>
        public override HomeItemType[] ItemTypes => new HomeItemType[]
        {
            HomeItemType.FlashCard, HomeItemType.FlashCardSet, HomeItemType.Note, HomeItemType.Card
        };

        /// <summary>
        /// The kind comes from the ToHomeItemType conversion of SharedType, not from a home type
        /// field on the item.
        /// </summary>
        public override HomeItemType GetItemType(SharedItemViewModel item) => item.SharedType.ToHomeItemType();

        protected IPopupNavigation PopupNavigationService { get; }

        public override string CustomTitle
            => null;

        /// <summary>
        /// The array order is the order shown: Open, Move, Delete. Open runs synchronously through
        /// AssociatedAction, while Move and Delete go through AssociatedActionAsync.
        /// </summary>
        public override Task<OptionsPopupItem[]> GetOptions(SharedItemViewModel item)
            => Task.FromResult(new List<OptionsPopupItem>
            {
                new OptionsPopupItem
                {
                    Icon = "\uE91B",
                    Title = AppResources.SharedWithMeContextActionMenuOpen,
                    AssociatedAction = () => OpenItem(item)
                },
                new OptionsPopupItem
                {
                    Icon = "\uE92F",
                    Title =AppResources.SharedWithMeContextActionMenuMove,
                    AssociatedActionAsync = () => MoveItem(item)
                },
                new OptionsPopupItem
                {
                    Icon = "\uE942",
                    Title = AppResources.StringDelete,
                    IsDestructive=true,
                    AssociatedActionAsync = () => DeleteItem(item)
                }
            }.ToArray());

        /// <summary>
        /// The null-conditional call makes Open do nothing, rather than throw, when the item has no
        /// tap command.
        /// </summary>
        private void OpenItem(SharedItemViewModel item)
            => item.ItemTappedCommand?.Execute(item);

        /// <summary>
        /// Always completes with true. When the popup is shown, it is awaited first, so the caller
        /// resumes only after the Show task completes.
        /// </summary>
        private async Task<bool> CheckNewDeckCreation(HomeItemDTO folder, IEnumerable<HomeItemDTO> items)
        {
            // All is true for an empty sequence, so an empty list shows the popup just as a null
            // one does. For example, items [Note, Card] show it, while [Note, FlashCardSet] skip
            // it.
            if (items == null || items.All(item => item.HomeTypeDef != HomeItemType.FlashCardSet))
            {
                await NewDeckPopupPage.Show(folder.ColorValue, PopupNavigationService);
            }
            return true;
        }

        /// <summary>
        /// Nothing happens when the user declines. On a failed delete, IsFailed selects the plain
        /// failure text, and any other unsuccessful result shows the network failure text.
        /// </summary>
        private async Task DeleteItem(SharedItemViewModel item)
        {
            if (await MessengerService.Confirm(AppResources.ConfirmationPleaseConfirmDeleteItem))
            {
                // The delete is keyed by SharedItemId rather than by a home item id.
                var result = await mobile_handler.Model.Saver.Get().DeleteSharedItemAsync(item.SharedItemId);
                if (result.IsSucceed)
                {
                    // The row is removed from its parent collection here, so the visible list
                    // drops it.
                    item.DeleteItemFromParent();
                    MessengerService.ToastMessage(Resx.AppResources.OperationSucceed);
                    // Analytics records the shared-with-me section name together with the item
                    // title.
                    AnalyticService.TrackDeletedItem(AppResources.SharedWithMe, item.Title);
                }
                else
                    MessengerService.ToastMessage(result.IsFailed ? Resx.AppResources.OperationFailed : Resx.AppResources.OperationFailedNetwork);
            }
        }

        /// <summary>
        /// Maps each shared kind to a confirmation and success text pair. Quote reuses the note
        /// texts, Link the card texts, FlashLink the flashcard texts and Quicklink the
        /// flashcard-folder texts. Any other kind throws NotSupportedException.
        /// </summary>
        private (string confirmMsg, string successMsg) GetDeleteMessages(SharedItemType type) => type switch
        {
            SharedItemType.Note => (AppResources.SharedWithMeContextActionMenuDeleteNoteConfirmation,
                                    AppResources.SharedWithMeContextActionMenuDeleteNoteSuccessToast),
            SharedItemType.Card => (AppResources.SharedWithMeContextActionMenuDeleteCardConfirmation,
                                    AppResources.SharedWithMeContextActionMenuDeleteCardSuccessToast),
            SharedItemType.FlashCard => (AppResources.SharedWithMeContextActionMenuDeleteFlashCardConfirmation,
                                        AppResources.SharedWithMeContextActionMenuDeleteFlashcardSuccessToast),
            SharedItemType.FlashCardFolder => (AppResources.SharedWithMeContextActionMenuDeleteFlashcardFolderConfirmation,
                                                AppResources.SharedWithMeContextActionMenuDeleteFlashcardFolderSuccessToast),
            SharedItemType.Quote => (AppResources.SharedWithMeContextActionMenuDeleteNoteConfirmation,
                                    AppResources.SharedWithMeContextActionMenuDeleteNoteSuccessToast),
            SharedItemType.Link => (AppResources.SharedWithMeContextActionMenuDeleteCardConfirmation,
                                    AppResources.SharedWithMeContextActionMenuDeleteCardSuccessToast),
            SharedItemType.FlashLink => (AppResources.SharedWithMeContextActionMenuDeleteFlashCardConfirmation,
                                        AppResources.SharedWithMeContextActionMenuDeleteFlashcardSuccessToast),
            SharedItemType.Quicklink => (AppResources.SharedWithMeContextActionMenuDeleteFlashcardFolderConfirmation,
                                                AppResources.SharedWithMeContextActionMenuDeleteFlashcardFolderSuccessToast),
            _ => throw new NotSupportedException(),
        };
    }
}
