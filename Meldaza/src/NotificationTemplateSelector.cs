/*
 * Chooses how each notification row is drawn: contact requests and contact additions get the
 * with-image template, every other type gets the without-image one. The constructor builds both
 * templates, and either can be replaced through its property.
 */
using Meldaza.ViewModels;
using Xamarin.Forms;

namespace Meldaza
{
    public class NotificationTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NotifictionItemWithImageControl { get; set; }
        public DataTemplate NotifictionItemWithoutImageControl { get; set; }

        public NotificationTemplateSelector()
        {
            NotifictionItemWithImageControl = new DataTemplate(typeof(NotificationItemWithImageControlTemplate));
            NotifictionItemWithoutImageControl = new DataTemplate(typeof(NotificationItemWithoutImageControlTemplate));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast throws if the bound item is not a NotificationViewModel.
            var notificationType = ((NotificationViewModel)item).NotificationType;

            if (notificationType == ViewModels.NotificationType.ContactRequest || notificationType == ViewModels.NotificationType.ContactAdded)
            {
                return NotifictionItemWithImageControl;
            }

            return NotifictionItemWithoutImageControl;
        }
    }
}
