/*
 * Builds the context menu for note folders, card folders and work packages. A folder with a
 * positive Count gets edit, browse, move and delete; an empty folder or a null item gets only edit
 * and delete. Browsing opens a picker popup and navigates to the chosen note or card, and moving
 * navigates to the folder detail page in move mode.
 */
using System.Threading.Tasks;
using Meldaza.Models;
using Meldaza.Localization;
using Meldaza.Resx;
using Prism.Navigation;
using main_shared.Services.OpenAPI.v3;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO;

namespace Meldaza.ViewModels
{
    public class NoteAndCardFolderContextActionMenu : FolderContextActionMenuBase
    {
        /// <summary>
        /// Set once by the constructor; AllowEditFolderColor returns it, so only sub folders allow
        /// editing the folder color.
        /// </summary>
        bool _isSubFolder;
        public NoteAndCardFolderContextActionMenu(IPopupNavigation popupNavigation, INavigationService navigationService, bool isSubFolder) : base(popupNavigation)
        {
            _isSubFolder = isSubFolder;
            NavigationService = navigationService;
        }

        protected override bool AllowEditFolderColor => _isSubFolder;

        protected INavigationService NavigationService { get; }

        public override HomeItemType[] ItemTypes => new HomeItemType[] { HomeItemType.NoteFolder, HomeItemType.CardFolder, HomeItemType.WorkPackage };

        public override HomeItemType GetItemType(FolderItemViewModel item) => item.HomeTypeDef;

        public override string CustomTitle => null;

        public override Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
        {
            OptionsPopupItem[] options = null;
            // item?.Count is null for a null item, and the lifted comparison is then false, so a
            // null item takes the short branch.
            if (item?.Count > 0)
            {
                options = new[]
                {
                    GetEditOption(item),
                    new OptionsPopupItem 
                    {
                        Icon = "\uE917",
                        Title = AppResources.NoteAndCardContextActionMenuBrowseFolderContent,
                        AssociatedActionAsync = () => BrowseCardOrNoteFolderContent(item),
                    },
                    new OptionsPopupItem
                    {
                        Icon = "\uE92F",
                        Title = item.HomeTypeDef == HomeItemType.NoteFolder ? AppResources.NotesAndCardFolderContextActionMenuMoveNotes : AppResources.NoteAndCardsFolderContextActionMenuMoveIndexCards,
                        AssociatedActionAsync = () => MoveNotes(item),
                    },
                    GetDeleteOption(item)
                };
            }
            else
            {
                options = new[]
                {
                    GetEditOption(item),
                    GetDeleteOption(item)
                };
            }

            return Task.FromResult(options);
        }

        async Task BrowseCardOrNoteFolderContent(FolderItemViewModel item)
        {
            // An empty folder shows the empty-folder error toast instead of the popup.
            if(item.Count > 0)
            {
                // A null selection means no pick was made, and no navigation happens.
                var selectedContent = await CardOrNoteBrowsingPopupPage.Show(item.GetDto(), PopupNavigationService, GetCardOrNoteServiceFor(item.HomeTypeDef));
                if (selectedContent != null)
                {
                    // IsNoteWorkflow is true only for a NoteFolder, so card folders and work
                    // packages pass false.
                    var parameters = new NavigationParameters
                    {
                        { "CardOrNote", selectedContent },
                        { "IsNoteWorkflow", item.HomeTypeDef == HomeItemType.NoteFolder },
                    };
                    await NavigationService.NavigateAsync("CardOrNoteDetailViewModel", parameters);
                }
            }
            else
            {
                await DialogServices.ShowErrorToast(AppResources.NotesAndCardsFolderContextActionMenuRevisionStatusErrorEmptyFolder);
            }
        }

        /// <summary>
        /// Sends the folder DTO with Move set to true, and the workflow flag uses the same
        /// NoteFolder test as browsing.
        /// </summary>
        async Task MoveNotes(FolderItemViewModel item)
        {
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("Item", item.GetDto());
            navigationParameters.Add("Move", true);
            navigationParameters.Add("IsNoteWorkflow", item.HomeTypeDef == HomeItemType.NoteFolder);

            await NavigationService.NavigateAsync("CardOrNoteFolderDetailViewModel", navigationParameters);
        }
    }
}
