using DryIoc;
using UXDivers.Grial;
using Meldaza.Services.Api;
using Xamarin.Forms;
using Meldaza.Resources.Languages;
using Meldaza.Services.Helper;
using Meldaza.ViewModels;
using Newtonsoft.Json;
using sync_shared.Shared.Common;
using System.Threading.Tasks;

namespace Meldaza
{
    /// <summary>
    /// Contract for the app's blocking dialogs, its loading overlay and its short toasts; every
    /// alert method completes only once the user dismisses it.
    /// </summary>
    public interface IDialogServices
    {
        /// <summary>
        /// Showing is synchronous while hiding is awaited, so a caller should await HideLoader
        /// before starting the next visible step.
        /// </summary>
        void ShowLoader(ILoaderSynchronizationHandler handler, bool withoutDelay = false);

        Task HideLoader(ILoaderSynchronizationHandler handler);

        /// <summary>
        /// Resolves to true when the accept button is chosen and false for the cancel button.
        /// </summary>
        Task<bool> DisplayConfirmationAlertAsync(string title, string message, string acceptButton,
            string cancelButton,
            string image = null, bool verticalLayout = false);

        Task DisplayAlertAsync(string title,
                                string message,
                                string acceptButton,
                                string image = null);

        /// <summary>
        /// Resolves to true only when the user confirms the delete.
        /// </summary>
        Task<bool> DisplayDeleteConfirmationAlertAsync(string message);

        Task<bool> DisplayAttachmentConfirmationAlertAsync(string message);

        Task ShowSuccesToast(string message);

        Task ShowNotificationToast(string message);

        Task ShowErrorToast(string message);
    }
}
