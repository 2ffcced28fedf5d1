/*
 * Builds the menu for the trash folder as a whole. Its restore and delete entries both only switch
 * multi-selection, so the user picks the items first. The selection state lives in the
 * multi-selection delegate passed to the constructor.
 */
using Meldaza.Models;
using Meldaza.Resx;
using main_shared.ModelsDTO.Attributes;
using System.Linq;
using System.Threading.Tasks;

namespace Meldaza.ViewModels
{
    public class TrashFolderContextActionMenu : FileBasedContextActionMenu<FolderItemViewModel>
    {
        public TrashFolderContextActionMenu(MultiSelectionDelegate multiSelectionDelegate) => this.MultiSelectionDelegate = multiSelectionDelegate;

        public override HomeItemType[] ItemTypes => new HomeItemType[]
        {
            HomeItemType.FlashCard, HomeItemType.Note, HomeItemType.Card, HomeItemType.Folder
        };

        public override HomeItemType GetItemType(FolderItemViewModel item)
            => item.HomeTypeDef;

        public override string CustomTitle
            => AppResources.TrashContextActionMenuOptionsTitle;

        protected MultiSelectionDelegate MultiSelectionDelegate { get; }

        /// <summary>
        /// Both entries call the same method, so their titles differ but their effect is identical.
        /// </summary>
        public override Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
            => Task.FromResult(new OptionsPopupItem[]
            {
                new OptionsPopupItem{ Icon = "\uE91C", Title = AppResources.TrashFolderContextActionMenuRestoreFiles, AssociatedAction = this.ActivateMultiSelection },
                new OptionsPopupItem{ Icon = "\uE942", Title = AppResources.TrashFolderContextActionMenuDeleteFiles, IsDestructive=true, AssociatedAction = this.ActivateMultiSelection }
            }.ToArray());

        /// <summary>
        /// The flag is toggled rather than set, so choosing either entry while selection is already
        /// on turns it off again.
        /// </summary>
        private void ActivateMultiSelection() => this.MultiSelectionDelegate.IsSelectionActive = !this.MultiSelectionDelegate.IsSelectionActive;
    }
}
