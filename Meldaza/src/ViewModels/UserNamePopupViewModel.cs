/*
 * Collects a username in a popup, prefilled with the current name, and resolves it through
 * PopupHelper: the accept command closes with the entered text and the cancel command closes with
 * null, which callers read as no choice. IsSaveEnabled follows the text's length and is raised
 * again each time the text changes.
 */
using Meldaza.Helpers;
using oauth_shared.Services;
using Meldaza.Resx;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Meldaza.ViewModels
{
    public class UserNamePopupViewModel : BlockingBase
    {
        private string _username;

        /// <summary>
        /// The pattern allows only word characters, whitespace and hyphens, and it also matches an
        /// empty string; a new Regex is built on every read.
        /// </summary>
        public Regex Regex => new Regex(@"^[\w\s-]*$");

        public UserNamePopupViewModel(PopupHelper<string> helper, string username, string title, string description, string saveButtonText)
        {
            AcceptCommand = new XCommand(OnAcceptCommand);
            CancelCommand = new XCommand(OnCancelCommand);
            PopupHelper = helper;
            Title = title;
            Description = description;
            SaveButtonText = saveButtonText;
            Username = username;
        }

        public ICommand AcceptCommand { get; }

        public ICommand CancelCommand { get; }

        private PopupHelper<string> PopupHelper { get; }

        /// <summary>
        /// Null or up to two characters disables saving: "ab" gives false and "abc" gives true.
        /// </summary>
        public bool IsSaveEnabled => Username is { } && Username.Length > 2;

        public string Username
        {
            get => _username;
            set
            {
                // IsSaveEnabled is raised only when the value really changed, as SetProperty
                // reports.
                if (SetProperty(ref _username, value))
                {
                    RaisePropertyChanged(nameof(IsSaveEnabled));
                }
            }
        }

        public string Title { get; }

        public string Description { get; }

        public string SaveButtonText { get; }

        private async Task OnAcceptCommand()
        {
            // Closes with the text as it stands, since the command does not check IsSaveEnabled
            // itself.
            await this.PopupHelper.ClosePopupAsync(Username);
        }

        private async Task OnCancelCommand()
        {
            await this.PopupHelper.ClosePopupAsync(null);
        }
    }
}
