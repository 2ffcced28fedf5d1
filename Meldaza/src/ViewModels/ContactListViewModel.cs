/*
 * Backs the contacts page: it loads the contact list on initialization, gives each row an options
 * menu for rename and delete, and lets the user invite a new contact by sharing a link.
 * SynchronizationRequired asks the base class to synchronise, and OnSynchronizeAsync runs the
 * contact list sync with the token the base passes in. On arrival from an add-by-link flow, a
 * toast reports the outcome carried in the navigation parameters. All rows share one
 * MultiSelectionDelegate with selection switched off, and each row receives OnOptionsTappedCommand
 * so its options tap comes back to this page.
 */
using Meldaza.Helpers;
using oauth_shared.Services;
using oauth_shared.Services.OpenAPI.v3;
using Prism.Navigation;
using Meldaza.Resx;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Meldaza.Models;

namespace Meldaza.ViewModels
{
    public class ContactListViewModel : ViewModelBase
    {
        private ObservableCollection<ContactViewModel>_contacts;
        private MultiSelectionDelegate _multiSelectionDelegate;

        public ContactListViewModel(INavigationService navigationService)
            :base(navigationService)
        {
            this.AddContactCommand = new XCommand(OnAddContactCommand);
            // The helper receives a single menu, ContactsContextActionMenu, which matches every
            // contact, so every row offers the same rename and delete options.
            this.ItemContextActionHelper = new ContactsContextActionHelper(
                this.PopupNavigationService,
                new ContextActionMenu<ContactViewModel>[] {
                    new ContactsContextActionMenu(this.PopupNavigationService),
                });
            // Selection is off and no callback is given, so row taps here raise no selection
            // notification of their own.
            _multiSelectionDelegate = new MultiSelectionDelegate
            {
                IsSelectionActive = false
            };
        }

        protected ContactsContextActionHelper ItemContextActionHelper { get; }

        public ICommand AddContactCommand { get; }

        public ObservableCollection<ContactViewModel> Contacts
        {
            get => _contacts;
            set => SetProperty(ref _contacts, value);
        }

        /// <summary>
        /// The first load runs directly, while reloads after a menu action go through
        /// ExecuteBlocking.
        /// </summary>
        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            await LoadContactList();
        }

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            // The base navigation handling runs first, and the link toast is shown after it.
            await base.OnNavigatedToAsync(parameters);

            // Set when the page is reached after adding a contact from a link; the value is the
            // name shown in the toast, which says what the server answered.
            if (parameters.TryGetValue("AddContacFromLinkFlow", out string addContacFromLinkFlow))
            {
                // Only Added uses the name in its message; Found means the contact already exists,
                // TokenNotFound means the link expired, and any other status falls back to the
                // generic error toast.
                switch (parameters.GetValue<ContactStatusType>(GlobalNavigationParameter.ContactStatusFromLink))
                {
                    case ContactStatusType.Added:
                        await this.DialogServices.ShowSuccesToast(string.Format(AppResources.ContactAddedFromLinkSuccessToast, addContacFromLinkFlow));
                        break;
                    case ContactStatusType.Found:
                        await this.DialogServices.ShowErrorToast(AppResources.ContactAddedFromLinkExistsErrorToast);
                        break;
                    case ContactStatusType.TokenNotFound:
                        await this.DialogServices.ShowErrorToast(AppResources.ContactAddedFromLinkTokenExpiredToast);
                        break;
                    default:
                        await this.DialogServices.ShowErrorToast(AppResources.ContactAddedFromLinkErrorToast);
                        break;
                }
            }
        }


        protected override bool SynchronizationRequired => true;

        /// <summary>
        /// Returns the sync task as it is, so the base class sees its boolean result and its
        /// cancellation.
        /// </summary>
        protected override Task<bool> OnSynchronizeAsync(INavigationParameters parameters, CancellationToken cancellationToken)
        {
            return SynchronisationService.SynchronisationListContactViewAsync(cancellationToken);
        }

        private ContactViewModel CreateViewModel(ContactDTO contact)
        {
            // Passing OnOptionsTappedCommand is what gives rows on this page a working options
            // tap; the popup list passes none.
            return new ContactViewModel(contact, _multiSelectionDelegate, OnOptionsTappedCommand);
        }

        /// <summary>
        /// Same invitation flow as the contact picker popup, but it opens the name prompt through
        /// PopupNavigationService and confirms with the OK text.
        /// </summary>
        private async Task OnAddContactCommand()
        {
            var newUserName = await UserNamePopupPage.Show(
                this.PopupNavigationService,
                this.SharingToContactService.UserPseudoName,
                AppResources.ContactChooseUsername,
                AppResources.ContactChooseUsernameDescription,
                AppResources.ContactListPageAcceptButton);

            // Null means the username prompt was cancelled.
            if (newUserName is { })
            {
                var result = await this.ExecuteBlocking(
                    InviteAndGenerateShareLink,
                    this.SharingToContactService.UserPseudoName,
                    newUserName);

                // A failed blocking call ends the flow here without a message from this method.
                if (result.Succeeded is false)
                {
                    return;
                }

                var inviteUrl = result.Result;
                // Tracked whenever the request succeeded, whether or not a link came back.
                AnalyticService.TrackInvitationSend();
                if (inviteUrl is { })
                {
                    // The Uri constructor throws UriFormatException for a string that is not an
                    // absolute URI; AbsoluteUri gives the normalised link that is shared.
                    var absoluteUri = new System.Uri(inviteUrl).AbsoluteUri;
                    var shareText = new Xamarin.Essentials.ShareTextRequest { Uri = absoluteUri, Text = AppResources.ShareInvitationMessage + " " };
                    shareText.Title = AppResources.StringShare;
                    await Share.RequestAsync(shareText);
                    await this.DialogServices.DisplayAlertAsync(AppResources.ContactListPageInvitationSentPopupTitle, AppResources.ContactListPageShareWithContactInvitationSentPopupDescription, AppResources.StringOK, "CheckImage.png");
                }
                else
                {
                    await this.DialogServices.ShowErrorToast(string.Format(AppResources.ContactListPageErrorInviting, newUserName));
                }
            }
        }

        private async Task<string?> InviteAndGenerateShareLink(string oldUserName, string newUserName)
        {
            // The setter runs only when the name actually changed; the link is requested in both
            // cases.
            if (oldUserName != newUserName)
            {
                this.SharingToContactService.UserPseudoName = newUserName;
            }

            return await this.SharingToContactService.RequestInvitationUrlLinkToShare();
        }


        private async Task OnOptionsTappedCommand(ContactViewModel contact)
        {
            // The list is reloaded only when DisplayItemOptions returns true, after a rename or
            // delete for instance, and the reload runs blocking.
            if (await this.ItemContextActionHelper.DisplayItemOptions(contact, "\uE943"))
            {
                await ExecuteBlocking(LoadContactList);
            }
        }

        private async Task LoadContactList()
        {
            var contactsDto = await SharingToContactService.ListOfContacts();
            // The collection is rebuilt from new view models, so any earlier selection is lost; a
            // null answer gives an empty list.
            Contacts = contactsDto == null ? new ObservableCollection<ContactViewModel>() :
                    new ObservableCollection<ContactViewModel>(contactsDto.Select(c => CreateViewModel(c)));
        }


    }
}
