/*
 * Builds the option list for a flashcard deck's context menu and runs the option the user picks.
 * GetOptions chooses between nine options and a rename-only list based on the tapped item's Count.
 * Each option's lambda captures the item and resolves folder or deck through the abstract
 * GetFolder and GetDeck hooks only when that option runs. Chart, reset, reminder, rename and
 * contact sharing are handled here through the injected navigation and popup services and static
 * services such as FlashCardRevisionService and ReminderService. Study, quiz, move and delete are
 * left to subclasses.
 */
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

        /// <summary>
        /// Stores the three dependencies as given. onResetItemsRevisionStatus may be null, and a
        /// null value only means no one is notified after a reset.
        /// </summary>
        public FlashCardDeckContextActionMenuBase(INavigationService navigationService,
            IPopupNavigation popupNavigationService, Action onResetItemsRevisionStatus)
        {
            NavigationService = navigationService;
            PopupNavigationService = popupNavigationService;
            OnResetItemsRevisionStatus = onResetItemsRevisionStatus;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Invoked only when ResetStatus confirms and the revision service returns true.
        /// </summary>
        protected Action OnResetItemsRevisionStatus { get; }
        protected INavigationService NavigationService { get; }
        protected IPopupNavigation PopupNavigationService { get; }
        /// <summary>
        /// Supplies no custom title, unlike the single-card menu, which returns a resource string.
        /// </summary>
        public override string CustomTitle => null;

        #endregion

        #region Actions

        /// <summary>
        /// The item?.Count &gt; 0 test is false for a null item and for a count of zero. For
        /// example, Count 3 gives the nine-option array and Count 0 gives only rename. The lambdas
        /// defer GetFolder and GetDeck until an option is chosen, so a subclass mapping runs once
        /// per selection, not once per menu build.
        /// </summary>
        public override Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
        {
            // Both branches assign result, so the value returned below is never null.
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
                        // This is the same rename entry as in the full list, so a deck with no
                        // cards can still be renamed.
                        Icon = "\uE918",
                        Title = AppResources.FolderContextActionMenuBaseRenameFolder,
                        AssociatedActionAsync = () => EditFolderName(GetFolder(item), GetDeck(item))
                    }
                };


            // The array is built synchronously. Task.FromResult wraps it to fit the async
            // signature without scheduling work.
            return Task.FromResult(result);
        }

        #endregion

        #region Menu item methods

        private Task SeeProgressChart(FolderItemViewModel deck)
        {
            // The chart view is recorded before navigation starts, whatever the navigation
            // outcome.
            AnalyticService.TrackStudyChart(true);
            // The chart page is opened with Quiz set to true and the deck id as its parameters.
            var parameters = new NavigationParameters {{"Quiz", true}, {"DeckId", deck.HomeItemId}};
            // Navigates modally by string key. The navigation task is returned directly, so the
            // option completes when navigation does.
            return NavigationService.NavigateAsync("FlashCardProgressChartViewModel", parameters,
                useModalNavigation: true, animated: true);
        }

        private async Task ResetStatus(FolderItemViewModel folder)
        {
            // The status is reset only after explicit confirmation.
            if (!await AlertPopupPage.ShowConfirmation(PopupNavigationService, AppResources.GrowlPopupItemDeckStatusPromptTitle, null,
                    AppResources.StringOK, AppResources.StringCancel))
                return;

            // A false result ends silently, with no toast and no callback, so the caller refreshes
            // only after a successful reset.
            if (!await FlashCardRevisionService.ResetFlashCardQuizCompletely(folder.HomeItemId))
                return;

            // The null-conditional call turns a missing callback into a no-op.
            OnResetItemsRevisionStatus?.Invoke();
        }

        private async Task SetReminder(FolderItemViewModel folder)
        {
            // The picker opens at the current reminder, or now when there is none.
            var currentReminder = await ReminderService.GetFlashCardFolderReminder(folder.HomeItemId);

            // The popup result is nullable, and null means no time was chosen. Past this check,
            // content.Value is safe to read.
            var content = await ReminderPopupPage.Show(PopupNavigationService, currentReminder?.LocalDateTime);
            // Returning here leaves any existing reminder in place.
            if (content == null)
                return;

            // Choosing a new time replaces the existing reminder rather than adding a second one.
            if (currentReminder != null)
                await ReminderService.DeleteFlashCardFolderReminder(folder.HomeItemId);
            // The delete result above is not checked. Analytics are tracked only when setting the
            // reminder returns true.
            if (await ReminderService.SetFlashCardFolderReminder(folder.HomeItemId, content.Value))
                AnalyticService.TrackReminderStudy();
        }

        private async Task EditFolderName(FolderItemViewModel originalFolder, FolderItemViewModel deck)
        {
            // The edit popup is seeded with the folder's DTO, so it can show the current name.
            var content = await AddFolderPopupPage.ShowEdit(PopupNavigationService, originalFolder.GetDto());
            // A cancelled or unchanged title skips the service call. Because string == is ordinal
            // and case-sensitive, "Biology" to "Biology" makes no request, while "Biology" to
            // "biology" does.
            if (content == null || content.Title == originalFolder.Title)
                return;

            // The local view model is only updated after the rename is accepted, keeping the list
            // consistent with the stored folder.
            if (await MainPageService.UpdateHomeItemTitle(originalFolder.GetDto(), content.Title))
            {
                // The folder's Title is updated locally only after the rename succeeds.
                originalFolder.Title = content.Title;
                // "Flashcards" tags this analytics event as a flashcard folder rename.
                AnalyticService.TrackFolderRename("Flashcards");
            }
        }

        /// <summary>
        /// The folder from GetFolder is shared here, whereas the single-card menu shares one card
        /// by its id.
        /// </summary>
        private async Task ShareWithContacts(FolderItemViewModel folder)
        {
            // The contact picker receives the folder's DTO and returns the chosen contacts, or
            // null.
            var content = await ContactListPopupPage.Show(folder.GetDto(), PopupNavigationService);

            // A null or empty contact list skips the sharing, so nothing is sent to nobody.
            if (content?.Count > 0
                && await SharingToContactService.ShareFlashcardFolderToContactAsync(folder.HomeItemId, content, default))
            {
                // The toast appears only when the service reports true; a failed share gives no
                // feedback.
                await DialogServices.ShowSuccesToast(AppResources.ShareWithContactsConfirmationMessage);
            }
        }

        #endregion

        #region Abstract methods

        /// <summary>
        /// Mapping hooks: each subclass takes one of folder or deck from the tapped item and the
        /// other from its constructor.
        /// </summary>
        protected abstract FolderItemViewModel GetFolder(FolderItemViewModel item);
        /// <summary>
        /// GetDeck feeds quiz, chart, move and delete, and GetFolder feeds reset, reminder and
        /// share. Rename and study receive both.
        /// </summary>
        protected abstract FolderItemViewModel GetDeck(FolderItemViewModel item);

        /// <summary>
        /// Called only from the quiz option, with the mapped deck.
        /// </summary>
        protected abstract Task ActivateQuizMode(FolderItemViewModel deck);
        /// <summary>
        /// Called only from the study option and receives both mappings, so an implementation can
        /// use either.
        /// </summary>
        protected abstract Task ActivateStudyMode(FolderItemViewModel folder, FolderItemViewModel deck);
        /// <summary>
        /// Called from the move option. As an async option, it is awaited rather than run
        /// synchronously like the single-card move.
        /// </summary>
        protected abstract Task MoveFlashCards(FolderItemViewModel deck);
        /// <summary>
        /// Called from the destructive delete option with the mapped deck. Any confirmation is up
        /// to the implementation.
        /// </summary>
        protected abstract Task DeleteFlashcards(FolderItemViewModel deck);

        #endregion
    }
}
