/*
 * Shows the items returned by MainPageService.ListOfHomeItemInSharedWithMe as a list of
 * SharedItemViewModel wrappers, and opens a detail page chosen by each item's shared type when it
 * is tapped. The list is loaded on initialization and rebuilt the same way on every reload, while
 * synchronization asks SynchronisationService to sync the HomeItems view. Each wrapper receives
 * three callbacks from this page: tap navigation, the options menu of
 * SharedItemContextActionHelper, and removal, which drops the item from Items and asks
 * MainPageService to delete it. SharedItemViewModel also turns the DTO's image id list into
 * optional front and back page DTOs.
 */
using main_shared.ModelsDTO.Attributes;
using Prism.Events;
using Prism.Navigation;
using Meldaza.Models;
using Meldaza.Resx;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Meldaza.ViewModels
{
    public class SharedFolderViewModel : ViewModelBase
    {
        public SharedFolderViewModel(INavigationService navigationService, IEventAggregator eventAggregator) :
            base(navigationService, eventAggregator)
        {
            // This must be set in the constructor: CreateViewModel binds
            // ContextActionHelper.DisplayItemOptions as a method group, and creating that delegate
            // on a null instance throws NullReferenceException. Only one menu,
            // SharedWithMeContextActionMenu, is registered.
            ContextActionHelper = new SharedItemContextActionHelper(PopupNavigationService, new[]
            {
                new SharedWithMeContextActionMenu(PopupNavigationService)
            });
        }

        protected SharedItemContextActionHelper ContextActionHelper { get; }

        private ObservableCollection<SharedItemViewModel> _items;
        public ObservableCollection<SharedItemViewModel> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            var list = await MainPageService.ListOfHomeItemInSharedWithMe();

            // The whole collection is replaced rather than refilled, so SetProperty raises a
            // change for Items and bindings pick up the new instance. An empty result gives an
            // empty collection, never null.
            Items = new ObservableCollection<SharedItemViewModel>(list.Select(itm => CreateViewModel(itm)));
            Title = AppResources.SharedWithMeFolderName;

            Watch(() => Items);
        }

        protected override bool SynchronizationRequired => true;

        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters, System.Threading.CancellationToken cancellationToken)
        {
            // The cancellation token is passed straight through, and the service's boolean result
            // is returned unchanged.
            return SynchronisationService.SynchronisationViewAsync(SynchroViewType.HomeItems, cancellationToken);
        }

        protected override async Task OnReloadAsync(INavigationParameters parameters, ReloadReason reason)
        {
            // Same query and wrapping as initialization; Title is not touched on reload.
            var list = await MainPageService.ListOfHomeItemInSharedWithMe();
            Items = new ObservableCollection<SharedItemViewModel>(list.Select(itm => CreateViewModel(itm)));
        }

        /// <summary>
        /// Tapped items go to one of three pages, and the parameter key must match what that page
        /// reads: card, note, card-folder, note-folder and both shared card-or-note types open
        /// SharedCardOrNoteDetailViewModel under "CardOrNote"; the three deck types open
        /// SharedFlashcardDeckViewModel under "Deck"; the two single-flashcard types open
        /// SingleFlashcardDetailViewModel under "FlashCard". Any other type does nothing. Targets
        /// are named through nameof, so each page must be registered under its view model's class
        /// name.
        /// </summary>
        protected async Task OnItemTappedCommand(SharedItemViewModel item)
        {
            if (item.SharedType == SharedItemType.Card || item.SharedType == SharedItemType.Note
                || item.SharedType == SharedItemType.CardFolder || item.SharedType == SharedItemType.NoteFolder)
            {
                var parameters = new NavigationParameters { { "CardOrNote", item.Dto } };
                await NavigationService.NavigateAsync(nameof(SharedCardOrNoteDetailViewModel), parameters);
            }
            else if (item.SharedType == SharedItemType.FlashcardDeck ||
                            item.SharedType == SharedItemType.MyLernyDeck || item.SharedType == SharedItemType.FlashCardFolderZip)
            {
                var parameters = new NavigationParameters { { "Deck", item.Dto } };
                await NavigationService.NavigateAsync(nameof(SharedFlashcardDeckViewModel), parameters);
            }
            else if (item.SharedType == SharedItemType.Flashcard ||
                            item.SharedType == SharedItemType.MyLernyFlashcard)
            {
                var parameters = new NavigationParameters { { "FlashCard", item.Dto } };
                await NavigationService.NavigateAsync(nameof(SingleFlashcardDetailViewModel), parameters);
            }
            else if (item.SharedType == SharedItemType.SharedFlashCardOrNote ||
                     item.SharedType == SharedItemType.MyLernySharedFlashCardOrNote)
            {
                var parameters = new NavigationParameters { { "CardOrNote", item.Dto } };
                await NavigationService.NavigateAsync(nameof(SharedCardOrNoteDetailViewModel), parameters);
            }
        }

        /// <summary>
        /// The item leaves the visible list first, then a one-element list holding its DTO is
        /// passed to DeleteListOfSharedItems; the call's return value is not used.
        /// </summary>
        private void DeleteSharedItem(SharedItemViewModel itemViewModel)
        {
            Items.Remove(itemViewModel);
            MainPageService.DeleteListOfSharedItems(new List<main_shared.ModelsDTO.SharedItemDTO>() { itemViewModel.Dto });
        }

        /// <summary>
        /// Virtual so a derived page can supply its own wrapper. The delete callback is a lambda
        /// that calls DeleteSharedItem with the item that asks to be removed.
        /// </summary>
        protected virtual SharedItemViewModel CreateViewModel(main_shared.ModelsDTO.SharedItemDTO item)
        {
            return new SharedItemViewModel(item,
                itemTappedAction: OnItemTappedCommand,
                itemOptionsTappedAction: ContextActionHelper.DisplayItemOptions,
                deleteItemFromParent: (SharedItemViewModel itemViewModel) => { DeleteSharedItem(itemViewModel); });
        }
    }

    public class SharedItemViewModel : ItemViewModelBase<main_shared.ModelsDTO.SharedItemDTO>
    {
        /// <summary>
        /// dto.Id becomes the base id. Each typed callback is adapted to the base's untyped
        /// signature by casting the item back to SharedItemViewModel; a null callback stays null
        /// instead of becoming a no-op.
        /// </summary>
        public SharedItemViewModel(main_shared.ModelsDTO.SharedItemDTO dto, Func<SharedItemViewModel, Task>? itemTappedAction = null, Func<SharedItemViewModel, Task>? itemOptionsTappedAction = null, Action<SharedItemViewModel>? deleteItemFromParent = null,
            MultiSelectionDelegate? multiSelectionDelegate = null) :
            base(dto.Id, dto,
                    itemTappedAction != null ? item => itemTappedAction((SharedItemViewModel)item) : null,
                    itemOptionsTappedAction != null ? item => itemOptionsTappedAction((SharedItemViewModel)item) : null,
                    deleteItemFromParent != null ? item => deleteItemFromParent((SharedItemViewModel)item) : null, multiSelectionDelegate)
        {
            // At most two image ids are used: index 0 is the front page, index 1 the back, and any
            // further ids are ignored. A list with one id gives FrontPage only and leaves BackPage
            // null. A null or empty list leaves both null.
            if (Dto.ListBlobImageId != null)
            {
                if (Dto.ListBlobImageId.Count > 0)
                {
                    FrontPage = new sync_shared.Services.OpenAPI.v1.FlashCardPageDTO() { BlobImageId = Dto.ListBlobImageId[0], IsBack = false };

                }
                if (Dto.ListBlobImageId.Count > 1)
                {
                    BackPage = new sync_shared.Services.OpenAPI.v1.FlashCardPageDTO() { BlobImageId = Dto.ListBlobImageId[1], IsBack = true };
                }
            }
        }

        public string Title => Dto.Title;
        public SharedItemType SharedType => Dto.SharedType;
        public int? ColorValue => Dto.ColorValue;
        public DateTimeOffset SharedDate => Dto.CreationDate;
        public string SharedBy => Dto.ContactPseudoName;

        public int Count => Dto.ItemsCount;

        public string SharedItemId => Dto.Id;

        /// <summary>
        /// Built anew on every read, from the shared type mapped to a home item type plus the
        /// optional colour.
        /// </summary>
        public FFImageLoading.Svg.Forms.SvgImageSource SvgSource => Helpers.SvgHelper.CreateHomeItemSvg(SharedType.ToHomeItemType(), ColorValue);
        public sync_shared.Services.OpenAPI.v1.FlashCardPageDTO FrontPage { get; }
        public sync_shared.Services.OpenAPI.v1.FlashCardPageDTO BackPage { get; }

        public FlashcardVisibility FlashcardVisibility
        {
            get
            {
                // The rule matches the constructor: FrontAndBack exactly when BackPage was set
                // (more than one id). Otherwise Front is reported, even when there are no images
                // at all.
                if (Dto.ListBlobImageId != null && Dto.ListBlobImageId.Count > 1)
                {
                    return FlashcardVisibility.FrontAndBack;
                }
                else
                {
                    return FlashcardVisibility.Front;
                }
            }
        }
    }
}
