/*
 * Maps a home item's kind to the page that shows it and builds that page's navigation parameters.
 * DocumentNavigationHelper turns a kind and an id into such an item and hands it to
 * NavigationHelper. Memos and requests without an id take their own routes.
 */
namespace Meldaza.ViewModels
{
    using DryIoc;
    using main_shared.Domain.Services;
    using main_shared.ModelsDTO;
    using main_shared.ModelsDTO.Attributes;
    using Newtonsoft.Json;
    using Prism.Navigation;
    using Meldaza.Views;
    using sync_shared.Services.OpenAPI.v1;
    using Xamarin.Forms;

    public class NavigationHelper : BlockingBase
    {
        /// <summary>
        /// A single shared instance, used by DocumentNavigationHelper.
        /// </summary>
        public static NavigationHelper Instance { get; } = new NavigationHelper();

        /// <summary>
        /// Opens the page of the item by its kind: a note or card (or one of its pages), a flash
        /// card, a deck, a flash card folder, a note or card folder, a diary page, the memos. Other
        /// kinds open nothing.
        /// </summary>
        public Task<INavigationResult> NavigateToItemPage(HomeItemDTO item, INavigationService navigationService, INavigationParameters parameters = null)
        {
            var navigation = new NavigationParameters();
            // The caller's parameters are copied first, and the kind-specific keys are added after
            // them.
            if (parameters is System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, object>> given)
            {
                foreach (var parameter in given)
                {
                    navigation.Add(parameter.Key, parameter.Value);
                }
            }

            string key;
            // A null item yields a null kind, which matches no case and falls to default.
            switch (item?.HomeTypeDef)
            {
                case HomeItemType.Note:
                case HomeItemType.Card:
                case HomeItemType.NotePage:
                case HomeItemType.CardPage:
                    key = nameof(CardOrNoteDetailViewModel);
                    navigation.Add(CardOrNoteDetailViewModel.CardOrNoteParameter, item);
                    // The note-workflow flag is true for Note and NotePage, and false for Card and
                    // CardPage.
                    navigation.Add(CardOrNoteViewModelBase.IsNoteWorkflowParameter, item.HomeTypeDef == HomeItemType.Note || item.HomeTypeDef == HomeItemType.NotePage);
                    break;
                case HomeItemType.FlashCard:
                    key = nameof(SingleFlashcardDetailViewModel);
                    // Flash cards are passed under the literal key "FlashCard".
                    navigation.Add("FlashCard", item);
                    break;
                case HomeItemType.FlashCardDeck:
                    key = nameof(FlashcardDeckViewModel);
                    navigation.Add(FlashcardDeckViewModel.DeckParameterName, item);
                    break;
                case HomeItemType.FlashCardFolder:
                    key = nameof(FlashcardFolderDetailViewModel);
                    navigation.Add(FlashcardFolderDetailViewModel.ItemParameterName, item);
                    break;
                case HomeItemType.NoteFolder:
                case HomeItemType.CardFolder:
                    key = nameof(CardOrNoteFolderDetailViewModel);
                    navigation.Add(CardOrNoteFolderDetailViewModel.ItemParameter, item);
                    navigation.Add(CardOrNoteViewModelBase.IsNoteWorkflowParameter, item.HomeTypeDef == HomeItemType.NoteFolder);
                    break;
                case HomeItemType.CalendarPage:
                    key = nameof(DairyDetailViewModel);
                    navigation.Add(DairyDetailViewModel.CurrentItemParameter, item);
                    break;
                case HomeItemType.MemoPage:
                case HomeItemType.MemoFolder:
                    key = nameof(MemoFolderDetailViewModel);
                    // Both memo kinds open the memo folder view. The item is wrapped in a
                    // FolderItemViewModel under the key that view reads in OnInitializeAsync.
                    navigation.Add(MemoFolderDetailViewModel.ItemsParameter, new FolderItemViewModel(item));
                    break;
                default:
                    // Unhandled kinds return a completed task holding null, so callers get null
                    // instead of a navigation result.
                    return Task.FromResult<INavigationResult>(null);
            }

            return navigationService.NavigateAsync(key, navigation);
        }
    }

    /// <summary>
    /// Opens an item's page from its kind and id (notification taps).
    /// </summary>
    public static class DocumentNavigationHelper
    {
        public static async Task NavigationToDocument(INavigationService navigationService, HomeItemType type, string homeItemId)
        {
            // A shared document's notification carries no item id: the items shared with the user
            // are in the shared-with-me folder.
            if (string.IsNullOrEmpty(homeItemId))
            {
                await navigationService.NavigateAsync(nameof(SharedFolderViewModel));
                return;
            }
            // A memo opens on its own page
            if (type == HomeItemType.MemoPage)
            {
                // The id goes under ItemId, so MemoDetailViewModel loads that single memo and
                // syncs that page by the same id.
                await navigationService.NavigateAsync(nameof(MemoDetailViewModel), new NavigationParameters { { MemoDetailViewModel.SingleItemIdParameter, homeItemId } });
                return;
            }
            // Other kinds resolve the shared main-page service from the container and look up the
            // item by id and kind. If nothing is found, no navigation happens.
            var item = await BlockingBase.GetContainerService().Resolve<ISharedMainPageService>().GetHomeItemById(homeItemId, type);
            if (item != null)
            {
                await NavigationHelper.Instance.NavigateToItemPage(item, navigationService);
            }
        }
    }
}
