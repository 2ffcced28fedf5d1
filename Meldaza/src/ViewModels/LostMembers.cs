using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Meldaza.Models;
using Meldaza.Resx;
using Prism.Navigation;
using Xamarin.Essentials;

namespace Meldaza.ViewModels
{
    // The members of the app's view models and menus that their other parts call but that are not
    // in their files.

    public partial class CardOrNoteDetailViewModel
    {
        /// <summary>
        /// The key under which the trash opens the detail (the page then syncs the trashed pages).
        /// </summary>
        private const string IsTrashFlow = TrashViewModel.IsTrashFlowParmeter;

        /// <summary>
        /// Shares the image of the page shown.
        /// </summary>
        private async Task OnShareCommand()
        {
            if (CurrentPage == null)
            {
                return;
            }
            var path = CurrentCardOrNote.IsNote
                ? await ImageService.GetNotePageImagePath(CurrentPage.BlobImageId)
                : await ImageService.GetCardPageImagePath(CurrentPage.BlobImageId);
            // No path while the page's image is not synced yet: the diary page's share says so too.
            if (path == null)
            {
                await DialogServices.ShowAlert(AppResources.StringError, AppResources.ShareTypePopupShareDialogErrorMessage, AppResources.StringOk);
                return;
            }
            await Share.RequestAsync(new ShareFileRequest { Title = CurrentCardOrNote.Title, File = new ShareFile(path, "image/jpeg") });
            AnalyticService.TrackFileItemShare(CurrentCardOrNote.IsNote ? "Notes" : "Index Cards", false, true);
        }

        /// <summary>
        /// Sets a reminder on the page shown, at the date and time picked.
        /// </summary>
        private async Task OnSetReminderCommand()
        {
            if (CurrentPage == null)
            {
                return;
            }
            var date = await ReminderPopupPage.Show(PopupNavigationService);
            if (date == null)
            {
                return;
            }
            var set = await ExecuteBlocking(() => CurrentCardOrNote.IsNote
                ? ReminderService.SetNotePageReminder(CurrentPage.Id, date.Value)
                : ReminderService.SetCardPageReminder(CurrentPage.Id, date.Value));
            if (set.Result)
            {
                // The page's AlertId (which HasReminder reads) is set in the store: the pages are read again.
                await ReloadPages();
                HasReminder = true;
            }
        }

        /// <summary>
        /// Picks the revision state of the note or card and saves it.
        /// </summary>
        private async Task OnOpenStatusCommand()
        {
            var state = await RevisionStatusPopupPage.Show((RevisionStateType)CurrentCardOrNote.RevisionValue, CurrentCardOrNote.IsNote, PopupNavigationService);
            if (state == null)
            {
                return;
            }
            CurrentCardOrNote.RevisionValue = (int)state.Value;
            await ExecuteBlocking(() => CurrentCardOrNote.IsNote
                ? NoteAndCardRevisionService.UpdateNoteRevisionState(CurrentCardOrNote.Id, state.Value)
                : NoteAndCardRevisionService.UpdateCardRevisionState(CurrentCardOrNote.Id, state.Value));
            AnalyticService.TrackItemStatusChange(CurrentCardOrNote.IsNote, !CurrentCardOrNote.IsNote);
            RaisePropertyChanged(nameof(CurrentCardOrNote));
        }
    }

    public abstract partial class FolderContextActionMenuBase
    {
        /// <summary>
        /// Renames the folder (and recolours it where the menu allows) from the folder popup.
        /// </summary>
        protected async Task EditFolderName(FolderItemViewModel item)
        {
            var edited = await AddFolderPopupPage.ShowEdit(PopupNavigationService, item.GetDto(), AllowEditFolderColor);
            if (edited == null)
            {
                return;
            }
            if (edited.Title != item.Title && await MainPageService.UpdateHomeItemTitle(item.GetDto(), edited.Title))
            {
                item.Title = edited.Title;
                AnalyticService.TrackFolderRename(item.HomeTypeDef.ToString());
            }
            if (AllowEditFolderColor && edited.ColorValue != item.ColorValue && await MainPageService.UpdateHomeItemFolderColor(item.GetDto(), edited.ColorValue))
            {
                item.ColorValue = edited.ColorValue;
            }
        }

        /// <summary>
        /// Moves the folder into the folder picked, and takes it off the list it was in.
        /// </summary>
        protected async Task MoveFolder(FolderItemViewModel item)
        {
            var destination = await MoveItemPopupPage.Show(item.HomeTypeDef, item.Title, new[] { item.HomeItemId }, PopupNavigationService);
            if (destination == null)
            {
                return;
            }
            var moved = await MainPageService.MoveListOfHomeItems(new[] { item.GetDto() }, destination.HomeItemId);
            if (moved != null)
            {
                item.DeleteItemFromParent();
                AnalyticService.TrackItemMove(item.HomeTypeDef.ToString());
            }
        }
    }

    public partial class ContactsContextActionMenu
    {
        private async Task EditContactNickName(ContactViewModel item)
        {
            var name = await UserNamePopupPage.Show(PopupNavigationService, item.Name, AppResources.ContactContextMenuRenameContact, null, AppResources.StringSave);
            if (string.IsNullOrEmpty(name) || !await SharingToContactService.UpdateContactPseudoNameAsync(item.Id, name))
            {
                return;
            }
            item.Dto.PseudoName = name;
            ModelChangeNotifier.NotifyMainCategoryChanged();
        }

        private async Task DeleteContact(ContactViewModel item)
        {
            if (!await DialogServices.DisplayDeleteConfirmationAlertAsync(item.Name))
            {
                return;
            }
            if (await SharingToContactService.DeleteSharingContact(item.Id))
            {
                ModelChangeNotifier.NotifyMainCategoryChanged();
            }
        }
    }

    public abstract partial class MemoContextActionMenu<TItem>
    {
        /// <summary>
        /// Sets a reminder on the memo at the date and time picked.
        /// </summary>
        private async Task SetReminder(TItem item)
        {
            // The reminder service tracks a reminder added (not one moved).
            var date = await ReminderPopupPage.Show(PopupNavigationService);
            if (date != null)
            {
                await ReminderService.SetMemoPageReminder(GetItemId(item), date.Value);
            }
        }
    }

    public partial class EventAttachmentActionMenu
    {
        /// <summary>
        /// Takes the item off the event's attachments; they are saved with the event.
        /// </summary>
        private Task DeleteItem(FolderItemViewModel item)
        {
            item.DeleteItemFromParent();
            return Task.CompletedTask;
        }
    }

    public partial class SharedWithMeContextActionMenu
    {
        /// <summary>
        /// Moves the shared item into a folder of the user's own (a deck for flash cards).
        /// </summary>
        private async Task MoveItem(SharedItemViewModel item)
        {
            var type = item.SharedType.ToHomeItemType();
            var folderType = type == HomeItemType.Note ? HomeItemType.NoteFolder
                : type == HomeItemType.Card ? HomeItemType.CardFolder
                : HomeItemType.FlashCardFolder;
            var destination = await MoveItemPopupPage.Show(folderType, item.Title, new string[0], PopupNavigationService,
                folderType == HomeItemType.FlashCardFolder ? CheckNewDeckCreation : null);
            if (destination == null)
            {
                return;
            }
            var moved = await MainPageService.MoveListOfHomeItemsFromShareWithMe(new[] { item.Dto }, destination.HomeItemId);
            if (moved != null)
            {
                item.DeleteItemFromParent();
            }
        }
    }

    public partial class UnfiledFolderViewModel
    {
        /// <summary>
        /// Moves the items selected (all of one kind) into the folder picked.
        /// </summary>
        private async Task OnMoveItemHandler()
        {
            var selected = Items?.Where(item => item.IsSelected).ToList();
            if (selected == null || selected.Count == 0)
            {
                return;
            }
            var type = selected[0].HomeTypeDef;
            var folderType = type == HomeItemType.Note ? HomeItemType.NoteFolder
                : type == HomeItemType.Card ? HomeItemType.CardFolder
                : HomeItemType.FlashCardFolder;
            var destination = await MoveItemPopupPage.Show(folderType, AppResources.HomeTabUnfiled, new string[0], PopupNavigationService);
            if (destination == null)
            {
                return;
            }
            var moved = await ExecuteBlocking(() => MainPageService.MoveListOfHomeItems(selected.Select(item => item.GetDto()), destination.HomeItemId));
            if (moved.Succeeded)
            {
                MultiSelectionDelegate.IsSelectionActive = false;
                selected.ForEach(item => item.DeleteItemFromParent());
                RaisePropertyChanged(nameof(SomethingSelected));
            }
        }
    }

    public partial class MemoFolderDetailViewModel
    {
        /// <summary>
        /// Deletes the memos selected, then leaves delete mode.
        /// </summary>
        private async Task OnAcceptCommand()
        {
            var selected = Items.Where(item => item.IsSelected).Select(item => item.Memo).ToList();
            if (selected.Count > 0)
            {
                var deleted = await ExecuteBlocking(() => MemoService.DeleteMemo(selected));
                if (deleted.Succeeded)
                {
                    await OnReloadAsync(new NavigationParameters(), ReloadReason.Dirty);
                    ModelChangeNotifier.NotifyChildCountChanged(_folder.HomeItemId, -selected.Count);
                }
            }
            IsDeleteActivated = false;
            RaisePropertyChanged(nameof(SomethingSelected));
        }
    }

    public partial class FlashcardFolderDetailViewModel
    {
        /// <summary>
        /// Creates a flash card folder inside this one, named in the folder popup.
        /// </summary>
        private async Task OnNewFolderCommand()
        {
            var folder = await AddNewFolderPopupPage.Show(AppResources.AddFolderPopupPageNewFolder, AppResources.AddFolderPopupPageAddFolder,
                HomeItemType.FlashCardFolder, CurrentFolder.HomeItemId, PopupNavigationService);
            if (folder != null)
            {
                AnalyticService.TrackFolderCreate("Flashcards", false);
                await OnReloadAsync(new NavigationParameters(), ReloadReason.Dirty);
            }
        }
    }

    public partial class MainViewModel
    {
        /// <summary>
        /// Creates a folder at the root of the category the user picks in the folder popup.
        /// </summary>
        private async Task OnAddFolderCommand()
        {
            var option = await OptionsPopupPage.Show(AppResources.AddFolderPopupPageAddFolder, new OptionsPopupItem[]
            {
                new OptionsPopupItem<HomeItemType> { Title = AppResources.CategoryHelpersNotes, Data = HomeItemType.NoteFolder },
                new OptionsPopupItem<HomeItemType> { Title = AppResources.CategoryCards, Data = HomeItemType.CardFolder },
                new OptionsPopupItem<HomeItemType> { Title = AppResources.CategoryFlashCards, Data = HomeItemType.FlashCardFolder },
            }, PopupNavigationService);
            if (!(option is OptionsPopupItem<HomeItemType> type))
            {
                return;
            }
            var folder = await AddFolderPopupPage.ShowCreate(PopupNavigationService, type.Data, true);
            if (folder == null)
            {
                return;
            }
            var created = await ExecuteBlocking(() => MainPageService.CreateHomeItem(folder));
            if (created.Succeeded && created.Result != null)
            {
                AnalyticService.TrackFolderCreate(type.Data.ToString(), true);
                ModelChangeNotifier.NotifyMainCategoryChanged();
            }
        }

        /// <summary>
        /// A new user starts with the folders the server made for the account; nothing is made
        /// here beyond syncing them.
        /// </summary>
        private async Task CreateDemoNoteIfNeeded()
        {
            await SynchronisationService.SynchronisationViewAsync(SynchroViewType.HomeItems);
        }
    }

    /// <summary>
    /// The diary page menu for a diary page listed among other items (the recent folder): the
    /// page is looked up and the diary page menu's options are offered for it.
    /// </summary>
    public class DairyPageFolderContextActionMenu : FileBasedContextActionMenu<FolderItemViewModel>
    {
        private readonly DiaryPageContextActionMenu _pageMenu;

        public DairyPageFolderContextActionMenu(Func<FolderItemViewModel, Task> onDeleteHostAction, IPopupNavigation popupNavigationService)
        {
            _pageMenu = new DiaryPageContextActionMenu(_ => onDeleteHostAction?.Invoke(_item) ?? Task.CompletedTask, popupNavigationService);
        }

        private FolderItemViewModel _item;

        public override HomeItemType[] ItemTypes { get; } = { HomeItemType.CalendarPage };

        public override HomeItemType GetItemType(FolderItemViewModel item) => item.HomeTypeDef;

        public override string CustomTitle => _pageMenu.CustomTitle;

        public override async Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
        {
            _item = item;
            var page = await CalendarPageService.GetCalendarPagesById(item.HomeItemId);
            return page == null ? new OptionsPopupItem[0] : await _pageMenu.GetOptions(page);
        }
    }
}
