/*
 * Holds the fixed text of an alert popup and resolves it with a boolean through the shared
 * PopupHelper: true from the accept command, false from the cancel command. The button layout is
 * worked out once in the constructor from the cancel text and the vertical flag, so later changes
 * to either have no effect.
 */
using Prism.Mvvm;
using Meldaza.Helpers;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Meldaza.ViewModels
{
    public class AlertPopupViewModel : BindableBase
    {
        /// <summary>
        /// Convenience overload that forwards everything with isDeleteAction set to false.
        /// </summary>
        public AlertPopupViewModel(PopupHelper<bool> helper, string title, string description, string acceptButtonText, string cancelButtonText = null, string image = null, bool verticalLayout = false)
            : this(helper, false, title, description, acceptButtonText, cancelButtonText, image, verticalLayout)
        {
        }

        public AlertPopupViewModel(PopupHelper<bool> helper, bool isDeleteAction, string title, string description, string acceptButtonText, string cancelButtonText = null, string image = null, bool verticalLayout = false)
        {
            IsDeleteAction = isDeleteAction;
            Title = title;
            Description = description;
            AcceptButtonText = acceptButtonText;
            CancelButtonText = cancelButtonText;
            Image = image;
            OkCommand = new XCommand(OnOkCommand);
            CancelCommand = new XCommand(OnCancelCommand);
            // A null or empty cancel text always gives Single, whatever verticalLayout says; with
            // a cancel text such as "No", verticalLayout true gives Vertical and false gives
            // Horizontal.
            ButtonsLayout = string.IsNullOrEmpty(cancelButtonText) ? AlertPopupPage.OptionsLayout.Single : verticalLayout ? AlertPopupPage.OptionsLayout.Vertical : AlertPopupPage.OptionsLayout.Horizontal;
            PopupHelper = helper;
        }

        private PopupHelper<bool> PopupHelper { get; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        public AlertPopupPage.OptionsLayout ButtonsLayout { get; }

        public bool IsDeleteAction { get; }

        public string Title { get; }

        public string Description { get; }

        public string AcceptButtonText { get; }

        public string CancelButtonText { get; }

        public string Image { get; }

        /// <summary>
        /// Both commands return the helper's close task, so the command completes only when the
        /// popup has closed with its answer.
        /// </summary>
        private Task OnOkCommand()
        {
            return PopupHelper.ClosePopupAsync(true);
        }

        private Task OnCancelCommand()
        {
            return PopupHelper.ClosePopupAsync(false);
        }
    }
}
