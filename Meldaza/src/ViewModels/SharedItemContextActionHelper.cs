/*
 * Supplies what the file-based helper needs for a shared item: its color, title, and a home item
 * type converted from its shared type.
 */
using Microsoft.AppCenter.Crashes;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Common;
using Prism.Navigation;
using Meldaza.Models;
using Meldaza.Resx;

namespace Meldaza.ViewModels
{
	public partial class SharedItemContextActionHelper : FileBasedContextActionHelper<SharedItemViewModel>
	{
        protected override HomeItemType GetItemType(SharedItemViewModel item)
        {
			// The conversion lets menus that match on HomeItemType handle shared items.
			return item.SharedType.ToHomeItemType();
        }

        protected override string GetItemTitle(SharedItemViewModel item)
        {
			return item.Title;
        }

        protected override int? GetItemColor(SharedItemViewModel item)
        {
			return item.ColorValue;
        }
    }
}
