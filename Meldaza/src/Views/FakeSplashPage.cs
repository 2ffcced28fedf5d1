using Xamarin.Forms;

namespace Meldaza.Views
{
    /// <summary>
    /// The page shown while the app registers its services and finds out whether a user is
    /// signed in; the login or main page replaces it.
    /// </summary>
    public class FakeSplashPage : ContentPage
    {
        public FakeSplashPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            SetDynamicResource(BackgroundColorProperty, "AccentColor");
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label { Text = "Meldaza", FontSize = 32, FontAttributes = FontAttributes.Bold, TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center },
                    new ActivityIndicator { IsRunning = true, Color = Color.White }
                }
            };
        }
    }
}
