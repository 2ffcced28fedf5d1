/*
 * Builds, in code rather than XAML, a round check-mark badge: a Frame whose background switches
 * between transparent and the accent color through visual states, holding a white icon glyph. The
 * nested scope class carries an array of parent values and a reference back to the App.
 */
using Prism.DryIoc;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Meldaza
{
    public partial class App : PrismApplication
    {
        private sealed partial class CheckMarkTemplate
        {
            internal object LoadDataTemplate()
            {
                // CornerRadius 12 on a 24 by 24 frame is half the side, so the frame is drawn as a
                // circle, and zero padding lets the icon fill it.
                var frame = new Frame
                {
                    Padding = new Thickness(0),
                    CornerRadius = 12,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 24,
                    WidthRequest = 24,
                    HorizontalOptions = LayoutOptions.End,
                    HasShadow = false
                };
                Grid.SetColumn(frame, 1);
                // Being a dynamic resource, the border follows later changes to GrayTextColor.
                frame.SetDynamicResource(Frame.BorderColorProperty, "GrayTextColor");

                var uncheckedState = new VisualState { Name = "Unchecked" };
                uncheckedState.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Color.Transparent
                });

                // The Checked fill uses a DynamicResource value, so it tracks AccentColor rather
                // than a color fixed at build time.
                var checkedState = new VisualState { Name = "Checked" };
                checkedState.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = new DynamicResource("AccentColor")
                });

                var commonStates = new VisualStateGroup { Name = "CommonStates" };
                commonStates.States.Add(uncheckedState);
                commonStates.States.Add(checkedState);
                // These state names are what VisualStateManager.GoToState matches on this frame.
                VisualStateManager.GetVisualStateGroups(frame).Add(commonStates);

                // The resource indexer throws if the FontIcon key is absent, and the cast fails if
                // that entry is not a Style.
                var icon = new Label
                {
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Style = (Style)Application.Current.Resources["FontIcon"],
                    Text = "\uE90A",
                    TextColor = Color.White
                };

                var grid = new Grid();
                grid.Children.Add(icon);

                frame.Content = grid;
                return frame;
            }
        }

        private sealed partial class AppTemplateScope
        {
            internal object[] parentValues;
            internal App root;

            public AppTemplateScope()
            {
            }
        }
    }
}
