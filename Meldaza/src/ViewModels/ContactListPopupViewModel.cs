/*
 * Shows the user's contacts in a popup so several can be picked, and hands the chosen ContactDTOs
 * back through PopupHelper, or null when the popup is closed. OnInitializeAsync must be awaited
 * first: it runs a blocking, non-cancellable contact synchronisation whose completion action fills
 * Contacts, and only then stores the shared item. Every row shares one MultiSelectionDelegate,
 * whose callback raises HasContactSelected so bindings on it follow the selection. Adding a
 * contact asks for a username, may rename the user, requests an invitation link and opens the
 * system share sheet with it.
 */
using Meldaza.Helpers;
using main_shared.ModelsDTO;
using oauth_shared.Services;
using oauth_shared.Services.OpenAPI.v3;
using Prism.Mvvm;
using Meldaza.Models;
using Meldaza.Resx;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;

namespace Meldaza.ViewModels
{
    public class ContactListPopupViewModel : BlockingBase
    {
        private ObservableCollection<ContactViewModel> _contacts;
        private HomeItemDTO _sharedItem;

        public ContactListPopupViewModel(PopupHelper<List<ContactDTO>> helper)
        {
            CloseCommand = new XCommand(OnCloseCommand);
            AddContactCommand = new XCommand(OnAddContactCommand);
            ShareCommand = new XCommand(OnShareCommand);

            // Each row's tap calls NotifySelectionChanged on this delegate, which runs this
            // callback; selection is switched on here, unlike the contact list page, which creates
            // its delegate with it off.
            MultiSelectionDelegate = new MultiSelectionDelegate(() =>
            {
                RaisePropertiesChanged(nameof(HasContactSelected));
                return;
            })
            {
                IsSelectionActive = true
            };

            PopupHelper = helper;

        }

        private PopupHelper<List<ContactDTO>> PopupHelper { get; }

        public ICommand AddContactCommand { get; }

        public ICommand ShareCommand { get; }

        public ICommand CloseCommand { get; }

        public ObservableCollection<ContactViewModel> Contacts
        {
            get => _contacts;
            set => SetProperty(ref _contacts, value);
        }

        /// <summary>
        /// Evaluates to false while Contacts is still null, before the first load.
        /// </summary>
        public bool HasContactSelected => Contacts?.Any(c => c.IsSelected) ?? false;

        public MultiSelectionDelegate MultiSelectionDelegate { get ; }

        public HomeItemDTO SharedItem { 
            get => _sharedItem; 
            set => SetProperty(ref _sharedItem, value);
        }

        public async Task OnInitializeAsync(HomeItemDTO sharedItem)
        {
            // The sync cannot be cancelled, and the contacts are loaded only by the completion
            // action, so Contacts stays null until the sync has run.
            var synchronizationHandler = new SynchHandler(
                (cancellationToken) => SynchronisationService.SynchronisationListContactViewAsync(cancellationToken),
                canCancelSync: false,
                progress: () => SynchronisationService.SynchronisationProgress,
                // Reload page after synchro
                action: async () =>
                {
                    await SynchronizeContacts();
                }
            );
            await ExecuteBlocking(synchronizationHandler.Execute, syncHandler: synchronizationHandler);
            // SharedItem is assigned only after the blocking sync returns, so bindings on it
            // update last.
            SharedItem = sharedItem;
        }

        private async Task SynchronizeContacts()
        {
            var contactsDto = await SharingToContactService.ListOfContacts();
            // A null answer from the service becomes an empty collection, so the list binds to
            // something and HasContactSelected is false.
            Contacts = contactsDto == null ? new ObservableCollection<ContactViewModel>() :
                    new ObservableCollection<ContactViewModel>(contactsDto.Select((ContactDTO c) => CreateViewModel(c)));
        }

        private ContactViewModel CreateViewModel(ContactDTO contact)
        {
            return new ContactViewModel(contact, MultiSelectionDelegate);
        }

        private async Task OnAddContactCommand()
        {
            var newUserName = await UserNamePopupPage.Show(
                this.PopupHelper.Navigation,
                SharingToContactService.UserPseudoName,
                AppResources.ContactChooseUsername,
                AppResources.ContactChooseUsernameDescription,
                AppResources.ContactListPageAcceptButton);

            // A null result means the username popup was cancelled, since its cancel command
            // closes with null; nothing else happens then.
            if (newUserName is { })
            {
                // ExecuteBlocking hands both the current and the new name to
                // InviteAndGenerateShareLink; on failure the method returns early without any
                // message of its own.
                var result = await this.ExecuteBlocking(
                    InviteAndGenerateShareLink,
                    this.SharingToContactService.UserPseudoName,
                    newUserName);

                if (result.Succeeded is false)
                {
                    return;
                }

                var inviteUrl = result.Result;
                // The invitation is tracked as sent once the request succeeded, even when no link
                // came back.
                AnalyticService.TrackInvitationSend();
                if (inviteUrl is { })
                {
                    // The Uri constructor throws UriFormatException for a string that is not an
                    // absolute URI; AbsoluteUri gives the normalised form placed in the share
                    // request.
                    var absoluteUri = new Uri(inviteUrl).AbsoluteUri;
                    var shareText = new ShareTextRequest { Uri = absoluteUri, Text = AppResources.ShareInvitationMessage + " " };
                    shareText.Title = AppResources.StringShare;
                    await Share.RequestAsync(shareText);
                    await this.DialogServices.DisplayAlertAsync(AppResources.ContactListPageInvitationSentPopupTitle, AppResources.ContactListPageShareWithContactInvitationSentPopupDescription, AppResources.StringAccept, "CheckImage.png");
                }
                else
                {
                    // Reached when the request succeeded but returned no link; the toast names the
                    // username that was entered.
                    await this.DialogServices.ShowErrorToast(string.Format(AppResources.ContactListPageErrorInviting, newUserName));
                }
            }
        }

        private async Task<string?> InviteAndGenerateShareLink(string oldUserName, string newUserName)
        {
            // The name is written only when it differs, so accepting the prefilled name leaves the
            // service's setter untouched before the link request.
            if (oldUserName != newUserName)
            {
                this.SharingToContactService.UserPseudoName = newUserName;
            }

            return await this.SharingToContactService.RequestInvitationUrlLinkToShare();
        }

        private async Task OnShareCommand()
        {
            // Collects the DTOs of the selected rows in list order; with nothing selected this is
            // an empty list, which the caller can tell apart from the null sent by closing.
            var contacts = Contacts.Where(c => c.IsSelected).Select(c => c.Dto).ToList();
            await this.PopupHelper.ClosePopupAsync(contacts);
        }

        private async Task OnCloseCommand()
        {
            // Null tells the caller that the popup was dismissed without a choice.
            await this.PopupHelper.ClosePopupAsync(null);
        }
    }
}
