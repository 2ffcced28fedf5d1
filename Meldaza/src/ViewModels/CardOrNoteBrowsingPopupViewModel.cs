/*
 * Backs a popup that pages through previews of the cards or note pages in a folder and hands back
 * the current one as a HomeItemDTO, or null on close. Initialize must be called with the service
 * before the commands are used. It reads the folder's preview count, runs a blocking fetch of the
 * first batch followed by a sync, and then loads Items. LoadMore raises the loaded count by three
 * and repeats the fetch and sync. RemainingThreshold shows how many remain, or -1. The folder's
 * type decides whether elements are synced as note pages or as cards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using main_shared.Helpers;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.CalendarDTO;
using Meldaza.Helpers;

namespace Meldaza.ViewModels
{
    public class CardOrNoteBrowsingPopupViewModel
        : BlockingBase
    {
        private List<CardOrNoteBrowsing> _items;
        private CardOrNoteBrowsing _currentItem;
        private CardOrNoteBrowsing _previousItem;
        /// <summary>
        /// Batch size: the count loaded first and the amount added by each LoadMore.
        /// </summary>
        private int _incrementLoadedCount = 3;
        /// <summary>
        /// Replaced in Initialize by the folder's preview count.
        /// </summary>
        private int _maxLoadedCount = 3;
        private int _remainingThreshold;
        private int _currentLoadedCount;
        private HomeItemDTO _folder;
        private ICardOrNoteService _cardOrNoteService;

        #region Constructors

        public CardOrNoteBrowsingPopupViewModel(HomeItemDTO item, PopupHelper<HomeItemDTO> helper)
        {
            Folder = item;
            CloseCommand = new XCommand(OnCloseCommand);
            NavigateToNoteCommand = new XCommand(OnNavigateToNoteCommand);
            LoadMoreCardOrNoteCommand = new XCommand(OnLoadMoreCardOrNoteCommand);
            PopupHelper = helper;
        }

        #endregion
        
        #region Properties
        
        private PopupHelper<HomeItemDTO> PopupHelper { get; }
        /// <summary>
        /// Note and note-folder types are handled as notes; any other type is handled as cards.
        /// </summary>
        public bool IsNoteWorkflow => Folder.HomeTypeDef == HomeItemType.Note || Folder.HomeTypeDef == HomeItemType.NoteFolder ? true : false;
        public bool ShouldEmptyImageBeShown => Items == null || Items.Count == 0;
        public ICommand CloseCommand { get; }
        public ICommand NavigateToNoteCommand { get; }
        public ICommand LoadMoreCardOrNoteCommand { get; }

        public List<CardOrNoteBrowsing> Items
        {
            get => _items;
            // Raises a change for ShouldEmptyImageBeShown too, because it is derived from Items.
            set => SetProperty(ref _items, value, nameof(Items),
                 nameof(ShouldEmptyImageBeShown));
        }

        public CardOrNoteBrowsing CurrentItem
        {
            get => _currentItem;
            set => SetProperty(ref _currentItem, value);
        }

        public int RemainingThreshold
        {
            get => _remainingThreshold;
            set => SetProperty(ref _remainingThreshold, value);
        }
        public HomeItemDTO Folder
        {
            get => _folder;
            set => SetProperty(ref _folder, value);
        }
        #endregion

        #region Initialize
        public async Task Initialize(ICardOrNoteService services)
        {
            _cardOrNoteService = services;
            // Update the maximum amount to load
            _maxLoadedCount = await _cardOrNoteService.GetPreviewCount(Folder.HomeItemId);

            _currentLoadedCount = _incrementLoadedCount;

            // The fetch asks for one more than the current count (4 on the first load), and the
            // list it returns is passed to SynchronizeCardsOrPages.
            var cardsOrPagesTask = new SyncHandlerActionFirst<List<CardOrNoteBrowsing>>(
              action: () => _cardOrNoteService.GetPreviewList(Folder.HomeItemId, _currentLoadedCount + 1),
              syncAction: SynchronizeCardsOrPages,
              canCancelSync: true,
              progress: () => SynchronisationService.SynchronisationProgress);

            var result = await ExecuteBlocking(cardsOrPagesTask.Execute, syncHandler: cardsOrPagesTask);
            if (result.Succeeded && result.Result != null && result.Result.Count > 0)
            {
                // The loading count of cards or pages is incremented by a value so that bindable list view can dynamically add more items
                Items = await _cardOrNoteService.GetPreviewList(Folder.HomeItemId, _maxLoadedCount);

                CurrentItem = Items.FirstOrDefault();

                // Validate if remaining loading count has any item
                var totalRemainingItems = _maxLoadedCount - _currentLoadedCount;
                // With 10 previews and 3 loaded the threshold is 7. With 0 previews, -3 is clamped
                // to -1.
                RemainingThreshold = totalRemainingItems < -1 ? -1 : totalRemainingItems;
                // Remembering the current item lets LoadMore run only after the user has moved to
                // another item.
                _previousItem = CurrentItem;
            }
        }
        #endregion

        #region SynchronizeCardsOrPages

        /// <summary>
        /// Each element is cast to FromNote or FromCard according to the workflow; an element of
        /// the other kind throws InvalidCastException.
        /// </summary>
        Task<bool> SynchronizeCardsOrPages(List<CardOrNoteBrowsing> elements, CancellationToken cancellationToken)
        {
            if (elements != null)
            {
                if (IsNoteWorkflow)
                {
                    var pages = elements.Select(n => ((CardOrNoteBrowsing.FromNote)n).Dto).ToList();
                    return SynchronisationService.SynchronisationFirstNotePagesPreviewAsync(pages, cancellationToken);
                }
                else
                {
                    var cards = elements.Select(c => ((CardOrNoteBrowsing.FromCard)c).Dto).ToList();
                    return SynchronisationService.SynchronisationFirstCardPagesPreviewAsync(cards, cancellationToken);
                }
            }
            else
            {
                // A null list is reported as an unsuccessful sync, and nothing is synced.
                return Task.FromResult(false);
            }
        }

        #endregion SynchronizeCardsOrPages
        #region Commands
        private async Task OnCloseCommand()
        {
            await PopupHelper.ClosePopupAsync(null);
        }

        private async Task OnLoadMoreCardOrNoteCommand()
        {
            // A load runs only while previews remain and the current item has changed since the
            // last load. Otherwise _previousItem is reset so that the next change can trigger one.
            if (_currentLoadedCount < _maxLoadedCount && _previousItem != CurrentItem)
            {
                // Taken before the increment: with 3 loaded, _nextIndex is 2.
                var _nextIndex = _currentLoadedCount - 1;
                _currentLoadedCount += _incrementLoadedCount;

                var cardsOrPagesTask = new SyncHandlerActionFirst<List<CardOrNoteBrowsing>>(
                  action: () => _cardOrNoteService.GetPreviewList(Folder.HomeItemId, _currentLoadedCount + 1),
                  syncAction: SynchronizeCardsOrPages,
                  canCancelSync: true,
                  progress: () => SynchronisationService.SynchronisationProgress);

                var result = await ExecuteBlocking(cardsOrPagesTask.Execute, syncHandler: cardsOrPagesTask);
                await Task.Delay(200);

                if (result.Succeeded && result.Result != null && result.Result.Count > 0)
                {
                    // Uses the same clamp as Initialize: with 10 previews and 6 loaded, 4 remain.
                    RemainingThreshold = _maxLoadedCount - _currentLoadedCount > -1 ?
                                                _maxLoadedCount - _currentLoadedCount : -1;
                    // The item at _nextIndex (Items[2] after the first batch) becomes the
                    // reference for the next change check.
                    _previousItem = Items.Skip(_nextIndex).FirstOrDefault();
                }
            }
            else
            {
                _previousItem = CurrentItem;
            }
        }

        private async Task OnNavigateToNoteCommand()
        {
            // Requires CurrentItem to be set, which Initialize does only when previews were found.
            await PopupHelper.ClosePopupAsync(CurrentItem.CreateHomeItemDTO());
        }
        #endregion
    }
}
