using main_shared.ModelsDTO.Attributes;
using Meldaza.Models;
using System.Threading.Tasks;

namespace Meldaza.ViewModels
{
	/// <summary>
	/// A menu for one group of items; CustomTitle may be null to fall back to the item's title.
	/// </summary>
	public abstract class ContextActionMenu<TItem> : BlockingBase where TItem : class
	{
		public abstract bool Match(TItem item);

		public abstract string CustomTitle { get; }

		public abstract Task<OptionsPopupItem[]> GetOptions(TItem item);
	}
}
