/*
 * Shows deleted home items with the most recently updated first. The user can permanently delete
 * or restore a multi-selection of them, or open one with a flag marking the trash flow. Selection
 * lives in each FolderItemViewModel's IsSelected, coordinated by one shared MultiSelectionDelegate
 * whose callback re-raises SomethingSelected. Delete and restore follow the same order: confirm
 * through IAlertService, run a TrashService call through ExecuteBlocking, and only on Success
 * clear the selection, remove the items locally and notify a main category change.
 * ContextActionHelper serves the page-level menu and ItemContextActionHelper serves per-item
 * menus.
 */
using main_shared.Domain.Services;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using Meldaza.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Meldaza.ViewModels
{
    public class TrashViewModel : ViewModelBase
    {
        /// <summary>
        /// Added as true to every navigation out of this page, so destination pages can tell they
        /// were opened from the trash.
        /// </summary>
        public const string IsTrashFlowParmeter = "IsTrashFlow";

        public TrashViewModel(INavigationService navigationService) :
            base(navigationService, null)
        {
            FolderOptionsCommand = new XCommand(OnFolderOptionsHandler);
            DeleteItemsCommand = new XCommand(OnDeleteItemsCommand);
            RestoreItemsCommand = new XCommand(OnRestoreItemsCommand);
            CancelSelectionCommand = new XCommand(OnCancelSelectionCommand);

            // The callback re-raises SomethingSelected, so bindings re-read it whenever the
            // delegate fires. The same instance is handed to every item and to
            // TrashFolderContextActionMenu, which keeps selection state shared.
            MultiSelectionDelegate = new MultiSelectionDelegate(() => RaisePropertyChanged(nameof(SomethingSelected)));

            // Page-level menu, shown by OnFolderOptionsHandler.
            ContextActionHelper = new FolderItemContextActionHelper(PopupNavigationService, new[]
            {
                new TrashFolderContextActionMenu(MultiSelectionDelegate)
            });
            // Per-item menu, bound to each item in CreateViewModel; it must exist before any item
            // is built, because the method group is bound on this instance.
            ItemContextActionHelper = new FolderItemContextActionHelper(PopupNavigationService, new[]
            {
                new TrashContextActionMenu(PopupNavigationService)
            });
        }

        public ICommand FolderOptionsCommand { get; }
        public ICommand DeleteItemsCommand { get; }
        public ICommand RestoreItemsCommand { get; }
        public ICommand CancelSelectionCommand { get; }

        public MultiSelectionDelegate MultiSelectionDelegate { get; }

        public bool SomethingSelected
        {
            get
            {
                // Recomputed on every read by scanning all items; before Items is loaded it
                // reports false.
                if (Items != null)
                    return Items.Any(item => item.IsSelected);
                else
                    return false;
            }
        }

        private ObservableCollection<FolderItemViewModel> _items;
        public ObservableCollection<FolderItemViewModel> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        protected FolderItemContextActionHelper ContextActionHelper { get; }
        protected FolderItemContextActionHelper ItemContextActionHelper { get; }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            var list = await MainPageService.ListOfDeletedHomeItems();
            // Sorted by LastUpdatedDate, newest first. OrderByDescending is stable, so items with
            // equal dates keep the service's order.
            Items = new ObservableCollection<FolderItemViewModel>(list.Select(CreateViewModel).OrderByDescending(x => x.LastUpdatedDate));
            Title = AppResources.TrsahPageTrash;
        }

        private FolderItemViewModel CreateViewModel(HomeItemDTO item)
        {
            return new FolderItemViewModel(item,
                itemTappedAction: OnItemTappedCommand,
                itemOptionsTappedAction: ItemContextActionHelper.DisplayItemOptions,
                deleteItemFromParent: (FolderItemViewModel itemViewModel) => Items.Remove(itemViewModel),
                multiSelectionDelegate: MultiSelectionDelegate);
        }

        /// <summary>
        /// Selection mode is switched off before the page menu opens. Only the active flag is
        /// cleared here; the items' IsSelected values are left as they are. The menu gets a fixed
        /// icon string and no item.
        /// </summary>
        private Task OnFolderOptionsHandler()
        {
            if (MultiSelectionDelegate.IsSelectionActive)
            {
                MultiSelectionDelegate.IsSelectionActive = false;
            }
            return ContextActionHelper.DisplayItemOptions("\uE942", null);
        }

        private void OnCancelSelectionCommand()
        {
            DismissMultiselectionMode();
        }

        private async Task OnDeleteItemsCommand()
        {
            // The selection is copied with ToList, so removing items from Items later does not
            // change the sequence being iterated.
            var selected = Items.Where(item => item.IsSelected).ToList();

            if (selected.Count == 0)
                return;

            var alertService = Xamarin.Forms.DependencyService.Get<IAlertService>();

            // The last argument is built from the count: one selected item gives "trashedit",
            // three give "trashedits".
            bool ok = await alertService.DisplayAlert(Resx.AppResources.MakeSureCardDeleteTitle, Resx.AppResources.TrashDeletePopupCancelRestore, AppResources.AlertOk, AppResources.Cancel, $"trashedit{(selected.Count > 1 ? "s" : "")}");

            if (!ok)
                return;
            var items = selected.Select(itm => itm.GetDto()).ToList();
            // Any status other than Success leaves the selection and the list untouched.
            var deletionResult = await ExecuteBlocking(TrashService.RemoveAsync, items);

            if (deletionResult.Status == BlockingBase.BlockingResultOperationStatus.Success)
            {
                // Dismissal runs before removal, so every item still in Items, including the
                // selected ones, has IsSelected reset.
                DismissMultiselectionMode();
                // DeleteItemFromParent invokes the callback given in CreateViewModel, which
                // removes each wrapper from Items.
                selected.ForEach(item => item.DeleteItemFromParent());
                ModelChangeNotifier.NotifyMainCategoryChanged();
            }
        }

        private async Task OnRestoreItemsCommand()
        {
            var selected = Items.Where(item => item.IsSelected).ToList();

            if (selected.Count == 0)
                return;

            var alertService = Xamarin.Forms.DependencyService.Get<IAlertService>();

            // Same flow as deletion, with "trashrestore" or "trashrestores" as the count-dependent
            // argument, and TrashService.RestoreAsync as the operation.
            bool ok = await alertService.DisplayAlert(Resx.AppResources.AlertUnTrash, Resx.AppResources.TrashUndeletePopup, AppResources.AlertOk, AppResources.Cancel, $"trashrestore{(selected.Count > 1 ? "s" : "")}");

            if (!ok)
                return;
            var items = selected.Select(itm => itm.GetDto()).ToList();
            var res = await ExecuteBlocking(TrashService.RestoreAsync, items);

            if (res.Status == BlockingBase.BlockingResultOperationStatus.Success)
            {
                DismissMultiselectionMode();
                // Restored items also leave this list, since they are no longer deleted.
                selected.ForEach(item => item.DeleteItemFromParent());
                ModelChangeNotifier.NotifyMainCategoryChanged();
            }
        }

        void DismissMultiselectionMode()
        {
            // Iterates Items directly, so Items must already be loaded when this runs.
            foreach (var item in Items)
            {
                item.IsSelected = false;
            }

            MultiSelectionDelegate.IsSelectionActive = false;
        }

        private async Task OnItemTappedCommand(FolderItemViewModel item)
        {
            // Each branch maps one HomeTypeDef to a page and adds IsTrashFlow true. Note folders
            // and card folders both open SubFolderViewModel under its "Items" key. Notes and cards
            // both open CardOrNoteDetailViewModel and differ only in IsNoteWorkflowParameter.
            if (item.HomeTypeDef == HomeItemType.FlashCardFolder)
            {
                var parameters = new NavigationParameters { { FlashcardFolderDetailViewModel.ItemParameterName, item.GetDto() }, { TrashViewModel.IsTrashFlowParmeter, true } };
                await NavigationService.NavigateAsync(nameof(FlashcardFolderDetailViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.NoteFolder)
            {
                var parameters = new NavigationParameters { { SubFolderViewModel.ItemsParameter, item.GetDto() }, { TrashViewModel.IsTrashFlowParmeter, true } };
                await NavigationService.NavigateAsync(nameof(SubFolderViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.CardFolder)
            {
                var parameters = new NavigationParameters { { SubFolderViewModel.ItemsParameter, item.GetDto() }, { TrashViewModel.IsTrashFlowParmeter, true } };
                await NavigationService.NavigateAsync(nameof(SubFolderViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.Note)
            {
                var parameters = new NavigationParameters { { CardOrNoteDetailViewModel.CardOrNoteParameter, item.GetDto() }, { IsTrashFlowParmeter, true }, { CardOrNoteViewModelBase.IsNoteWorkflowParameter, true } };
                await NavigationService.NavigateAsync(nameof(CardOrNoteDetailViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.Card)
            {
                var parameters = new NavigationParameters { { CardOrNoteDetailViewModel.CardOrNoteParameter, item.GetDto() }, { IsTrashFlowParmeter, true }, { CardOrNoteViewModelBase.IsNoteWorkflowParameter, false } };
                await NavigationService.NavigateAsync(nameof(CardOrNoteDetailViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.FlashCardDeck)
            {
                var parameters = new NavigationParameters { { "Deck", item.GetDto() }, { IsTrashFlowParmeter, true } };
                await NavigationService.NavigateAsync(nameof(FlashcardDeckViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.FlashCard)
            {
                var parameters = new NavigationParameters { { "FlashCard", item.GetDto() }, { IsTrashFlowParmeter, true } };
                await NavigationService.NavigateAsync(nameof(SingleFlashcardDetailViewModel), parameters);
            }
            else if (item.HomeTypeDef == HomeItemType.Calendar)
            {
                // Calendar items need their diary entry fetched by HomeItemId first. If the lookup
                // fails or returns null, the tap does nothing.
                var (result, calendar) = await CalendarPageService.GetItemById(item.HomeItemId);

                if (result != CalendarPageResult.Success || calendar == null)
                    return;

                var parameters = new NavigationParameters { { DairyDetailViewModel.DiaryPageParameter, calendar }, { "HomeItem", item.GetDto() }, { IsTrashFlowParmeter, true } };
                await NavigationService.NavigateAsync(nameof(DairyDetailViewModel), parameters);
            }
            else
            {
                // Unhandled types are only logged. Debug.WriteLine is compiled in only when DEBUG
                // is defined, so release builds ignore the tap silently.
                Debug.WriteLine($"Oops ignored type: {item.HomeTypeDef}");
            }
        }
    }
}
