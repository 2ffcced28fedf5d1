/*
 * Drives the editing screen for one card or note, loading it and its pages from the id passed in
 * navigation parameters and then letting the user add, select, delete and reorder pages. Every
 * change goes through CardOrNoteService, rebuilds or adjusts the Pages collection, and is
 * announced through ModelChangeNotifier so other screens can refresh. State is shared through the
 * Pages collection and per-page flags: IsSelected drives deletion, while IsBeingDragged and
 * IsBeingDraggedOver link the drag commands. Dragged must run before DraggedOver and Dropped,
 * because those two find the dragged page by its flag rather than by a parameter.
 */
using System;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using Prism.Common;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfCalendar.XForms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Meldaza.ViewModels
{
    public class CardOrNoteDetailEditionViewModel
        : CardOrNoteViewModelBase
    {
        /// <summary>
        /// Binds each command to its handler; the generic ones receive the page the view acted on.
        /// </summary>
        public CardOrNoteDetailEditionViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            AddImageCommand = new XCommand(OnAddImageCommand);
            AddFileCommand = new XCommand(OnAddFileCommand);
            OptionsCommand = new XCommand(OnOptionsCommand);
            PageSelectionCommand = new XCommand<CardOrNotePage>(OnPageSelectionCommand);
            DeletePagesCommand = new XCommand(OnDeletePagesCommand);
            CloseStackCommand = new XCommand(OnCloseStackCommand);
            DroppedCommand = new XCommand<CardOrNotePage>(OnDroppedCommand);
            DraggedCommand = new XCommand<CardOrNotePage>(OnItemDragged);
            DraggedOverCommand = new XCommand<CardOrNotePage>(OnItemDraggedOver);
            DragLeaveCommand = new XCommand<CardOrNotePage>(OnItemDragLeave);
        }
        #region CardOrNoteDetailParameters

        /// <summary>
        /// Navigation key whose string value identifies the card or note to load when the view
        /// model is initialized.
        /// </summary>
        public const string CardOrNoteIdParameter = "CardOrNoteId";

        #endregion


        #region Commands

        public ICommand AddImageCommand { get; }

        public ICommand AddFileCommand { get; }

        public ICommand OptionsCommand { get; }

        public ICommand PageSelectionCommand { get; }

        public ICommand DeletePagesCommand { get; }

        public ICommand CloseStackCommand { get; }

        public ICommand DroppedCommand { get; }

        public ICommand DraggedCommand { get; }

        public ICommand DraggedOverCommand { get; }

        public ICommand DragLeaveCommand { get; }

        #endregion

        #region Public Properties

        private CardOrNote _currentCardOrNote;
        public CardOrNote CurrentCardOrNote
        {
            get => _currentCardOrNote;
            set => SetProperty(ref _currentCardOrNote, value);
        }

        private ObservableCollection<CardOrNotePage> _pages;
        public ObservableCollection<CardOrNotePage> Pages
        {
            get => _pages;
            set => SetProperty(ref _pages, value);
        }

        private bool _isEditActive;
        public bool IsEditActive
        {
            get => _isEditActive;
            set => SetProperty(ref _isEditActive, value);
        }

        /// <summary>
        /// Computed rather than stored, so it raises no change notice on its own; handlers that
        /// toggle IsSelected must raise SomethingSelected themselves. It is false while Pages is
        /// still null.
        /// </summary>
        public bool SomethingSelected => Pages != null && Pages.Where(x => x.IsSelected).Count() > 0;

        #endregion

        #region Private Methods

        /// <summary>
        /// If the id key is absent, nothing is loaded and Pages stays null. If the service returns
        /// null pages, CurrentCardOrNote is still set but Pages is left unchanged.
        /// </summary>
        protected override async Task OnInitializeCardOrNoteAsync(INavigationParameters parameters)
        {
            if (parameters.TryGetValue(CardOrNoteIdParameter, out string cardOrNoteId))
            {
                CurrentCardOrNote = await CardOrNoteService.GetByIdAsync(cardOrNoteId);
                var pages = await CardOrNoteService.GetPagesForCardOrNoteAsync(cardOrNoteId);
                if (pages != null)
                {
                    SetupPagesCollection(pages);
                }
            }
        }

        /// <summary>
        /// All pages share one view size computed from fixed arguments. It is reapplied each time a
        /// fresh list arrives from the service, and the collection is replaced, not edited in
        /// place.
        /// </summary>
        private void SetupPagesCollection(List<CardOrNotePage> pages)
        {
            var viewSize = CardOrNotePage.CalculateViewSize(2, 1.493882807469414, 8d);

            pages.ForEach(p => p.ViewSize = viewSize);
            Pages = new ObservableCollection<CardOrNotePage>(pages);
        }

        /// <summary>
        /// "Copy" is checked first, so if both keys are present the pages are copied and the move
        /// list is ignored. The flag passed to ProcessAddedPages is what selects copy or move.
        /// </summary>
        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                //If we receive a pages collection, we must have added them from another card or note
                if (parameters.TryGetValue("Copy", out List<CardOrNotePage> pagesFromCopy))
                {
                    await ExecuteBlocking<List<CardOrNotePage>, bool>(ProcessAddedPages, pagesFromCopy, true);
                }
                else if (parameters.TryGetValue("Move", out List<CardOrNotePage> pagesFromMove))
                {
                    await ExecuteBlocking<List<CardOrNotePage>, bool>(ProcessAddedPages, pagesFromMove, false);
                }
            }
        }
        /// <summary>
        /// On a null service result nothing is tracked, refreshed or notified. Analytics count the
        /// pages that were sent in, not the pages that came back.
        /// </summary>
        private async Task ProcessAddedPages(List<CardOrNotePage> pages, bool copy)
        {
            var result = copy ?
                await CardOrNoteService.CopyPagesToCardOrNote(pages, CurrentCardOrNote.Id)
                :
                await CardOrNoteService.MovePagesToCardOrNote(pages, CurrentCardOrNote.Id);

            if (result != null)
            {
                AnalyticService.TrackImageOrPageAdd(CurrentCardOrNote.IsNote, !CurrentCardOrNote.IsNote, image: false, pages.Count);

                SetupPagesCollection(result);
                ModelChangeNotifier.NotifyPagesChanged(CurrentCardOrNote.Id);
                // A move also notifies the current card's folder, which a copy does not.
                if (!copy)
                {
                    ModelChangeNotifier.NotifyFolderChanged(CurrentCardOrNote.FolderId);
                }
            }
        }

        private void OnOptionsCommand()
        {
            IsEditActive = !IsEditActive;
        }

        /// <summary>
        /// The selection page is handed the folder of the current card and the note-or-card
        /// workflow flag.
        /// </summary>
        private async Task OnAddFileCommand()
        {
            var navigationParameters = new NavigationParameters
            {
                { "FolderId", CurrentCardOrNote.FolderId },
                { IsNoteWorkflowParameter, IsNoteWorkflow }
            };

            await NavigationService.NavigateAsync("NavigationPage/SelectCardOrNoteFilesViewModel", navigationParameters, true, true);
        }

        /// <summary>
        /// Only a missing-permission failure is shown to the user; an unsupported device or any
        /// other exception ends the command silently.
        /// </summary>
        private async Task OnAddImageCommand()
        {
            try
            {
                var image = await MediaPicker.PickPhotoAsync();
                if (image != null)
                {
                    // The service returns the full page list after the addition, which replaces
                    // Pages entirely; analytics always count one added image.
                    var result = await ExecuteBlocking<string, string, List<CardOrNotePage>>(CardOrNoteService.AddImageToCardOrNote, image.FullPath, CurrentCardOrNote.Id);
                    if (result.Succeeded)
                    {
                        SetupPagesCollection(result.Result);

                        AnalyticService.TrackImageOrPageAdd(CurrentCardOrNote.IsNote, !CurrentCardOrNote.IsNote, image: true, 1);
                        ModelChangeNotifier.NotifyPagesChanged(CurrentCardOrNote.Id);
                    }
                }
            }
            catch (FeatureNotSupportedException)
            {
                // Feature not supported on device
            }
            catch (PermissionException)
            {
                await DialogServices.ShowErrorToast(AppResources.CardOrNoteDetailEditionPageErrorToastNeedGalleryPermissions);
            }
            catch (Exception)
            {
                // Other error has occurred.
            }
        }

        /// <summary>
        /// Toggling selection raises SomethingSelected so the delete option can enable or disable.
        /// </summary>
        private void OnPageSelectionCommand(CardOrNotePage page)
        {
            page.IsSelected = !page.IsSelected;
            RaisePropertyChanged(nameof(SomethingSelected));
        }

        /// <summary>
        /// Selecting fewer pages than exist deletes just those pages; selecting every page, or
        /// having no pages at all, deletes the whole card or note instead. Example: with 5 pages,
        /// selecting 2 takes the first branch, while selecting all 5 takes the second.
        /// </summary>
        private async Task OnDeletePagesCommand()
        {
            var pagesToDelete = Pages.Where(o => o.IsSelected).ToList();
            if (pagesToDelete.Count < Pages.Count)
            {
                var result = await DialogServices.DisplayDeleteConfirmationAlertAsync(AppResources.CardOrNoteDetailEditionPageDeletePages);
                // With nothing selected the confirmation still appears, but the deletion is
                // skipped and only the selection is reset.
                if (result && pagesToDelete.Count > 0)
                {
                    var deletionResult = await ExecuteBlocking<List<CardOrNotePage>, string, List<CardOrNotePage>>(CardOrNoteService.DeletePagesFromCardOrNote, pagesToDelete, CurrentCardOrNote.Id);
                    if (deletionResult.Succeeded)
                    {
                        ModelChangeNotifier.NotifyPagesChanged(CurrentCardOrNote.Id);

                        var pages = deletionResult.Result;
                        // An empty or null result removes every selected page locally.
                        if (pages == null || pages.Count == 0)
                        {
                            foreach (var page in pagesToDelete)
                            {
                                Pages.Remove(page);
                            }
                        }
                        else
                        {
                            //We start by removing the not deleted pages
                            foreach (var page in pagesToDelete)
                            {
                                // Otherwise only selected pages whose Id is absent from the
                                // returned list are removed, those in the list stay, and an error
                                // toast follows.
                                if (!pages.Any(p => p.Id == page.Id))
                                {
                                    Pages.Remove(page);
                                }
                            }
                            await DialogServices.ShowErrorToast(IsNoteWorkflow ? AppResources.CardOrNoteDetailEditionPageErrorToastDeleteNotePages : AppResources.CardOrNoteDetailEditionPageErrorToastDeleteCardPages);
                        }
                        //We update the sort order
                        for (var i = 0; i < Pages.Count; ++i)
                            Pages[i].SortOrder = i + 1;

                        await DialogServices.ShowSuccesToast(IsNoteWorkflow ? AppResources.CardOrNoteDetailEditionPageDeletionPagesSuccesfully : AppResources.DeletionCardsSuccesfully);

                        ModelChangeNotifier.NotifyMainCategoryChanged(IsNoteWorkflow ? CategoryType.NotesLastSeen : CategoryType.CardsLastSeen);
                    }

                    IsEditActive = false;
                }

                ResetSelectionState();
            }
            else
            {
                var result = await DialogServices.DisplayDeleteConfirmationAlertAsync(IsNoteWorkflow ? AppResources.AlertPopupPageTitleDeleteNote : AppResources.AlertPopupPageTitleDeleteCard);
                if (result)
                {
                    // The card or note is sent as a one-item list of home DTOs. An empty or null
                    // returned list is taken as success, and the view navigates two levels back.
                    var response = await ExecuteBlocking<List<main_shared.ModelsDTO.HomeItemDTO>, List<main_shared.ModelsDTO.HomeItemDTO>>(CardOrNoteService.DeleteCardsOrNotes, new List<main_shared.ModelsDTO.HomeItemDTO> { CurrentCardOrNote.GetHomeDto() });

                    if (response.Succeeded)
                    {
                        if (response.Result == null || response.Result.Count == 0)
                        {
                            ModelChangeNotifier.NotifyDeleted(CurrentCardOrNote.Id, CurrentCardOrNote.FolderId);
                            await NavigationService.NavigateAsync("../../");
                            await DialogServices.ShowSuccesToast(IsNoteWorkflow ? AppResources.DeletionNoteSuccesfully : AppResources.DeletionCardSuccesfully);
                        }
                        else
                            await DialogServices.ShowErrorToast(AppResources.ErrorToastCannotDeleteNote);
                    }
                }
            }
        }

        private void OnCloseStackCommand()
        {
            ResetSelectionState();
        }

        /// <summary>
        /// Clears every page's selection, leaves edit mode and refreshes SomethingSelected. It
        /// assumes Pages has been loaded.
        /// </summary>
        private void ResetSelectionState()
        {
            Pages.ForEach(x =>
            {
                x.IsSelected = false;
            });
            IsEditActive = false;

            RaisePropertyChanged(nameof(SomethingSelected));
        }

        /// <summary>
        /// The dragged page is found by its flag, and the dropped-on page by Id. The method does
        /// nothing if either is missing or they are the same page.
        /// </summary>
        private async Task OnDroppedCommand(CardOrNotePage item)
        {
            var itemInDrag = _pages.FirstOrDefault((i) => i.IsBeingDragged);
            var toIndex = _pages.IndexOf(itemInDrag);
            var currentIndex = Pages.IndexOf(item);

            var itemToMoveBefore = Pages.Where(x => x.Id == item.Id).FirstOrDefault();
            if (itemInDrag == null || itemToMoveBefore == null || itemInDrag == itemToMoveBefore)
                return;

            var itemMoveAfterIdx = Pages.IndexOf(itemToMoveBefore);
            // Moves the dragged page to the drop target's index. Example: dragging index 0 onto
            // index 3 calls Move(0, 3), so the dragged page ends at 3 and pages 1 to 3 shift up
            // one.
            Pages.Move(toIndex, itemMoveAfterIdx);

            itemInDrag.IsBeingDragged = false;
            itemToMoveBefore.IsBeingDraggedOver = false;

            // Sort orders are rewritten to match the new visual order before the whole list is
            // sent to the service.
            for (int i = 0; i < Pages.Count; ++i)
                Pages[i].SortOrder = i + 1;

            var result = await ExecuteBlocking<List<CardOrNotePage>, List<CardOrNotePage>>(CardOrNoteService.ReOrderPagesForCardOrNoteAsync, Pages.ToList());

            if (result.Succeeded == false)
            {
                await DialogServices.ShowErrorToast(AppResources.CardOrNoteDetailEditionPageReorderPageError);
            }
            else
            {
                AnalyticService.TrackPageReorder(CurrentCardOrNote.IsNote, !CurrentCardOrNote.IsNote);

                //Check if the view have the expected order
                var pageOrderingCount = Pages.Count();
                // Counts local pages whose Id and SortOrder both match an entry the service
                // returned. Any shortfall means the stored order differs, so the service's list
                // replaces Pages and an error is shown.
                var pageSelectedCount = Pages.Where(x => result.Result.Any(y => x.Id == y.Id && x.SortOrder == y.SortOrder)).Count();
                if (pageSelectedCount != pageOrderingCount)
                {
                    Pages = new ObservableCollection<CardOrNotePage>(result.Result);
                    await DialogServices.ShowErrorToast(AppResources.CardOrNoteDetailEditionPageReorderPageError);
                }

                ModelChangeNotifier.NotifyPagesChanged(_currentCardOrNote.Id);
            }
            // Raised on both success and failure, so bindings re-read Pages after the drop.
            RaisePropertyChanged(nameof(Pages));
        }

        private void OnItemDragged(CardOrNotePage item)
        {
            // Marks only the page with the matching Id as dragged and clears the flag on every
            // other page.
            Pages.ForEach((i) => i.IsBeingDragged = item.Id == i.Id);
        }

        private void OnItemDraggedOver(CardOrNotePage item)
        {
            var itemBeingDragged = _pages.FirstOrDefault((i) => i.IsBeingDragged);
            if (itemBeingDragged != null)
            {
                // Highlights the hovered page only when it is not the dragged page itself; with no
                // drag in progress, the flags are left untouched.
                Pages.ForEach((i) => i.IsBeingDraggedOver = item.Id == i.Id && item.Id != itemBeingDragged.Id);
            }
        }

        private void OnItemDragLeave(CardOrNotePage item)
        {
            // Clears the hover flag on every page, not just the one the pointer left.
            Pages.ForEach((i) => i.IsBeingDraggedOver = false);
        }

        #endregion
    }
}
