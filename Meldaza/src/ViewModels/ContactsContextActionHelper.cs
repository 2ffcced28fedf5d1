/*
 * Supplies the contact-specific parts of the generic context-action types: the helper titles the
 * options popup with the contact's name, and the menu offers rename and delete for any contact.
 * Each option carries an action bound to the contact it was built for, which runs
 * EditContactNickName or DeleteContact on the partial menu class.
 */
using Meldaza.Models;
using Meldaza.Resx;
using oauth_shared.Services;
using oauth_shared.Services.OpenAPI.v3;
using System.Linq;
using System.Threading.Tasks;

namespace Meldaza.ViewModels
{
    public class ContactsContextActionHelper : ContextActionHelper<ContactViewModel>
    {
        public ContactsContextActionHelper(IPopupNavigation popupNavigation, params ContextActionMenu<ContactViewModel>[] handlers)
            : base(popupNavigation, handlers)
        {
        }

        /// <summary>
        /// The title shown for a contact is its pseudonym.
        /// </summary>
        protected override string GetItemTitle(ContactViewModel item) => item.Name;
    }

    public partial class ContactsContextActionMenu : ContextActionMenu<ContactViewModel>
    {
        public ContactsContextActionMenu(IPopupNavigation popupNavigationService)
        {
            this.PopupNavigationService = popupNavigationService;
        }

        /// <summary>
        /// Matching every contact means this menu applies to every row it is asked about.
        /// </summary>
        public override bool Match(ContactViewModel item) => true;

         protected IPopupNavigation PopupNavigationService { get; }

        public override string CustomTitle => null;

        /// <summary>
        /// A new pair of options is built on each call, and each lambda captures the item passed
        /// in; only the delete option is marked destructive.
        /// </summary>
        public override Task<OptionsPopupItem[]> GetOptions(ContactViewModel item)
        {
            return Task.FromResult(
                new OptionsPopupItem[]{
                new OptionsPopupItem
                {
                    Icon = "\uE918",
                    Title = AppResources.ContactContextMenuRenameContact,
                    AssociatedActionAsync = () => EditContactNickName(item)
                },
                new OptionsPopupItem
                {
                    Icon = "\uE942",
                    Title = AppResources.ContactContextMenuDeleteContact,
                    IsDestructive = true,
                    AssociatedActionAsync = () => DeleteContact(item),
                }
            }.ToArray());
        }
    }
}
