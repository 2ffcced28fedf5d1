using System;
using oauth_shared.Services.OpenAPI.v3;
using Meldaza.Models;
using Meldaza.Resx;
using Meldaza.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// The pages whose view models the app has but whose pages it lacks (memos, notification
    /// centre, contacts), built in code: the view model's title, its lists drawn with the app's
    /// item templates, its commands as buttons.
    /// </summary>
    public abstract class ViewModelPage : ContentPageBase
    {
        protected ViewModelPage()
        {
            this.SetBinding(TitleProperty, "Title");
            Layout = new StackLayout();
            Content = Layout;
        }

        protected StackLayout Layout { get; }

        protected Button AddButton(string text, string commandPath, string isVisiblePath = null)
        {
            var button = new Button { Text = text };
            button.SetBinding(Button.CommandProperty, commandPath);
            if (isVisiblePath != null)
            {
                button.SetBinding(IsVisibleProperty, isVisiblePath);
            }
            Layout.Children.Add(button);
            return button;
        }

        protected CollectionView AddList(string path, Func<object> template)
        {
            var list = new CollectionView { ItemTemplate = new DataTemplate(template) };
            list.SetBinding(ItemsView.ItemsSourceProperty, path);
            Layout.Children.Add(list);
            return list;
        }

        protected static View Tappable(View view, string commandPath, bool parameterIsItem = true)
        {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            if (parameterIsItem)
            {
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            }
            view.GestureRecognizers.Add(tap);
            return view;
        }

        protected static Label BoundLabel(string path, string format = null)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path, stringFormat: format);
            return label;
        }

        /// <summary>
        /// A binding to the page's view model from inside an item template.
        /// </summary>
        protected static Binding PageBinding<TViewModel>(string path) =>
            new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(TViewModel)));
    }

    /// <summary>
    /// The memos (MemoFolderDetailViewModel): each memo opens its page; delete mode selects memos
    /// to delete.
    /// </summary>
    public class MemoFolderDetailPage : ViewModelPage
    {
        public MemoFolderDetailPage()
        {
            AddButton(AppResources.StringDelete, nameof(MemoFolderDetailViewModel.DeleteActivationCommand));
            AddList(nameof(MemoFolderDetailViewModel.Items), () => new MemosListItemTemplate());
            AddButton(AppResources.StringDelete, nameof(MemoFolderDetailViewModel.AcceptCommand), nameof(MemoFolderDetailViewModel.IsDeleteActivated));
            AddButton(AppResources.StringCancel, nameof(MemoFolderDetailViewModel.CancelCommand), nameof(MemoFolderDetailViewModel.IsDeleteActivated));
        }
    }

    /// <summary>
    /// One memo at a time (MemoDetailViewModel), swiped through the memos; the menu shares it,
    /// sets its reminder, deletes it.
    /// </summary>
    public class MemoDetailPage : ViewModelPage
    {
        public MemoDetailPage()
        {
            var menu = new ToolbarItem { Text = "⋮" };
            menu.SetBinding(MenuItem.CommandProperty, nameof(MemoDetailViewModel.ThreeDotsCommand));
            ToolbarItems.Add(menu);
            var carousel = new CarouselView
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    var image = new ImageControl { Kind = ImageKind.Memos };
                    image.SetBinding(ImageControl.ImageProperty, nameof(MemoViewModel.BlobImageId));
                    return image;
                })
            };
            carousel.SetBinding(ItemsView.ItemsSourceProperty, nameof(MemoDetailViewModel.Items));
            carousel.SetBinding(CarouselView.CurrentItemProperty, new Binding(nameof(MemoDetailViewModel.CurrentItem), BindingMode.TwoWay));
            Layout.Children.Add(carousel);
        }
    }

    /// <summary>
    /// The notification centre (NotificationCenterViewModel): the filters, then the news,
    /// reminders, scans, contacts and shared documents; a tap opens what it is about.
    /// </summary>
    public class NotificationCenterPage : ViewModelPage
    {
        public NotificationCenterPage()
        {
            var filters = AddList(nameof(NotificationCenterViewModel.FilterItems), () =>
            {
                var label = BoundLabel(nameof(NotificationFilterItem.Title));
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, PageBinding<NotificationCenterViewModel>(nameof(NotificationCenterViewModel.FilterItemTappedCommand)));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                label.GestureRecognizers.Add(tap);
                return label;
            });
            filters.ItemsLayout = LinearItemsLayout.Horizontal;
            AddList(nameof(NotificationCenterViewModel.Items), () =>
            {
                var row = new NotificationItemWithImageControlTemplate();
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, PageBinding<NotificationCenterViewModel>(nameof(NotificationCenterViewModel.ItemTappedCommand)));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                row.GestureRecognizers.Add(tap);
                return row;
            });
        }
    }

    /// <summary>
    /// A news article's page (NotificationCenterWebViewViewModel).
    /// </summary>
    public class NotificationCenterWebViewPage : ViewModelPage
    {
        public NotificationCenterWebViewPage()
        {
            var web = new WebView();
            web.SetBinding(WebView.SourceProperty, nameof(NotificationCenterWebViewViewModel.Url));
            Layout.Children.Add(web);
        }
    }

    /// <summary>
    /// The contacts (ContactListViewModel): each with its options (rename, delete); adding one
    /// asks for the pseudonym and shares the invitation link.
    /// </summary>
    public class ContactListPage : ViewModelPage
    {
        public ContactListPage()
        {
            Title = AppResources.ContactListPageTitle;
            AddList(nameof(ContactListViewModel.Contacts), () => new ContactListItemTemplate { ShowOptions = true });
            AddButton("+", nameof(ContactListViewModel.AddContactCommand));
        }
    }

    /// <summary>
    /// A contact's page, opened under the ContactViewModel key with the contact: its picture and
    /// its name.
    /// </summary>
    public class ContactPage : ViewModelPage, IInitialize
    {
        public ContactPage()
        {
            // Its view model is made from the contact handed over (Initialize), not by the locator.
            Prism.Mvvm.ViewModelLocator.SetAutowireViewModel(this, false);
            var image = new ImageControl { Kind = ImageKind.Contact, ErrorImage = "contactplaceholder" };
            image.SetBinding(ImageControl.ImageProperty, nameof(ContactViewModel.Id));
            Layout.Children.Add(image);
            Layout.Children.Add(BoundLabel(nameof(ContactViewModel.Name)));
        }

        public void Initialize(INavigationParameters parameters)
        {
            var contact = parameters.GetValue<ContactDTO>(ContactViewModel.Contact);
            Title = contact?.PseudoName;
            BindingContext = contact == null ? null : new ContactViewModel(contact, null);
        }
    }
}
