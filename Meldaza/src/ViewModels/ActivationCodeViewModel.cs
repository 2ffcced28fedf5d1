/*
 * Drives a six-character verification code screen for several account workflows. On initialization
 * it reads the workflow, email and password from navigation parameters and asks the matching
 * service to send a code. For some returned statuses it then opens a popup saying a code was sent.
 * Typed or pasted input goes through the Code setter, which filters and trims it and spreads it
 * over the Digits cells the view binds to. Clipboard checks on init, resume and sleep enable
 * pasting only when the clipboard holds exactly six characters, and Accept logs out and returns to
 * login.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.AppModel;
using Prism.Mvvm;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Resx;
using Xamarin.Essentials;
using oauth_shared.Services.OpenAPI.v2;
using oauth_shared.Services.OpenAPI.v1;
using System.Runtime.CompilerServices;

namespace Meldaza.ViewModels
{
    public partial class ActivationCodeViewModel : ViewModelBase, IApplicationLifecycleAware
    {
        #region Constructors

        public ActivationCodeViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            ActivateAccountCommand = new XCommand(OnActivateAccountCommand);
            ResendActivationCodeCommand = new XCommand(OnResendActivationCodeCommand);
            PasteFromClipboardCommand = new XCommand(OnPasteFromClipboardCommand);
            ClearValidationCodeCommand = new XCommand(OnClearValidationCodeCommand);
            CodeFocusedCommand = new XCommand(OnCodeFocusedCommand);
            CodeUnfocusedCommand = new XCommand(OnCodeUnfocusedCommand);
            AcceptCommand = new XCommand(OnAcceptCommand);
            CloseCommand = new XCommand(OnCloseCommand);

            // Digits must exist before Code is assigned below, because the first assignment
            // changes Code from null to empty and the setter then calls DistributeDigits, which
            // indexes this array.
            Digits = new Digit[CodeLength];
            for (int i = 0; i < CodeLength; i++)
            {
                Digits[i] = new Digit();
            }

            Code = string.Empty;
            ClearBtnVisible = false;
        }

        #endregion

        /// <summary>
        /// One display cell of the code: Value holds a single uppercased character or null when
        /// empty, and Current marks the cell where the next character goes.
        /// </summary>
        public class Digit : BindableBase
        {
            private bool _current;
            private string _value;

            public bool Current
            {
                get => _current;
                set => SetProperty(ref _current, value);
            }

            public string Value
            {
                get => _value;
                set => SetProperty(ref _value, value);
            }
        }

        #region Parameters

        /// <summary>
        /// Keys read from navigation parameters in OnInitializeAsync and OnNavigatedToAsync.
        /// </summary>
        public const string WorkflowParameter = "Workflow";
        public const string EmailParameter = "Email";
        public const string PasswordParameter = "Password";
        public const string GoBackParameter = "GoBack";

        #endregion

        #region Properties

        /// <summary>
        /// Sizes the Digits array, caps the length of Code, and defines when AllSet is true.
        /// </summary>
        private const int CodeLength = 6;

        private string _email;

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        private string _password;

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        /// <summary>
        /// _focused is set only by the focus commands and decides whether DistributeDigits
        /// highlights a cell.
        /// </summary>
        private bool _focused;
        private bool _isCompleteState;
        private bool _clearBtnVisible;
        private bool _pasteBtnActive;

        public bool ClearBtnVisible
        {
            get => _clearBtnVisible;
            set => SetProperty(ref _clearBtnVisible, value);
        }

        public bool PasteBtnActive
        {
            get => _pasteBtnActive;
            set => SetProperty(ref _pasteBtnActive, value);
        }

        private string _code;

        public string Code
        {
            get => _code;
            set
            {
                // Example: assigning "ab-12 3c9" cleans to "ab123c9", which is cut to "ab123c".
                // That differs from the stored text, so the setter assigns itself again. On that
                // pass cleaning changes nothing, so it reaches the else branch. The recursion
                // stops because cleaning an already cleaned value returns it unchanged.
                if (SetProperty(ref _code, value))
                {
                    var cleaned = RemoveSpecialCharacters(_code);
                    // The clear button follows the cleaned text, so input made only of symbols
                    // such as "--" hides it.
                    if(cleaned != string.Empty)
                    {
                        ClearBtnVisible = true;
                    }
                    else
                    {
                        ClearBtnVisible = false;
                    }
                    
                    if (cleaned.Length > CodeLength)
                    {
                        cleaned = cleaned.Substring(0, CodeLength);
                    }

                    if (!_code.Equals(cleaned))
                    {
                        Code = cleaned;
                    }
                    else
                    {
                        // Only the stable, cleaned value is spread into cells and announced. The
                        // outer call in the re-entrant case does nothing more after the nested
                        // assignment.
                        DistributeDigits();

                        // AllSet is computed from Code, so the view is notified by hand whenever
                        // Code settles.
                        RaisePropertyChanged(nameof(AllSet));
                    }
                }
            }
        }

        public WorkflowType _workflowType;

        public WorkflowType WorkflowType
        { 
            get => _workflowType;
            set => SetProperty(ref _workflowType, value);
        }

        public bool IsCompleteState
        {
            get => _isCompleteState;
            set => SetProperty(ref _isCompleteState, value);
        }

        public Digit[] Digits { get; }

        /// <summary>
        /// True exactly when the cleaned code has six characters. An empty code gives false.
        /// </summary>
        public bool AllSet => Code.Length == CodeLength;

        public ICommand ActivateAccountCommand { get; }
        public ICommand ResendActivationCodeCommand { get; }
        public ICommand PasteFromClipboardCommand { get; }
        public ICommand ClearValidationCodeCommand { get; }
        public ICommand CodeUnfocusedCommand { get; }
        public ICommand CodeFocusedCommand { get; }
        public ICommand AcceptCommand { get; }
        public ICommand CloseCommand { get; }

        #endregion

        #region Actions

        /// <summary>
        /// Keeps only ASCII letters, ASCII digits, '.' and '_', in their original order. For
        /// example, "a-b c_1" becomes "ab c_1" minus the space, that is "abc_1". Accented or other
        /// non-ASCII letters are dropped.
        /// </summary>
        static string RemoveSpecialCharacters(string str)
        {
            var sb = new StringBuilder();
            foreach (char c in str)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
        
        /// <summary>
        /// Example: with Code "ab1" and the field focused, the cells become "A", "B", "1", null,
        /// null, null, and cell 3 is current. With a full code the last cell (index 5) is current,
        /// since there is no next cell.
        /// </summary>
        private void DistributeDigits()
        {
            for (int i = 0; i < CodeLength; i++)
            {
                // Only the displayed cell is uppercased. Code itself keeps the case the user
                // entered.
                Digits[i].Value = i < Code.Length ? Code.Substring(i, 1).ToUpper() : null;
                Digits[i].Current = false;
            }

            if (_focused)
            {
                var index = Code.Length < CodeLength ? Code.Length : CodeLength - 1;
                Digits[index].Current = true;
            }
        }

        private Task OpenCodeSentPopup()
        {
            return Views.Popups.AlertCodeSentPage.Show(Email, PopupNavigationService);
        }

        #region IInitializeAsync

        /// <summary>
        /// Picks the send call by workflow: recovery and change password share one call, and any
        /// workflow not listed uses the activation call. Backup email returns a different status
        /// type, so its result is handled in a separate branch.
        /// </summary>
        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            WorkflowType = parameters.GetValue<WorkflowType>(WorkflowParameter);
            Email = parameters.GetValue<string>(EmailParameter);
            Password = parameters.GetValue<string>(PasswordParameter);

            // Because this defaults to Ok, a null result from a non-backup service falls into the
            // else branch, matches no case, and opens no popup.
            BackUpCodeStatusType backUpStatus = BackUpCodeStatusType.Ok;
            SendCodeStatusDTO sendCodeStatus;
            
            if(WorkflowType == WorkflowType.Recovery || WorkflowType == WorkflowType.ChangePassword)
            {
                sendCodeStatus = await AuthService.SendPasswordRecoveryCodeAsync(Email);
            }
            else if(WorkflowType == WorkflowType.DeleteAccount)
            {
                sendCodeStatus = await AuthService.SendAccountDeletionCodeAsync(Email);
            }
            else if(WorkflowType == WorkflowType.BackupEmail)
            {
                backUpStatus = await BackUpEmailService.SendActivationCodeAsync(Email);
                // A null sendCodeStatus is what routes the result to the backup status switch
                // below.
                sendCodeStatus = null;
            }
            else
            {
                sendCodeStatus = await AuthService.SendActivationCodeAsync(Email);
            }

            if (sendCodeStatus != null)
            {
                // Each listed status opens the same code-sent popup, awaited before the clipboard
                // check. Any other status continues without a popup.
                switch (sendCodeStatus.CodeStatus)
                {
                    case CodeStatusType.CodeActive:
                    case CodeStatusType.TimeAfterGenerationLessThanCoolDown:
                    case CodeStatusType.AlreadyRecovered:
                    case CodeStatusType.EmailNotConfirmed:
                    case CodeStatusType.AlreadyActivated:
                    case CodeStatusType.AccountIsDeleted:
                    {
                        await OpenCodeSentPopup();                            
                        break;
                    }
                }
            }
            else
            {
                switch (backUpStatus)
                {
                    case BackUpCodeStatusType.CodeActive:
                    case BackUpCodeStatusType.CodeIsNotExpired:
                    {
                        await OpenCodeSentPopup();
                        break;
                    }
                }
            }

            // Runs only after the send call and any popup finish, so the paste button state is set
            // once the screen is ready.
            SeeIfTextInClipboard();
        }

        #endregion

        /// <summary>
        /// When the GoBack key is present, this page pops itself as soon as it is shown.
        /// </summary>
        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {            
            if (parameters.ContainsKey(GoBackParameter))
            {
                await NavigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// Recomputes the cells so the highlight appears at the next free position when focus
        /// arrives and disappears on unfocus.
        /// </summary>
        private void OnCodeFocusedCommand()
        {
            _focused = true;
            DistributeDigits();
        }

        private void OnCodeUnfocusedCommand()
        {
            _focused = false;
            DistributeDigits();
        }

        private async Task ProcessIncorrectCode()
        {
            // The alert is awaited before clearing, so the entered digits stay on screen while the
            // message is shown.
            await this.DialogServices.DisplayAlertAsync(AppResources.ActivationCodePageInvalidCodeTitle, AppResources.ActivationCodePageInvalidCodeMessage, AppResources.StringOK);
            Code = string.Empty;
            ClearBtnVisible = false;
        }

        /// <summary>
        /// Works only after SeeIfTextInClipboard has enabled the button. The length test is on the
        /// raw text, so "12 345" passes it but the setter cleans it to "12345", leaving AllSet
        /// false.
        /// </summary>
        private async Task OnPasteFromClipboardCommand()
        {
            if(PasteBtnActive)
            {
                if (Clipboard.HasText)
                {
                    var text = await Clipboard.GetTextAsync();

                    if (text.Length == 6)
                    {
                        Code = text;
                        ClearBtnVisible = true;
                        DistributeDigits();
                    }
                }                
            }
        }

        private void OnClearValidationCodeCommand()
        {
            Code = string.Empty;
            ClearBtnVisible = false;
        }

        private async Task OnAcceptCommand()
        {
            try
            {
                // The absolute URI with a leading slash makes Prism replace the navigation stack
                // with the login page. Any exception is swallowed, so the command never fails into
                // the UI.
                AuthService.LogoutAndCleanToken();
                await NavigationService.NavigateAsync("/NavigationPage/LoginViewModel");
            }
            catch (Exception)
            {
                //Ignored
            }
        }

        private Task OnCloseCommand() => NavigationService.GoBackAsync();

        private void SeeIfTextInClipboard()
        {
            // Queued on the main thread and not awaited, so callers return before PasteBtnActive
            // and ClearBtnVisible are updated.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {                
                if (Clipboard.HasText)
                {
                    var text = await Clipboard.GetTextAsync();

                    // The null-conditional check treats a null clipboard text as not pasteable.
                    // The literal 6 matches CodeLength.
                    if (text?.Length == 6)
                    {
                        PasteBtnActive = true;
                    }
                    else
                    {
                        PasteBtnActive = false;
                    }
                }   
                else
                {
                    PasteBtnActive = false;
                }

                // Also resynchronizes the clear button with the current code, because this runs
                // again after resume.
                if (Code != string.Empty)
                {
                    ClearBtnVisible = true;
                }
                else
                {
                    ClearBtnVisible = false;
                }
            });
        }

        /// <summary>
        /// Both lifecycle callbacks recheck the clipboard, so the paste button reflects text copied
        /// while the app was in the background.
        /// </summary>
        public void OnResume()
        {
            SeeIfTextInClipboard();
        }

        public void OnSleep()
        {
            SeeIfTextInClipboard();
        }
        #endregion
    }
}
