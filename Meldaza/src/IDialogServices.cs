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

        // The same dialogs under the names the app's other view models and menus call them by

        delegate Task SendEmailAction();

        Task ShowSuccessToast(string message);

        void ToastMessage(string message);

        Task ShowOkMessageAsync(string title, string message, string okButton = null);

        Task ShowAlert(string title, string message, string okButton);

        Task ShowAlertAsync(string title, string message);

        Task Alert(string title, string message);

        Task<bool> Confirm(string message);

        Task<bool> ConfirmDestructiveAction(string title, string message);

        Task<bool> ShowConfirmCancelAsync(string title, string message);

        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton, string image);

        /// <summary>
        /// Success is whether the user answered; Result is true for yes. The callback, when given,
        /// is told the answer too.
        /// </summary>
        Task<BlockingBase.AsyncResult<bool>> Question(string title, string message, string yes, string no, System.Action<bool> answered = null);

        /// <summary>
        /// Value is the index of the choice (0 for the first).
        /// </summary>
        Task<DialogResult<int>> ShowChoicePopup(string message, string firstChoice, string secondChoice);

        Task<DialogResult<System.DateTimeOffset?>> ShowDateTimePicker(string message, System.DateTime date);

        Task<DialogResult<System.TimeSpan>> PickTime(string title, System.TimeSpan time, string message);

        Task<DialogResult<T>> PickValue<T>(string title, System.Collections.Generic.IEnumerable<T> values, T selected, System.Func<T, bool> isEnabled = null);

        /// <summary>
        /// The language picked, or null on cancel.
        /// </summary>
        Task<LanguageHelper.Language> GetLanguage();

        Task DisplaySuccessEmailSentAlertAsync(SendEmailAction sendEmail);

        Task SharePDF(byte[] data, string fileName, long fileSize);
    }

    /// <summary>
    /// What a picking dialog gives back: whether a value was picked, and the value.
    /// </summary>
    public class DialogResult<T>
    {
        public DialogResult(bool success, T value = default)
        {
            Success = success;
            Value = value;
        }

        public bool Success { get; }

        public bool Cancelled => !Success;

        public T Value { get; }
    }
}
