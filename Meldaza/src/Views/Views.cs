using System.Threading.Tasks;
using System.Windows.Input;
using DryIoc;
using main_shared.Domain.Services;
using Meldaza.Resx;
using Meldaza.ViewModels;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// The page view that can be zoomed (a page image); IsZoomed follows the view model.
    /// </summary>
    public class ZoomView : ContentView
    {
        // Unzoomed from the view model, the content is back at its size.
        public static readonly BindableProperty IsZoomedProperty =
            BindableProperty.Create(nameof(IsZoomed), typeof(bool), typeof(ZoomView), false, BindingMode.TwoWay,
                propertyChanged: (view, old, zoomed) => { if (!(bool)zoomed && ((ZoomView)view).Content != null) ((ZoomView)view).Content.Scale = 1; });

        public ZoomView()
        {
            // A pinch scales the content (never below its size); it is zoomed while larger.
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += (sender, e) =>
            {
                if (e.Status != GestureStatus.Running || Content == null)
                {
                    return;
                }
                Content.Scale = System.Math.Max(1, Content.Scale * e.Scale);
                IsZoomed = Content.Scale > 1;
            };
            GestureRecognizers.Add(pinch);
        }

        public bool IsZoomed
        {
            get => (bool)GetValue(IsZoomedProperty);
            set => SetValue(IsZoomedProperty, value);
        }
    }

    /// <summary>
    /// What a page shows in its error state.
    /// </summary>
    public class ErrorContentTemplate : ContentView
    {
        public ErrorContentTemplate()
        {
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label { Text = AppResources.StringErrorTitle, HorizontalTextAlignment = TextAlignment.Center },
                    new Label { Text = AppResources.StringErrorMessage, HorizontalTextAlignment = TextAlignment.Center }
                }
            };
        }
    }

    /// <summary>
    /// What a page shows when it has nothing to list.
    /// </summary>
    public class EmptyContentTemplate : ContentView
    {
        public EmptyContentTemplate()
        {
            Content = new Label { Text = AppResources.EmptyFolderFiles, HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Center };
        }
    }

    /// <summary>
    /// A button of an icon beside a text (the quiz result's actions).
    /// </summary>
    public class ButtonIconView : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ButtonIconView));

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(ButtonIconView));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ButtonIconView));

        public static readonly BindableProperty TextAlignmentProperty =
            BindableProperty.Create(nameof(TextAlignment), typeof(LayoutOptions), typeof(ButtonIconView), LayoutOptions.Start);

        public ButtonIconView()
        {
            var button = new Button();
            button.SetBinding(Button.TextProperty, new MultiBinding
            {
                Bindings = { new Binding(nameof(Icon), source: this), new Binding(nameof(Text), source: this) },
                StringFormat = "{0} {1}"
            });
            button.SetBinding(Button.CommandProperty, new Binding(nameof(Command), source: this));
            button.SetBinding(HorizontalOptionsProperty, new Binding(nameof(TextAlignment), source: this));
            Content = button;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public LayoutOptions TextAlignment
        {
            get => (LayoutOptions)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }
    }

    /// <summary>
    /// A row of the notification centre: title, text and date; with the contact's image for the
    /// contact notifications. A news row opens its article (the web view page on the item's link)
    /// and tells the server of the click.
    /// </summary>
    public class NotificationItemWithoutImageControlTemplate : ContentView
    {
        private readonly TapGestureRecognizer _newsTap = new TapGestureRecognizer();

        public NotificationItemWithoutImageControlTemplate()
        {
            var layout = new StackLayout();
            layout.Children.Add(NotificationLabel(nameof(NotificationViewModel.DisplayTitle)));
            layout.Children.Add(NotificationLabel(nameof(NotificationViewModel.DisplaySentence)));
            layout.Children.Add(NotificationLabel(nameof(NotificationViewModel.NotificationDate)));
            Content = layout;
            _newsTap.Tapped += async (sender, e) => await OpenNews((NotificationViewModel)BindingContext);
        }

        /// <summary>
        /// Only a news row takes the tap itself; the other rows leave it to the list's.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            GestureRecognizers.Remove(_newsTap);
            if (BindingContext is NotificationViewModel { NotificationType: ViewModels.NotificationType.News })
            {
                GestureRecognizers.Add(_newsTap);
            }
        }

        private static async Task OpenNews(NotificationViewModel news)
        {
            await PrismApplicationBase.Current.Container.Resolve<INavigationService>().NavigateAsync(nameof(NotificationCenterWebViewViewModel), new NavigationParameters
            {
                { NotificationCenterWebViewViewModel.UrlParameter, news.LinkWithLocale }
            });
            await BlockingBase.GetContainerService().Resolve<ISharedNotificationCenterService>().RegisterAClickOnAGlobalNotification(news.Id);
        }

        internal static Label NotificationLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }

    public class NotificationItemWithImageControlTemplate : ContentView
    {
        public NotificationItemWithImageControlTemplate()
        {
            var image = new ImageControl { Kind = ImageKind.Contact };
            image.SetBinding(ImageControl.ImageProperty, nameof(NotificationViewModel.ImageId));
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { image, new NotificationItemWithoutImageControlTemplate() }
            };
        }
    }
}
