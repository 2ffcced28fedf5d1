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
    /// Context menu for a single flashcard row, offering switch state, PDF export, contact sharing
    /// and delete, plus a move entry when multi-selection is available.
    /// </summary>
    public class FlashCardContextActionMenu : FileBasedContextActionMenu<FolderItemViewModel>
    {
        /// <summary>
        /// Without a selection delegate, deck or folder ids, or delete callback, the menu omits the
        /// move option and nothing is notified after delete or switch state.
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

            // The move entry goes first, and only when a selection delegate exists, because
            // MoveFlashCards dereferences it without a null check.
            if (MultiSelectionDelegate != null)
                result.Insert(0, new OptionsPopupItem
                {
                    Icon = "\uE92F",
                    Title = AppResources.FlashCardContextActionMenuMoveCard,
                    AssociatedAction = () => MoveFlashCards(item)
                });

            return Task.FromResult(result.ToArray());
        }

        private void MoveFlashCards(FolderItemViewModel item)
        {
            // Toggles selection mode; the tapped card is preselected only when the toggle turns
            // selection on, so turning it off leaves selection flags untouched.
            MultiSelectionDelegate.IsSelectionActive = !MultiSelectionDelegate.IsSelectionActive;
            if (MultiSelectionDelegate.IsSelectionActive)
            {
                item.IsSelected = true;
                MultiSelectionDelegate.NotifySelectionChanged();
            }
        }

        private async Task SwitchState(FolderItemViewModel item)
        {
            var growlResult = await PopupNavigationService.PushAsync<ResultFromDialog<bool>>(new UIHelper.GrowlPopupArgs
            {
                Args = new ResultFromDialogArg<bool, MoveFlashCardsPopup, MoveFlashCardsViewModel>()
            });

            if (growlResult.IsError)
                return;

            // Only an explicit true from the dialog triggers the server call; false or no content
            // leaves the card as it is.
            if (growlResult.TryGetContent(out var content))
                if (content)
                {
                    await FlashCardServerAdapter.GetDefaultInstance().SwitchFlashCardState(item.HomeItemId);
                    // OnDeleteAction is invoked without a null check, so a menu built by the
                    // popup-only constructor throws here after a confirmed switch.
                    OnDeleteAction();
                    UIHelper.ShowFeedback(AppResources.SomeThingWentWrongAndWeAreIntrested);
                }
        }

        private async Task ShareAsPdf(FolderItemViewModel item)
        {
            var result = (await FlashCardServerAdapter.GetDefaultInstance().CreatePDF(item.GetDto()));
            if (result.IsError)
                return;

            var stack = new List<IImage>();
            // Questions are added before answers, so the PDF lists all question images first, then
            // all answer images, in that order.
            foreach (var image in result.Content.Questions) stack.Add(image);

            foreach (var image in result.Content.Answers) stack.Add(image);

            PdfHelper.ConvertToPdf(stack.ToArray(), item.Name);
        }

        private async Task ShareWithContacts(FolderItemViewModel item)
        {
            var result = await PopupNavigationService.PushAsync<ResultFromDialog<List<ContactDTO>>>(
                new UIHelper.GrowlPopupArgs
                {
                    Args = new ResultFromDialogArg<List<ContactDTO>, ContactListPopup, ContactListViewModel>(
                        vm => { vm.AddAccessDisplayModeOnce = true; }
                    )
                }
            );
            if (result.IsError)
                return;

            // A null or empty contact list skips the server call, so no empty subscriber update is
            // sent.
            if (result.TryGetContent(out var content))
                if (content?.Count > 0)
                {
                    var shareResult = await FlashCardServerAdapter.GetDefaultInstance()
                        .AddSubscribers(item.HomeItemId, content.Select(c => c.AccountId).ToArray());
                    if (shareResult.IsError == false)
                    {
                        UIHelper.ShowFeedback(AppResources.ShareWithContactsConfirmationMessage);
                    }
                }
        }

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

        public async Task DeleteFlashCards(
            string confirmationMessage,
            string successMessage,
            FolderItemViewModel[] itemsToDelete,
            string currentDeckId = null,
            string currentFolderId = null,
            Action deleteCompletedAction = null)
        {
            // The confirmation receives the item count so its wording can reflect how many cards
            // are being deleted.
            bool response = await PopupNavigationService.DeleteHomeItemConfirmationAsync(confirmationMessage, itemsToDelete.Length);

            if (!response)
                return;

            var result = await FlashCardServerAdapter.GetDefaultInstance()
                .GetUserFolder();

            if (result.IsError)
                return;

            var deletedItems = itemsToDelete.Select(i => i.GetDto()).ToArray();
            // Picks the first user folder whose children include any card being deleted; cards
            // spread across several folders are only removed from that one folder.
            var folderDto = result.Content.FirstOrDefault(f => f.Children.Any(item =>
                itemsToDelete.Any(tdi => tdi.HomeItemId == item.HomeItemId)));
            Watch.LogDuration(GetType(), $"{nameof(DeleteFlashCards)}"
            , () =>
            {
                // The children list is mutated on the main thread, since bound UI may observe it.
                MainThreadHelper.Invoke(()=>
                {
                    foreach (var deletedItem in deletedItems)
                    {
                        // A card missing from the folder yields null here, and List.Remove(null)
                        // then returns false without throwing.
                        var factsheet = folderDto.Children.FirstOrDefault(f => f.HomeItemId == deletedItem.HomeItemId);
                        folderDto.Children.Remove(factsheet);
                    }
                });
            });



            // The caller is notified before the server update completes, so the UI refreshes even
            // if the update later fails.
            deleteCompletedAction?.Invoke();

            await ExecuteMethodWithBusyLoading(async () =>
            {
                await FlashCardServerAdapter.GetDefaultInstance()
                    .Update(HomeItemType.Folder, new[]
                    {
                        folderDto
                    });
            });

            // Feedback is shown when no folder id is given or when folder and deck ids differ;
            // when both are set and equal it is suppressed.
            if (currentFolderId == null || currentFolderId != currentDeckId)
            {
                UIHelper.ShowFeedback(successMessage);
            }
        }
    }
}
