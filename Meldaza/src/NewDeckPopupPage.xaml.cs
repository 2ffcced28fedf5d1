/*
 * Shows a new-deck popup and returns a bool result from it. Show builds one PopupHelper and hands
 * it to both the view model and the page, puts the same SVG on three images, pushes the page, then
 * awaits the helper's PopupClosesWithResult.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using main_shared.ModelsDTO.Attributes;
using Rg.Plugins.Popup.Pages;
using Meldaza.Helpers;
using Meldaza.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewDeckPopupPage : PopupPage
	{
		public NewDeckPopupPage(NewDeckPopupViewModel vm, PopupHelper<bool> helper)
		{
			InitializeComponent();
			BindingContext = vm;
			PopupHelper = helper;
		}

		PopupHelper<bool> PopupHelper { get; }
		public static async Task<bool> Show(int? color, IPopupNavigation popupNavigation)
		{
			var ph = new PopupHelper<bool>(popupNavigation);

			var vm = new NewDeckPopupViewModel(ph);
			var dialog = new NewDeckPopupPage(vm, ph);

			// One source, built for the flash-cards item with the optional color, is shared by
			// both back images and the top image.
			var imageSource = SvgHelper.CreateHomeItemSvg(HomeItemType.FlashCards, color);
			dialog.Back1Image.Source = imageSource;
			dialog.Back2Image.Source = imageSource;
			dialog.TopImage.Source = imageSource;

			await popupNavigation.PushAsync(dialog, true);

			return await dialog.PopupHelper.PopupClosesWithResult();
		}


		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			PopupHelper.Disappearing();
		}

		protected override bool OnBackButtonPressed()
		{
			// The back button reports false through the helper before the base back handling runs.
			PopupHelper.ClosePopup(false);
			return base.OnBackButtonPressed();
		}
	}
}
