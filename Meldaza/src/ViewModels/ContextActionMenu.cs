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

		// The confirmations and messages the menus show

		protected Task<bool> ShowDangerousActionConfirmationPopup(string title, string message, string acceptButton) =>
			DialogServices.DisplayConfirmationAlertAsync(title, message, acceptButton, Resx.AppResources.StringCancel);

		protected Task ShowItemDeleted(string message) => DialogServices.ShowSuccesToast(message);

		protected Task ShowItemUpdated(string message, string title) => DialogServices.ShowSuccesToast(string.Format(message, title));

		/// <summary>
		/// The date and time picked (from the given one, or now), or null on cancel.
		/// </summary>
		protected async Task<System.DateTimeOffset?> ShowSelectDateTime(System.DateTimeOffset? date) =>
			await ReminderPopupPage.Show(DialogServices as IPopupNavigation, date?.LocalDateTime);
	}
}
