using System.Linq;
using System.Threading.Tasks;
using main_shared.ModelsDTO.Attributes;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// The option sheet: a title (with the item's icon or a glyph), one button an option (its
    /// count beside it, the selected one marked) and cancel. It closes with the option chosen,
    /// or null on cancel or back; the caller runs the option.
    /// </summary>
    public class OptionsPopupPage : PopupPage
    {
        /// <summary>
        /// This is the same helper that Show awaits, so closing through it completes the caller's
        /// task.
        /// </summary>
        private readonly PopupHelper<OptionsPopupItem> _helper;

        private OptionsPopupPage(string title, OptionsPopupItem[] options, PopupHelper<OptionsPopupItem> helper, View icon)
        {
            _helper = helper;
            // A background tap closes the popup without any ClosePopupAsync call, so
            // OnDisappearing is the only place the helper hears of it.
            CloseWhenBackgroundIsClicked = true;
            var layout = new StackLayout { VerticalOptions = LayoutOptions.End, BackgroundColor = Color.White };
            var header = new StackLayout { Orientation = StackOrientation.Horizontal };
            if (icon != null)
            {
                header.Children.Add(icon);
            }
            header.Children.Add(new Label { Text = title });
            layout.Children.Add(header);
            // Null options leave only the title and cancel.
            foreach (var option in options ?? new OptionsPopupItem[0])
            {
                layout.Children.Add(new Button
                {
                    Text = option.DisplayTitle,
                    TextColor = option.IsDestructive ? Color.Red : Color.Default,
                    Command = new XCommand(() => _helper.ClosePopupAsync(option))
                });
            }
            layout.Children.Add(new Button { Text = AppResources.StringCancel, Command = new XCommand(() => _helper.ClosePopupAsync(default(OptionsPopupItem))) });
            Content = layout;
        }

        public static Task<OptionsPopupItem> Show(string title, OptionsPopupItem[] options, IPopupNavigation navigation, string icon = null)
        {
            // The glyph takes the app's "FontIcon" style when that resource exists. Otherwise, or
            // with no current Application, it keeps the default style.
            var glyph = icon == null ? null : new Label { Text = icon, Style = Application.Current?.Resources.TryGetValue("FontIcon", out var style) == true ? (Style)style : null };
            return Show(title, options, navigation, glyph);
        }

        public static Task<OptionsPopupItem> Show(HomeItemType type, string title, OptionsPopupItem[] options, IPopupNavigation navigation, int? color)
        {
            return Show(title, options, navigation, new Image { Source = SvgHelper.CreateHomeItemSvg(type, color), HeightRequest = 24 });
        }

        private static async Task<OptionsPopupItem> Show(string title, OptionsPopupItem[] options, IPopupNavigation navigation, View icon)
        {
            var helper = new PopupHelper<OptionsPopupItem>(navigation);
            // The push is awaited first, so the result is waited for only once the page is on the
            // stack.
            await navigation.PushAsync(new OptionsPopupPage(title, options, helper, icon), true);
            return await helper.PopupClosesWithResult();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _helper.Disappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true keeps the system from popping the page. The helper closes it instead,
            // with null.
            _helper.ClosePopup(null);
            return true;
        }
    }
}
