using System;
using System.Threading;
using System.Threading.Tasks;
using DryIoc;
using main_shared.Domain.Services;
using mobile_handler.Domain.Models.Attributes;
using Prism.Events;
using Prism.Ioc;

namespace Meldaza.Helpers
{
    /// <summary>
    /// The app's links (meldazalink://...): an invitation from a contact, or a push
    /// notification's action. Each ends in an event the main page acts on.
    /// </summary>
    public static class InvitationLinkHelper
    {
        /// <summary>
        /// meldazalink://contact?...: the contact of the invitation is added, then the contacts
        /// page opens with the new contact's name and the server's answer.
        /// </summary>
        public static async Task ProcessLink(ISharedIOCContainerService iocContainer, IContainerProvider container, string url)
        {
            var authService = iocContainer.PlatformContainer.Resolve<ISharedAuthService>();
            if (!authService.IsAppReadyAndConnected())
            {
                return;
            }

            var sharingService = iocContainer.PlatformContainer.Resolve<ISharedSharingToContactService>();
            var contactName = sharingService.ParseInvitationLinkPseudoName(url);
            var status = await sharingService.AddContactWithInvitationLink(url, CancellationToken.None);

            container.Resolve<IEventAggregator>()
                .GetEvent<NewContactFromLinkEvent>()
                .Publish(new NewContactFromLinkPayload { ContactName = contactName, Status = status });
        }

        /// <summary>
        /// meldazalink://onesignal?action=OpenCalendarView[&amp;url=...]: the view to open, or
        /// the address to open for OpenLink.
        /// </summary>
        public static Task ProcessOneSignalLink(ISharedIOCContainerService iocContainer, IContainerProvider container, string url)
        {
            var query = new Uri(url).Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries);
            string action = null, link = null;
            foreach (var pair in query)
            {
                var parts = pair.Split('=', 2);
                var value = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
                if (parts[0].Equals("action", StringComparison.OrdinalIgnoreCase))
                {
                    action = value;
                }
                else if (parts[0].Equals("url", StringComparison.OrdinalIgnoreCase))
                {
                    link = value;
                }
            }

            if (Enum.TryParse<OneSignalActionType>(action, true, out var actionType))
            {
                container.Resolve<IEventAggregator>()
                    .GetEvent<NewOneSignalActionFromLinkEvent>()
                    .Publish(new NewOneSignalActionFromLinkPayload { ActionType = actionType, NSUrl = link });
            }

            return Task.CompletedTask;
        }
    }
}
