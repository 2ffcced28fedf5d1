/*
 * Builds, in code, the template for one box of the activation code display: a rounded frame
 * holding a label bound to the item's Value. The frame's border color comes from the item's
 * Current through a converter looked up first in the page's resources and then in the
 * application's. Taps on any box go to TapGestureRecognizer_Tapped.
 */
using Meldaza.Constants;
using Meldaza.Models.Auth;
using Meldaza.Services;
using Meldaza.Services.API;
using Meldaza.ViewModels.Onboarding;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlFilePath("Views/Onboarding/ActivationCodePage.xaml")]
    public partial class ActivationCodePage : ContentPageBase
    {
        // The digit box as ActivationCodePage.2 asks for it: new DataTemplate(LoadDataTemplate).
        private object LoadDataTemplate() => CreateDigitTemplate().CreateContent();

        // Template for a single digit box of the activation code display.
        private DataTemplate CreateDigitTemplate()
        {
            // The factory runs once per item, so each box gets its own label, frame and tap
            // recognizer.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    StyleId = "label",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 20
                };
                label.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
                label.SetBinding(Label.TextProperty, "Value");

                var frame = new Frame
                {
                    HasShadow = false,
                    WidthRequest = 48,
                    HeightRequest = 60,
                    Margin = new Thickness(4.5),
                    CornerRadius = 8f,
                    Padding = new Thickness(0)
                };
                // If neither dictionary holds the converter key, FindResource returns null and the
                // binding passes Current through unconverted.
                frame.SetBinding(Frame.BorderColorProperty, new Binding("Current", converter: (IValueConverter)FindResource("CurrentDigitColorConverter")));
                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "CodeDisplayBackgroundColor");

                var tapGestureRecognizer = new TapGestureRecognizer();
                // Every box shares this one handler, which receives the tapped frame as sender.
                tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
                frame.GestureRecognizers.Add(tapGestureRecognizer);

                frame.Content = label;
                return frame;
            });
        }

        private object FindResource(string key)
        {
            // A key in the page's resources wins over the same key in the application's resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
