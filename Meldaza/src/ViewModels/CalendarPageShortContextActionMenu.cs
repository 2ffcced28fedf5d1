/*
 * Context menu for calendar folder items that offers the base class's edit and delete options and
 * chooses the delete texts by item type. Whether the folder color may be edited depends on the
 * isSubFolder flag given at construction.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using main_shared.ModelsDTO.Attributes;
using Rg.Plugins.Popup.Contracts;

namespace Meldaza.ViewModels
{
    public class
        CalendarPageShortContextActionMenu : FolderContextActionMenuBase
    {
        private bool _isSubFolder;
        [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
        public CalendarPageShortContextActionMenu(IPopupNavigation popupNavigation,
            bool isSubFolder) : base(popupNavigation)
        {
            // The base constructor runs before this body, so any virtual member it calls, such as
            // AllowEditFolderColor, still sees _isSubFolder as false.
            _isSubFolder = isSubFolder;
        }

        public override HomeItemType[] ItemTypes => new[] {HomeItemType.Folder};

        public override HomeItemType GetItemType(FolderItemViewModel item)
        {
            return item.HomeTypeDef;
        }

        public override string CustomTitle => null;

        protected override bool AllowEditFolderColor => _isSubFolder;

        public override Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
        {
            // Edit comes first and delete second, both built by the base class for this item.
            return Task.FromResult(new[]
            {
                GetEditOption(item),
                GetDeleteOption(item)
            });
        }

        protected override string GetDeleteConfirmationMessage(FolderItemViewModel item)
        {
            // Folder and FolderDocument items get the agenda-specific wording; every other type
            // gets the generic confirmation message.
            if (item.HomeTypeDef == HomeItemType.Folder || item.HomeTypeDef == HomeItemType.FolderDocument)
            {
                return AppResources
                    .FlashCardFolderShortContextActionMenuAgendasPageDeleteItemMessage;
            }
            else
            {
                return
                   AppResources.FlashCardFolderShortContextActionMenuDeleteConfirmationMessage;
            }
        }

        protected override string GetDeleteSucceedMessage(FolderItemViewModel item)
        {
            // Uses the same type test as the confirmation message, so the success text matches the
            // question that was asked.
            if (item.HomeTypeDef == HomeItemType.Folder || item.HomeTypeDef == HomeItemType.FolderDocument)
            {
                return AppResources
                    .FlashCardFolderShortContextActionMenuAgendasPageDeleteItemSuccessfullyMessage;
            }
            else
            {
                return AppResources.FlashCardFolderShortContextActionMenuDeleteSucceeded;
            }
        }
    }
}
