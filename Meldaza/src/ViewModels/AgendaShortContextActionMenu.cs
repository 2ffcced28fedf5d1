/*
 * Supplies the long-press menu for agenda tiles of both agenda home types. Each item reports its
 * own stored type, and the only option offered is the base edit option. Folder colour editing is
 * allowed only when the menu is built for a subfolder.
 */
using System.Threading.Tasks;
using main_shared.ModelsDTO.Attributes;
using Rg.Plugins.Popup.Contracts;
using Meldaza.Models;

namespace Meldaza.ViewModels
{
    public class AgendaShortContextActionMenu : FolderContextActionMenuBase
    {
        private readonly bool _isSubFolder;

        /// <summary>
        /// The isSubFolder flag is fixed for the menu's lifetime and only decides
        /// AllowEditFolderColor.
        /// </summary>
        public AgendaShortContextActionMenu(IPopupNavigation popupNavigation, bool isSubFolder) : base(popupNavigation)
        {
            _isSubFolder = isSubFolder;
        }

        public override HomeItemType[] ItemTypes { get; } = { HomeItemType.AgendaViewStore, HomeItemType.AgendaViewShort };

        public override HomeItemType GetItemType(FolderItemViewModel item)
        {
            return item.HomeTypeDef;
        }

        public override string CustomTitle => null;

        /// <summary>
        /// For example, AgendasViewModel passes false, so colour editing is off for its top-level
        /// agenda tiles.
        /// </summary>
        protected override bool AllowEditFolderColor => _isSubFolder;

        public override Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
        {
            return Task.FromResult(new[]
            {
                GetEditOption(item)
            });
        }
    }
}
