/*
 * Builds the long-press option list for a single flash card and runs the chosen action. GetOptions
 * returns popup items whose callbacks capture the card. The switch-state, PDF, contact-sharing and
 * delete entries each work through services inherited from the base menu. The move entry appears
 * only when a MultiSelectionDelegate was supplied. Deletion asks for confirmation, fires the
 * owner's callback, then deletes through the flash-card service and may show a success toast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using main_shared.ModelsDTO.Attributes;
using main_shared.ServerInterfaces;
using oauth_shared.Services.GenericService;
using oauth_shared.Services.OpenAPI.v3;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using Meldaza.Services.Interfaces;
using Meldaza.Services.ResultFromDialog;
using Meldaza.Views;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// The constructor sets every property, none has a setter, and together they decide which
    /// options appear and what runs after a change.
    /// </summary>
    public class FlashCardContextActionMenu : FileBasedContextActionMenu<FolderItemViewModel>
    {
        /// <summary>
        /// With this constructor MultiSelectionDelegate is null, so the move option is left out. A
        /// null OnDeleteAction is skipped. Because both ids are null, a successful deletion always
        /// shows its toast.
        /// </summary>
        public FlashCardContextActionMenu(IPopupNavigation popupNavigation) : this(null, null, null, null,
            popupNavigation)
        {
        }

        public FlashCardContextActionMenu(MultiSelectionDelegate multiSelectionDelegate, string currentDeckId,
            string currentFolderId, Action onDeleteAction, IPopupNavigation popupNavigation)
        {
            MultiSelectionDelegate = multiSelectionDelegate;
            CurrentDeckId = currentDeckId;
            CurrentFolderId = currentFolderId;
            OnDeleteAction = onDeleteAction;
            PopupNavigationService = popupNavigation;
        }

        /// <summary>
        /// A new one-element array is built on each read, so this menu handles only flash-card
        /// items.
        /// </summary>
        public override HomeItemType[] ItemTypes => new[] {HomeItemType.FlashCard};
        public override HomeItemType GetItemType(FolderItemViewModel item)
        {
            return item.HomeTypeDef;
        }

        protected MultiSelectionDelegate MultiSelectionDelegate { get; }

        protected string CurrentDeckId { get; }
        protected string CurrentFolderId { get; }
        protected Action OnDeleteAction { get; }
        protected IPopupNavigation PopupNavigationService { get; }
        public override string CustomTitle => AppResources.OptionFolderFlashCard;

        /// <summary>
        /// Builds four options in fixed order: switch state, PDF, contacts, delete. Only the delete
        /// entry is flagged destructive. Nothing is awaited, and the finished list is wrapped with
        /// Task.FromResult.
        /// </summary>
        public override Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
        {
            var result = new List<OptionsPopupItem>
            {
                new OptionsPopupItem
                {
                    Icon = "\uE949",
                    Title = AppResources.FlashCardContextActionMenuSwitchState,
                    AssociatedActionAsync = () => SwitchState(item)
                },
                new OptionsPopupItem
                {
                    Icon = "\uE91C",
                    Title = AppResources.FlashCardContextActionMenuShareAsPDF,
                    AssociatedActionAsync = () => ShareAsPdf(item)
                },
                new OptionsPopupItem
                {
                    Icon = "\uE915",
                    Title = AppResources.StringSharedWithContact,
                    AssociatedActionAsync = () => ShareWithContacts(item)
                },
                new OptionsPopupItem
                {
                    Icon = "\uE942",
                    Title = AppResources.StringDelete,
                    IsDestructive = true,
                    AssociatedActionAsync = () => DeleteFlashCard(item)
                }
            };

            // With a selection delegate the move option goes first, giving five entries. It uses
            // the synchronous AssociatedAction rather than AssociatedActionAsync.
            if (MultiSelectionDelegate != null)
                result.Insert(0, new OptionsPopupItem
                {
                    Icon = "\uE92F",
                    Title = AppResources.FlashCardContextActionMenuMoveCard,
                    AssociatedAction = () => MoveFlashCards(item)
                });

            return Task.FromResult(result.ToArray());
        }

        /// <summary>
        /// Toggles the list's selection mode. Turning it on also selects the long-pressed card and
        /// notifies the delegate, so the mode starts with one card chosen. Turning it off leaves
        /// that card's IsSelected value as it was.
        /// </summary>
        private void MoveFlashCards(FolderItemViewModel item)
        {
            MultiSelectionDelegate.IsSelectionActive = !MultiSelectionDelegate.IsSelectionActive;
            if (MultiSelectionDelegate.IsSelectionActive)
            {
                item.IsSelected = true;
                MultiSelectionDelegate.NotifySelectionChanged();
            }
        }

        private async Task SwitchState(FolderItemViewModel item)
        {
            // Only an explicit yes turns the card's revised state over; its row then shows the new state.
            if (!await AlertPopupPage.ShowConfirmation(PopupNavigationService, item.Title, null, AppResources.StringOK, AppResources.StringCancel))
                return;

            // A false result from the revision service shows the generic error toast and skips the
            // callback below.
            if (!await item.SwitchRevisionState(FlashCardRevisionService))
            {
                await DialogServices.ShowErrorToast(AppResources.SomeThingWentWrongAndWeAreIntrested);
                return;
            }
            // On success this runs OnDeleteAction, the same callback passed to deletion, if one
            // was given.
            OnDeleteAction?.Invoke();
        }

        private async Task ShareAsPdf(FolderItemViewModel item)
        {
            // The PDF holds the card's question and answer page images.
            var content = await SharingPDFServices.PreparePDFContentForFlashCard(item.HomeItemId);
            // A null result ends the action silently, with no export and no message.
            if (content == null)
                return;

            await PDFService.ExportAsync(content);
        }

        private async Task ShareWithContacts(FolderItemViewModel item)
        {
            var content = await ContactListPopupPage.Show(item.GetDto(), PopupNavigationService);

            // A null or empty contact list skips the sharing.
            if (content?.Count > 0
                && await SharingToContactService.ShareFlashCardToContactAsync(item.HomeItemId, content, default))
            {
                // Only a true result from the sharing service shows the success toast. A false one
                // ends without any message.
                await DialogServices.ShowSuccesToast(AppResources.ShareWithContactsConfirmationMessage);
            }
        }

        /// <summary>
        /// Wraps the single card in a one-element array and hands this menu's stored deck id,
        /// folder id and callback to the shared deletion routine.
        /// </summary>
        private Task DeleteFlashCard(FolderItemViewModel item)
        {
            return DeleteFlashCards(
                AppResources.FlashCardContextActionMenuConfirmDeleteFlashcard,
                AppResources.FlashCardContextActionMenuDeletionSuccesfully,
                new[] {item},
                CurrentDeckId,
                CurrentFolderId,
                OnDeleteAction
            );
        }

        /// <summary>
        /// Deletes any number of cards after a single confirmation. The deck id, folder id and
        /// callback default to null.
        /// </summary>
        public async Task DeleteFlashCards(
            string confirmationMessage,
            string successMessage,
            FolderItemViewModel[] itemsToDelete,
            string currentDeckId = null,
            string currentFolderId = null,
            Action deleteCompletedAction = null)
        {
            bool response = await DialogServices.DisplayDeleteConfirmationAlertAsync(confirmationMessage);

            if (!response)
                return;

            // The caller is notified before the deletion completes, so the UI refreshes at once.
            deleteCompletedAction?.Invoke();

            // All items' DTOs go to one DeleteFlashCardAsync call run through ExecuteBlocking.
            // Only that result's Succeeded flag decides whether a toast is shown.
            var deleted = await ExecuteBlocking(() => FlashCardService.DeleteFlashCardAsync(itemsToDelete.Select(i => i.GetDto())));

            // The toast is skipped only when a folder id is given and equals the deck id. Folder
            // "a" with deck "a" shows nothing. Folder "a" with deck "b", or a null folder, shows
            // it. A failed deletion shows no message here.
            if (deleted.Succeeded && (currentFolderId == null || currentFolderId != currentDeckId))
            {
                await DialogServices.ShowSuccesToast(successMessage);
            }
        }
    }
}
