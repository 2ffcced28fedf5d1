/*
 * Supplies what the file-based helper needs for a folder item: its color value, home item type and
 * title, each read directly from the view model.
 */
using main_shared.ModelsDTO.Attributes;

namespace Meldaza.ViewModels
{
	public partial class FolderItemContextActionHelper : FileBasedContextActionHelper<FolderItemViewModel>
	{
        protected override int? GetItemColor(FolderItemViewModel item)
        {
			return item.ColorValue;
        }

        protected override HomeItemType GetItemType(FolderItemViewModel item)
		{
			return item.HomeTypeDef;
		}

		protected override string GetItemTitle(FolderItemViewModel item)
		{
			return item.Title;
		}
	}
}
