using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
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
    /// Shared deck menu; subclasses decide which item is the folder and which the deck, and how
    /// study, quiz, move and delete behave.
    /// </summary>
    public abstract class FlashCardDeckContextActionMenuBase : FileBasedContextActionMenu<FolderItemViewModel>
    {
        #region Constructors

        public FlashCardDeckContextActionMenuBase(INavigationService navigationService,
            IPopupNavigation popupNavigationService, Action onResetItemsRevisionStatus)
        {
            NavigationService = navigationService;
            PopupNavigationService = popupNavigationService;
            OnResetItemsRevisionStatus = onResetItemsRevisionStatus;
        }

        #endregion

        #region Properties

        protected Action OnResetItemsRevisionStatus { get; }
        protected INavigationService NavigationService { get; }
        protected IPopupNavigation PopupNavigationService { get; }
        public override string CustomTitle => null;

        #endregion

        #region Actions

        public override Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
        {
            OptionsPopupItem[] result = null;
            // A null item or one with no cards gets only the rename option, since study, quiz,
            // chart, reset, reminder, move, share and delete need cards.
            if (item?.Count > 0)
                result = new[]
                {
                    new OptionsPopupItem
                    {
                        Icon = "\uE93B",
                        Title = AppResources.FlashCardDeckContextActionMenuBaseActiveStudyMode,
                        AssociatedActionAsync = () => ActivateStudyMode(GetFolder(item), GetDeck(item))
                    },
                    new OptionsPopupItem
                    {
                        Icon = "\uE934",
                        Title = AppResources.FlashCardDeckContextActionMenuBaseActiveQuizMode,
                        AssociatedActionAsync = () => ActivateQuizMode(GetDeck(item))
                    },
                    new OptionsPopupItem
                    {
                        Icon = "\uE906",
                        Title = AppResources.FlashCardDeckContextActionMenuBaseProgressChart,
                        AssociatedActionAsync = () => SeeProgressChart(GetDeck(item))
                    },
                    new OptionsPopupItem
                    {
                        Icon = "\uE935",
                        Title = AppResources.FlashCardDeckContextActionMenuBaseResetStatus,
                        AssociatedActionAsync = () => ResetStatus(GetFolder(item))
                    },
                    new OptionsPopupItem
                    {
                        Icon = "\uE918",
                        Title = AppResources.FolderContextActionMenuBaseRenameFolder,
                        AssociatedActionAsync = () => EditFolderName(GetFolder(item), GetDeck(item))
                    },
                    new OptionsPopupItem
                    {
                        Icon = "\uE936",
                        Title = AppResources.FlashCardDeckContextActionMenuBaseAddReminder,
                        AssociatedActionAsync = () => SetReminder(GetFolder(item))
                    },
                    new OptionsPopupItem
                    {
                        Icon = "\uE92F",
                        Title = AppResources.FlashCardDeckContextActionMenuBaseMoveFlashCard,
                        AssociatedActionAsync = () => MoveFlashCards(GetDeck(item))
                    },
                    new OptionsPopupItem
                    {
                        Icon = "\uE915",
                        Title = AppResources.FlashCardDeckContextActionMenuBaseShareFolder,
                        AssociatedActionAsync = () => ShareWithContacts(GetFolder(item))
                    },
                    new OptionsPopupItem
                    {
                        Icon = "\uE942",
                        Title = AppResources.StringDelete,
                        IsDestructive = true,
                        AssociatedActionAsync = () => DeleteFlashcards(GetDeck(item))
                    }
                };

            else
                result = new[]
                {
                    new OptionsPopupItem
                    {
                        Icon = "\uE918",
                        Title = AppResources.FolderContextActionMenuBaseRenameFolder,
                        AssociatedActionAsync = () => EditFolderName(GetFolder(item), GetDeck(item))
                    }
                };


            return Task.FromResult(result);
        }

        #endregion

        #region Menu item methods

        private Task SeeProgressChart(FolderItemViewModel deck)
        {
            AnalyticService.TrackStudyChart(true);
            // The chart page is opened with Quiz set to true and the deck id as its parameters.
            var parameters = new NavigationParameters {{"Quiz", true}, {"DeckId", deck.HomeItemId}};
            return NavigationService.NavigateAsync("FlashCardProgressChartViewModel", parameters,
                useModalNavigation: true, animated: true);
        }

        private async Task ResetStatus(FolderItemViewModel folder)
        {
            var growlResult = await
                PopupNavigationService.PushAsync<ResultFromDialog<bool>>(new UIHelper.GrowlPopupArgs
                {
                    Args = new ResultFromDialogArg<bool, PromptPopup, PromptViewModel>(vm =>
                    {
                        vm.Title = AppResources.GrowlPopupItemDeckStatusPromptTitle;
                        vm.OverlayIconGlyph = AppResources.IconKeysReset;
                    })
                });

            // A cancelled prompt returns here just like an error, so the status is reset only
            // after explicit confirmation.
            if (growlResult.IsError || growlResult.UserCancelled)
                return;

            var result = await FlashCardServerAdapter.GetDefaultInstance()
                .UpdateFlashCardDeckStatus(folder.HomeItemId, null);
            if (result.IsError)
                return;

            OnResetItemsRevisionStatus?.Invoke();
        }

        private async Task SetReminder(FolderItemViewModel folder)
        {
            // A null notification result yields a null current reminder, which the dialog shows as
            // no reminder set.
            var currentReminder = (await FlashCardServerAdapter.GetDefaultInstance()
                    .GetFolderNotification(folder.HomeItemId))
                ?.LocalReminder;

            var result = await PopupNavigationService.PushAsync<ResultFromDialog<DateTimeOffset?>>(
                new UIHelper.GrowlPopupArgs
                {
                    Args = new ResultFromDialogArg<DateTimeOffset?, SetReminderPopup, SetReminderViewModel>(
                        vm => { vm.ReminderDisplayDateTime = currentReminder; }
                    )
                }
            );

            if (result.IsError)
                return;

            if (result.TryGetContent(out var content))
            {
                // An existing reminder is always deactivated first so that choosing a new time
                // replaces it rather than adding a second one.
                if (currentReminder != null)
                    await PopupNavigationService.DeactivateReminder(folder.HomeItemId);

                // An empty result value means the user cleared the reminder; after deactivation
                // nothing new is scheduled.
                if (content.HasValue)
                    await PopupNavigationService.ActivateReminder(folder.HomeItemId, content.Value.LocalDateTime);
            }
        }

        private async Task EditFolderName(FolderItemViewModel originalFolder, FolderItemViewModel deck)
        {
            var growlResult = await PopupNavigationService.PushAsync<ResultFromDialog<HomeItemDTO>>(
                new UIHelper.GrowlPopupArgs
                {
                    Args = new FolderNameResultFromDialogArg<HomeItemDTO,
                        CreateFolderPopup, CreateFolderViewModel>(
                        vm =>
                        {
                            vm.IsRenamingPopup = true;
                            vm.Title = AppResources.StringEdit;
                            vm.FolderNamePlaceHolder = AppResources.StringEnterTheNameOfTheFolder;
                            // The entry is prefilled as icon, space, title; with a null deck it
                            // becomes a single space.
                            vm.FolderNameEntry = deck?.HomeItemIcon + " " + deck?.Title;
                        },
                        resultDto => { resultDto.HomeItemId = originalFolder.HomeItemId; })
                });

            if (growlResult.IsError)
                return;

            if (growlResult.TryGetContent(out var content))
            {
                var result = await FlashCardServerAdapter.GetDefaultInstance().Update(HomeItemType.Folder,
                    new[] {content});

                if (result.IsError)
                    return;

                // The local view model is only updated after the server accepts the rename,
                // keeping the list consistent with the server.
                originalFolder.Title = content.Name;
                originalFolder.HomeItemIcon = content.Icon;
            }
        }

        private async Task ShareWithContacts(FolderItemViewModel folder)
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

            if (result.TryGetContent(out var content))
                if (content?.Count > 0)
                {
                    var shareResult = await FlashCardServerAdapter.GetDefaultInstance()
                        .AddSubscribers(folder.HomeItemId, content.Select(c => c.AccountId).ToArray());
                    if (shareResult.IsError == false)
                    {
                        UIHelper.ShowFeedback(AppResources.ShareWithContactsConfirmationMessage);
                    }
                }
        }

        #endregion

        #region Abstract methods

        /// <summary>
        /// Mapping hooks: each subclass takes one of folder or deck from the tapped item and the
        /// other from its constructor.
        /// </summary>
        protected abstract FolderItemViewModel GetFolder(FolderItemViewModel item);
        protected abstract FolderItemViewModel GetDeck(FolderItemViewModel item);

        protected abstract Task ActivateQuizMode(FolderItemViewModel deck);
        protected abstract Task ActivateStudyMode(FolderItemViewModel folder, FolderItemViewModel deck);
        protected abstract Task MoveFlashCards(FolderItemViewModel deck);
        protected abstract Task DeleteFlashcards(FolderItemViewModel deck);

        #endregion
    }
}
