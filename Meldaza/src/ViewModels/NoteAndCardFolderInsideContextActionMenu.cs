/*
 * Narrows the folder menu to note and card folders shown with a multi-selection delegate. It
 * passes false for isSubFolder, so the inherited color editing is off. Its move and delete options
 * only toggle the delegate's selection mode, and an empty folder offers the edit option alone.
 */
using System.Threading.Tasks;
using Meldaza.Localization;
using Meldaza.Models;
using Meldaza.Resx;
using Prism.Navigation;
using main_shared.ModelsDTO.Attributes;

namespace Meldaza.ViewModels
{
    public class NoteAndCardFolderInsideContextActionMenu : NoteAndCardFolderContextActionMenu
    {
        public NoteAndCardFolderInsideContextActionMenu(MultiSelectionDelegate multiSelectionDelegate, IPopupNavigation popupNavigation, INavigationService navigationService): base(popupNavigation, navigationService, false)
        {
            MultiSelectionDelegate = multiSelectionDelegate;
        }

        /// <summary>
        /// Must be non-null whenever the move or delete option can be chosen, since both
        /// dereference it.
        /// </summary>
        protected MultiSelectionDelegate MultiSelectionDelegate { get; }

        public override HomeItemType[] ItemTypes => new HomeItemType[] { HomeItemType.NoteFolder, HomeItemType.CardFolder };

        public override Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
        {
            OptionsPopupItem[] options = null;
            // Unlike the base menu, an empty folder gets no delete option here.
            if (item.Count > 0)
            {
                // Delete uses the local selection toggle rather than the inherited delete option,
                // so this menu removes nothing itself.
                options = new[]
                {
                    GetEditOption(item),
                    new OptionsPopupItem
                    {
                        Icon = "\uE917",
                        Title = AppResources.NoteAndCardContextActionMenuBrowseFolderContent,
                        AssociatedActionAsync = () => ShowFolderContent(item),
                    },
                    new OptionsPopupItem
                    {
                        Icon = "\uE92F",
                        Title = item.HomeTypeDef == HomeItemType.NoteFolder ? AppResources.NotesAndCardFolderContextActionMenuMoveNotes : AppResources.NoteAndCardsFolderContextActionMenuMoveIndexCards,
                        AssociatedAction = Move,
                    },
                    new OptionsPopupItem
                    {
                        Icon = "\uE942",
                        Title = AppResources.StringDelete,
                        IsDestructive = true,
                        AssociatedAction = Delete
                    },
                };
            }
            else
            {
                options = new[]
                {
                    GetEditOption(item)
                };
            }
            return Task.FromResult(options);
        }

        /// <summary>
        /// Same flow as the inherited browse action: an empty folder shows an error toast, a null
        /// pick stops, and IsNoteWorkflow is true only for NoteFolder.
        /// </summary>
        async Task ShowFolderContent(FolderItemViewModel item)
        {
            if (item.Count > 0)
            {
                var selectedContent = await CardOrNoteBrowsingPopupPage.Show(item.GetDto(), PopupNavigationService, GetCardOrNoteServiceFor(item.HomeTypeDef));
                if (selectedContent != null)
                {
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
        /// Flips selection mode without marking any item; choosing the option again turns it off.
        /// </summary>
        void Move()
        {
            MultiSelectionDelegate.IsSelectionActive = !MultiSelectionDelegate.IsSelectionActive;
        }

        /// <summary>
        /// Same body as Move: it only flips selection mode and deletes nothing.
        /// </summary>
        void Delete()
        {
            MultiSelectionDelegate.IsSelectionActive = !MultiSelectionDelegate.IsSelectionActive;
        }
    }
}
