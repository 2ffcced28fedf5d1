/*
 * Implements the app's dialog service: alerts, confirmations, toasts, the loader, value pickers
 * and PDF sharing. Most alias members pass through to a few core calls, such as
 * DisplayConfirmationAlertAsync and DisplayAlertAsync, and fill in the default button texts from
 * the app resources. The picker methods await a popup page's Show, passing this instance as its
 * navigator, and wrap the outcome in a DialogResult, with a null pick reported as not confirmed.
 * The class holds no fields; toasts and the explicit IPopupNavigation members all act on the
 * shared PopupNavigation.Instance stack.
 */
namespace Meldaza
{
    using System.Linq;
    using System.Threading.Tasks;
    using Meldaza.Helpers;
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
    public class DialogServices : IDialogServices, IPopupNavigation, Services.IAlertService
    {
        /// <summary>
        /// This is the core confirmation path: DisplayAlert, Confirm, ShowConfirmCancelAsync,
        /// Question and the five-argument DisplayAlertAsync all end here, so a change here changes
        /// all of them. ConfirmDestructiveAction is the exception, because it calls
        /// AlertPopupPage.ShowConfirmation directly with the default image and layout.
        /// </summary>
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

        /// <summary>
        /// Only the message is passed from here, so any title and button texts come from
        /// AlertPopupPage.
        /// </summary>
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

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel, string tag) =>
            DisplayConfirmationAlertAsync(title, message, accept, cancel);

        public Task ShowSuccessToast(string message) => ShowSuccesToast(message);

        /// <summary>
        /// The push task is handed to Forget rather than awaited, so this void method returns
        /// without waiting for the toast.
        /// </summary>
        public void ToastMessage(string message) => ShowNotificationToast(message).Forget();

        /// <summary>
        /// A null okButton falls back to StringOK; ShowAlertAsync and Alert depend on this default
        /// because they pass no button text.
        /// </summary>
        public Task ShowOkMessageAsync(string title, string message, string okButton = null) =>
            DisplayAlertAsync(title, message, okButton ?? Resx.AppResources.StringOK);

        public Task ShowAlert(string title, string message, string okButton) => DisplayAlertAsync(title, message, okButton);

        public Task ShowAlertAsync(string title, string message) => ShowOkMessageAsync(title, message);

        public Task Alert(string title, string message) => ShowOkMessageAsync(title, message);

        public Task<bool> Confirm(string message) =>
            DisplayConfirmationAlertAsync(Resx.AppResources.StringConfirmation, message, Resx.AppResources.StringOK, Resx.AppResources.StringCancel);

        public Task<bool> ConfirmDestructiveAction(string title, string message) =>
            AlertPopupPage.ShowConfirmation(this, title, message, Resx.AppResources.StringOK, Resx.AppResources.StringCancel);

        public Task<bool> ShowConfirmCancelAsync(string title, string message) =>
            DisplayConfirmationAlertAsync(title, message, Resx.AppResources.StringOK, Resx.AppResources.StringCancel);

        /// <summary>
        /// This overload differs from the four-argument DisplayAlertAsync because cancelButton is
        /// required. A call with five strings therefore shows a two-button confirmation and returns
        /// the answer, not a plain alert.
        /// </summary>
        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton, string image) =>
            DisplayConfirmationAlertAsync(title, message, acceptButton, cancelButton, image);

        /// <summary>
        /// The callback runs before the result is returned. The result is always Ok, so a false
        /// answer means the user chose "no", not that the dialog failed.
        /// </summary>
        public async Task<BlockingBase.AsyncResult<bool>> Question(string title, string message, string yes, string no, System.Action<bool> answered = null)
        {
            var answer = await DisplayConfirmationAlertAsync(title, message, yes, no);
            answered?.Invoke(answer);
            return BlockingBase.AsyncResult<bool>.Ok(answer);
        }

        public async Task<DialogResult<int>> ShowChoicePopup(string message, string firstChoice, string secondChoice)
        {
            // When the popup returns one of these two instances, IndexOf maps it back to 0 for the
            // first choice or 1 for the second. A null return means the popup was dismissed.
            var choices = new[] { new Models.OptionsPopupItem { Title = firstChoice }, new Models.OptionsPopupItem { Title = secondChoice } };
            var choice = await OptionsPopupPage.Show(message, choices, this);
            return choice == null ? new DialogResult<int>(false) : new DialogResult<int>(true, System.Array.IndexOf(choices, choice));
        }

        public async Task<DialogResult<System.DateTimeOffset?>> ShowDateTimePicker(string message, System.DateTime date)
        {
            var picked = await ReminderPopupPage.Show(this, date);
            // A null picked value gives an unconfirmed result; otherwise the nullable offset is
            // passed through as it is.
            return picked == null ? new DialogResult<System.DateTimeOffset?>(false) : new DialogResult<System.DateTimeOffset?>(true, picked);
        }

        public async Task<DialogResult<System.TimeSpan>> PickTime(string title, System.TimeSpan time, string message)
        {
            var picked = await TimePickerPopupPage.Show(time, this);
            // picked.Value is read only after the null check, so a dismissed picker never throws
            // here.
            return picked == null ? new DialogResult<System.TimeSpan>(false) : new DialogResult<System.TimeSpan>(true, picked.Value);
        }

        /// <summary>
        /// The compiler cannot relate T to ExternalCalendarDTO, so the calendar branch casts
        /// through object to turn the selected calendar back into T.
        /// </summary>
        public async Task<DialogResult<T>> PickValue<T>(string title, System.Collections.Generic.IEnumerable<T> values, T selected, System.Func<T, bool> isEnabled = null)
        {
            // The external calendars have a popup of their own
            if (values is System.Collections.Generic.IEnumerable<main_shared.ModelsDTO.Calendar.ExternalCalendarDTO> calendars)
            {
                var calendar = await SelectCalendarPopupPage.Show(calendars.ToList(), selected as main_shared.ModelsDTO.Calendar.ExternalCalendarDTO, this);
                return calendar == null ? new DialogResult<T>(false) : new DialogResult<T>(true, (T)(object)calendar);
            }
            // Values rejected by isEnabled are left out of the popup, and a null isEnabled keeps
            // all of them. Equals marks the preselected entry, so a null value matches a null
            // selected. Titles come from ToString, and a null value gets a null title.
            var options = values.Where(v => isEnabled?.Invoke(v) ?? true)
                .Select(v => new Models.OptionsPopupItem<T> { Title = v?.ToString(), Data = v, Selected = Equals(v, selected) })
                .ToArray();
            // The as cast turns a return that is not an OptionsPopupItem<T> into null, which is
            // reported as not confirmed.
            var picked = await OptionsPopupPage.Show(title, options, this) as Models.OptionsPopupItem<T>;
            return picked == null ? new DialogResult<T>(false) : new DialogResult<T>(true, picked.Data);
        }

        public async Task<LanguageHelper.Language> GetLanguage()
        {
            // The current language is matched by its two-letter ISO code. If no available language
            // matches, null is passed to the popup as the current choice.
            var current = LanguageHelper.GetAvailableLanguages().FirstOrDefault(l => l.Locale == LanguageHelper.CurrentCulture.TwoLetterISOLanguageName);
            return await SelectLanguagePopupPage.Show(current, this);
        }

        public async Task DisplaySuccessEmailSentAlertAsync(IDialogServices.SendEmailAction sendEmail)
        {
            // The confirmation alert is awaited first, so sendEmail is called only after that task
            // completes.
            await DisplayAlertAsync(Resx.AppResources.StringConfirmation, Resx.AppResources.AlertCodeSentPageModalText, Resx.AppResources.StringOK);
            await sendEmail();
        }

        public async Task SharePDF(byte[] data, string fileName, long fileSize)
        {
            // The file goes to the app data directory under fileName, and WriteAllBytesAsync
            // replaces any earlier file with the same name. The share sheet then receives that
            // path with the application/pdf type.
            var path = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, fileName);
            await System.IO.File.WriteAllBytesAsync(path, data);
            await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareFileRequest
            {
                Title = fileName,
                File = new Xamarin.Essentials.ShareFile(path, "application/pdf")
            });
        }
    }
}
