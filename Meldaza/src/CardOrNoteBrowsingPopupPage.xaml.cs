/*
 * Shows a popup for browsing cards or notes within a folder and returns the picked item. Show
 * gives one helper to both the view model and the page, loads data, pushes the page, then awaits
 * the helper's result.
 */
using Rg.Plugins.Popup.Services;
using main_shared.ModelsDTO;
using System.Threading.Tasks;
using Meldaza.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;

namespace Meldaza
{
	public partial class CardOrNoteBrowsingPopupPage : PopupPage
    {
		PopupHelper<HomeItemDTO> PopupHelper { get; }
		public CardOrNoteBrowsingPopupPage(CardOrNoteBrowsingPopupViewModel vm, PopupHelper<HomeItemDTO> helper)
        {
			InitializeComponent();
			BindingContext = vm;
			PopupHelper = helper;
		}


        public static async Task<HomeItemDTO> Show(HomeItemDTO folder, IPopupNavigation popupNavigation, ICardOrNoteService services)
        {
			var helper = new PopupHelper<HomeItemDTO>(popupNavigation);

			var vm = new CardOrNoteBrowsingPopupViewModel(folder, helper);
			// Data is loaded before the page is pushed.
			await vm.Initialize(services);

			var page = new CardOrNoteBrowsingPopupPage(vm, helper);
            await helper.Navigation.PushAsync(page);

			// Completes only when the helper yields a result.
			return await helper.PopupClosesWithResult();
		}

		protected override void OnDisappearing()
        {
			base.OnDisappearing();
			// Tells the shared helper the page has left the screen.
			PopupHelper.Disappearing();
		}

		protected override bool OnBackButtonPressed()
		{
			// Back press closes with a null result.
			PopupHelper.ClosePopup(null);
			return base.OnBackButtonPressed();
        }
    }
}
