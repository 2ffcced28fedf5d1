/*
 * Lets the user browse folders of one type and pick one as a destination, keeping the navigation
 * as a stack of frames. Each frame pairs a folder with its listed items, and the bottom frame is
 * the root, whose Folder is null. InitializeAsync pushes the root frame, and every bound property
 * reads the top frame. Tapping a folder loads its children into a new frame, and Back pops frames
 * but never the root. Move Here asks the optional callback and then closes the popup with the
 * current folder, Close returns null, and Add Folder creates a folder at the current level and
 * appends it to the shown list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Common;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Navigation;
using Xamarin.Forms;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// View model used for bindings on Move Item Popup
    /// </summary>
    public class MoveItemPopupViewModel : BlockingBase
    {
        /// <summary>
        /// Each frame is one level of navigation; the root is at the bottom and the current folder
        /// is on top. The 4 is only the initial capacity.
        /// </summary>
        readonly Stack<Frame> _frames;
        readonly HomeItemType _folderType;
        readonly string _rootTitle;
        /// <summary>
        /// Ids of the moved item's current parents; CanMoveHere uses them to refuse its present
        /// location as a destination.
        /// </summary>
        readonly string[] _currentParentIds;
        /// <summary>
        /// Receives the destination folder and the DTOs listed in it; returning false keeps the
        /// popup open.
        /// </summary>
        readonly Func<HomeItemDTO, IEnumerable<HomeItemDTO>, Task<bool>> _onDestinationPicked;
        readonly bool _allowCreateingHomeFolder;

        /// <summary>
        /// View model constructor
        /// </summary>
        /// <param name="folderType">Folder type</param>
        /// <param name="rootTitle">Root title</param>
        /// <param name="currentParentIds">Current parent ids</param>
        /// <param name="helper">Helper with PopupNavigationService</param>
        /// <param name="onDestinationPicked">Callback when picked final destination</param>
        /// <param name="allowCreatingHomeFolder">Allow a folder to be created in the top level</param>
        public MoveItemPopupViewModel(HomeItemType folderType, 
            string rootTitle,
            string[] currentParentIds,
            PopupHelper<HomeItemDTO> helper,
            Func<HomeItemDTO, IEnumerable<HomeItemDTO>, Task<bool>> onDestinationPicked = null,
            bool allowCreatingHomeFolder = true)
        {
            _frames = new Stack<Frame>(4);
            _rootTitle = rootTitle;
            _folderType = folderType;
            _currentParentIds = currentParentIds;
            _onDestinationPicked = onDestinationPicked;
            _allowCreateingHomeFolder = allowCreatingHomeFolder;

            this.PopupHelper = helper;

            MoveHereCommand = new XCommand(OnMoveHereCommand);
            CloseCommand = new XCommand(OnCloseCommand);
            AddFolderCommand = new XCommand(OnAddFolderCommand);
            BackCommand = new XCommand(OnBackCommand);
        }

        private PopupHelper<HomeItemDTO> PopupHelper { get; }

        /// <summary>
        /// Move here command
        /// </summary>
        public ICommand MoveHereCommand { get; }

        /// <summary>
        /// Close command
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Add folder command
        /// </summary>
        public ICommand AddFolderCommand { get; }

        /// <summary>
        /// Back command
        /// </summary>
        public ICommand BackCommand { get; }

        /// <summary>
        /// Items collection
        /// </summary>
        public ObservableCollection<FolderItemViewModel> Items
        {
            get
            {
                ObservableCollection< FolderItemViewModel > items = null;
                if (_frames.Count > 0)
                {
                    // The current level's collection; it stays null until InitializeAsync has
                    // pushed the root.
                    items = _frames.Peek().Items;
                }

                return items;
            }
        }

        /// <summary>
        /// Flag indicating that current folder is the root
        /// </summary>
        public bool IsRootFolder => _frames.Count <= 1;

        /// <summary>
        /// Title or root title
        /// </summary>
        public string Title
        {
            get
            {
                // The root frame has no Folder, so the root shows the supplied title.
                return IsRootFolder ? _rootTitle : _frames.Peek().Folder.Title;
            }
        }

        /// <summary>
        /// Can create a new folder
        /// </summary>
        public bool CanCreateFolder
        {
            get
            {
                // True inside any folder; at the root only when a top-level folder may be created.
                return _frames.Count > 1
                    || _allowCreateingHomeFolder;
            }
        }

        /// <summary>
        /// CanMoveHere flag
        /// </summary>
        public bool CanMoveHere
        {
            get
            {
                // The root is never a destination. With parent ids ["a"], a top folder with id "a"
                // gives false and one with id "b" gives true; a null id list allows any folder.
                if (_frames.Count > 1)
                {
                    var currentFrame = _frames.Peek();
                    return this._currentParentIds == null
                        || this._currentParentIds.All(id => currentFrame.Folder.HomeItemId != id);
                }

                return false;
            }
        }

        /// <summary>
        /// Initilization method
        /// </summary>
        /// <returns></returns>
        public async Task InitializeAsync()
        {
            // The root lists only items of the target type, sorted by title; deeper levels are
            // filled differently in OnItemTappedCommand.
            var folders = await MainPageService.ListOfAllHomeItems();

            var items = new ObservableCollection<FolderItemViewModel>(
                folders.Where(item => item.HomeTypeDef == _folderType)
                .OrderBy(x => x.Title).Select(x =>
                new FolderItemViewModel(x, OnItemTappedCommand)
                ));

            // The root frame is built without a folder.
            PushFrame(new Frame(items));
        }

        /// <summary>
        /// Push new frame
        /// </summary>
        /// <param name="frame"></param>
        private void PushFrame(Frame frame)
        {
            _frames.Push(frame);
            // All five properties depend on the top frame, so each one is refreshed after every
            // push or pop.
            this.RaisePropertiesChanged("Items", 
                "IsRootFolder", "Title", "CanCreateFolder", "CanMoveHere");
        }

        private Frame PopFrame()
        {
            var frame = _frames.Pop();
            this.RaisePropertiesChanged("Items",
                "IsRootFolder", "Title", "CanCreateFolder", "CanMoveHere");
            return frame;
        }

        private async Task OnMoveHereCommand()
        {
            var currentFrame = _frames.Peek();
            if (_onDestinationPicked != null)
            {
                // The DTOs are produced lazily from the current level's items.
                var items = currentFrame.Items?.Select(i => i.GetDto());

                // If the callback rejects the destination, the popup stays open.
                if (!await _onDestinationPicked(currentFrame.Folder, items))
                {
                    return;
                }
            }

            await PopupHelper.ClosePopupAsync(currentFrame.Folder);
        }

        private async Task OnCloseCommand()
        {
            await PopupHelper.ClosePopupAsync(null);
        }

        private void OnBackCommand()
        {
            // The root frame is kept, so Back at the root does nothing.
            if (_frames.Count > 1)
            {
                PopFrame();
            }
        }

        private async Task OnItemTappedCommand(FolderItemViewModel item)
        {
            // Only a folder of the target type opens as a destination; the other items are listed only.
            if (item.HomeTypeDef != _folderType)
            {
                return;
            }
            var folder = item.GetDto();
            // Child folders are fetched through ExecuteBlocking; on failure no frame is pushed and
            // the view stays where it was.
            var result = await ExecuteBlocking(() =>
                this.MainPageService.ListOfHomeItemsInFolder(folder));

            if (result.Succeeded)
            {
                // Children are listed unfiltered and unsorted, and tapping a non-folder child
                // returns early.
                var items = result.Result.Select(x => new FolderItemViewModel(
                x, OnItemTappedCommand));

                PushFrame(new Frame(folder, new ObservableCollection<FolderItemViewModel>(items)));
            }
        }

        private async Task OnAddFolderCommand()
        {
            // At the root the parent id stays null, so the new folder is created at the top level.
            var parentId = _frames.Count == 1 ? null : _frames.Peek().Folder.HomeItemId;

            // The folder is named (and coloured) in the folder popup, then created there.
            var folder = await AddFolderPopupPage.ShowCreate(PopupHelper.Navigation, _folderType);
            // A null result means the name popup was cancelled.
            if (folder == null)
            {
                return;
            }

            var result = await ExecuteBlocking(() => parentId == null
                ? this.MainPageService.CreateHomeItem(folder)
                : this.MainPageService.CreateSubHomeItem(folder, parentId));

            if (result.Succeeded && result.Result != null)
            {
                var element = new FolderItemViewModel(result.Result, OnItemTappedCommand);
                // The new folder is appended to the current frame's collection without re-sorting.
                Items.Add(element);
            }
        }

        /// <summary>
        /// An immutable pair of the folder being shown and the items listed for it.
        /// </summary>
        class Frame
        {
            /// <summary>
            /// Used only for the root frame, which has no folder.
            /// </summary>
            public Frame(ObservableCollection<FolderItemViewModel> items) : this(null, items)
            {

            }

            public Frame(HomeItemDTO folder, ObservableCollection<FolderItemViewModel> items)
            {
                this.Folder = folder;
                this.Items = items;
            }

            public HomeItemDTO Folder { get; }
            public ObservableCollection<FolderItemViewModel> Items { get; }
        }
    }
}
