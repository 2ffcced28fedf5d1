using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Common;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Interfaces;
using Xamarin.Forms;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// Shared deck view model
    /// </summary>
    public class SharedFlashcardDeckViewModel : ViewModelBase
    {
        /// <summary>
        /// Navigation parameter key
        /// </summary>
        public const string DeckParameterName = "Deck";

        /// <summary>
        /// View model constructor
        /// </summary>
        /// <param name="navigationService">Injected navigation service</param>
        public SharedFlashcardDeckViewModel(INavigationService navigationService) : base(navigationService)
        {

        }

        SharedItemDTO _currentDeck;
        /// <summary>
        /// Current deck
        /// </summary>
        public SharedItemDTO CurrentDeck
        {
            get => _currentDeck;
            set { SetProperty(ref _currentDeck, value); }
        }

        ObservableCollection<SharedItemViewModel> _items;
        /// <summary>
        /// Contained flash card items
        /// </summary>
        public ObservableCollection<SharedItemViewModel> Items
        {
            get => _items;
            // FlashcardCount and ItemsIsEmpty are computed from Items, so they are raised only
            // when Items actually changes.
            set { if(SetProperty(ref _items, value)) RaisePropertiesChanged("FlashcardCount", "ItemsIsEmpty"); }
        }

        /// <summary>
        /// Number of contained flashcards
        /// </summary>
        public int FlashcardCount => Items?.Count ?? 0;

        /// <summary>
        /// Items is empty flag
        /// </summary>
        public bool ItemsIsEmpty => Items == null || Items.Count == 0;

        protected override void OnInitialize(INavigationParameters parameters)
        {
            // Expects the deck parameter to be present; when it is missing, deck is null and the
            // next access throws.
            var deck = parameters.GetValue<SharedItemDTO>(DeckParameterName);
            CurrentDeck = deck;

            if (deck.ListSharedItems != null)
            {
                Items = new ObservableCollection<SharedItemViewModel>(deck.ListSharedItems.Select(item =>
                new SharedItemViewModel(item, null, null, null, DisabledMultiSelectionDelegate.Instance)));
            }
            else
            {
                // An empty collection rather than null keeps FlashcardCount at 0 and ItemsIsEmpty
                // true.
                Items = new ObservableCollection<SharedItemViewModel>();
            }
        }

        protected override bool SynchronizationRequired => true;

        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters, System.Threading.CancellationToken cancellationToken)
        {
            var deck = parameters.GetValue<SharedItemDTO>(DeckParameterName);

            // Shared diary items and decks shared from the app (a zip) use the zip synchronization,
            // and everything else is synchronized as a flashcard deck by Id.
            if (deck.SharedType == SharedItemType.DairySharedWith || deck.SharedType == SharedItemType.FlashCardFolderZip)
            {
                return SynchronisationService.SynchronisationZipSharedWithMePagesViewAsync(deck, cancellationToken);
            }
            return SynchronisationService.SynchronisationSharedWithMePagesViewAsync(SharedItemType.FlashcardDeck,
                deck.Id, cancellationToken);
        }
    }
}
