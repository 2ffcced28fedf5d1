namespace Meldaza
{
    using System.Threading.Tasks;
    using Prism.Navigation;
    using Prism.Services;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;

    /// <summary>
    /// Routes alerts and confirmations to AlertPopupPage and toasts to ToastPopupPage. It also
    /// implements IPopupNavigation by forwarding to PopupNavigation.Instance, so AlertPopupPage
    /// receives this service as its navigator.
    /// </summary>
    public class DialogServices : IDialogServices, IPopupNavigation
    {
        public Task<bool> DisplayConfirmationAlertAsync(string title, string message, string acceptButton,
            string cancelButton, string image = null, bool verticalLayout = false)
        {
            return AlertPopupPage.ShowConfirmation(this, title, message, acceptButton, cancelButton, image,
                verticalLayout);
        }

        public Task DisplayAlertAsync(string title, string message, string acceptButton, string image = null)
        {
            return AlertPopupPage.ShowAlert(this, title, message, acceptButton, image);
        }

        public Task<bool> DisplayDeleteConfirmationAlertAsync(string message)
        {
            return AlertPopupPage.ShowDeleteConfirmation(this, message);
        }

        public Task<bool> DisplayAttachmentConfirmationAlertAsync(string message)
        {
            return AlertPopupPage.ShowAttachmentConfirmation(this, message);
        }

        /// <summary>
        /// Loader show and hide go to LoadingIndicator with the same handler; withoutDelay is
        /// passed through unchanged.
        /// </summary>
        public void ShowLoader(ILoaderSynchronizationHandler handler, bool withoutDelay)
        {
            LoadingIndicator.Show(handler, withoutDelay);
        }

        public Task HideLoader(ILoaderSynchronizationHandler handler)
        {
            return LoadingIndicator.Hide(handler);
        }

        /// <summary>
        /// Success and notification toasts use a 3000 value and error toasts use 5000, so errors
        /// stay on screen longer. Each passes a different glyph string.
        /// </summary>
        public Task ShowSuccesToast(string message)
        {
            return PopupNavigation.Instance.PushAsync(new ToastPopupPage(message, ToastType.Success, "\uE949", 3000));
        }

        public Task ShowNotificationToast(string message)
        {
            return PopupNavigation.Instance.PushAsync(new ToastPopupPage(message, ToastType.Notification, "\uE92B", 3000));
        }


        public Task ShowErrorToast(string message)
        {
            return PopupNavigation.Instance.PushAsync(new ToastPopupPage(message, ToastType.Error, "\uE94A", 5000));
        }

        /// <summary>
        /// Explicit implementations keep these push and pop members off the public class surface
        /// while still routing to the shared popup stack.
        /// </summary>
        Task IPopupNavigation.PushAsync(PopupPage page, bool animate)
        {
            return PopupNavigation.Instance.PushAsync(page, animate);
        }

        Task IPopupNavigation.PopAsync(bool animate)
        {
            return PopupNavigation.Instance.PopAsync(animate);
        }

        Task IPopupNavigation.RemovePageAsync(PopupPage page, bool animate)
        {
            return PopupNavigation.Instance.RemovePageAsync(page, animate);
        }
    }
}
