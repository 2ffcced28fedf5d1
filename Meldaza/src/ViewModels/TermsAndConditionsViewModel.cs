/*
 * Shows the terms-and-conditions page and holds the user's consent choices. On initialization it
 * copies whichever of the email, provider, Rgdp date and password parameters were passed. It then
 * loads an embedded HTML document for the stored language, injects a style block and rewrites
 * root-relative links, and exposes the result as Content. Accepting goes through ValidateRGDP or
 * ActivateAccount depending on Email. Declining asks for confirmation and then returns to the
 * login page.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Meldaza.Helpers;
using Prism.Common;
using Prism.Navigation;
using Meldaza.Resx;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System;

namespace Meldaza.ViewModels
{
    public partial class TermsAndConditionsViewModel : ViewModelBase
    {
        public const string EmailParameter = "Email";
        public const string PasswordParameter = "Password";
        public const string ReadOnlyParameter = "ReadOnly";
        public const string ProviderParameter = "Provider";
        public const string RgdpDateParameter = "RgdpDate";

        /// <summary>
        /// {0} is replaced by the language code read from secure storage, or by DefaultCulture when
        /// none is stored.
        /// </summary>
        private const string TermsAndConditionResourcePattern = "Meldaza.TermsAndConditions.TermsAndConditions_{0}.html";
        private const string DefaultCulture = "en";

        private string _email;
        private string _password;
        private bool _readOnly;
        private string _content;
        private string _provider;
        private string _rgdpDate;
        private bool _termsAndConditionsAccepted;
        private bool _compatibleProductsAccepted;
        private bool _recievingInformationAccepted;

        protected override bool CanCancelSynchronization => false;

        protected override bool SynchronizationRequired => false;

        public TermsAndConditionsViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            ActivateAccountCommand = new XCommand(OnActivateAccountCommand);
            DeclineCommand = new XCommand(OnDeclineCommand);
        }

        protected override async Task OnInitializeAsync(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(EmailParameter))
                Email = parameters.GetValue<string>(EmailParameter);

            if (parameters.ContainsKey(ProviderParameter))
                Provider = parameters.GetValue<string>(ProviderParameter);

            if (parameters.ContainsKey(RgdpDateParameter))
                RgdpDate = parameters.GetValue<string>(RgdpDateParameter);

            if (parameters.ContainsKey(PasswordParameter))
                Password = parameters.GetValue<string>(PasswordParameter);

            // Only the key's presence matters, so a passed value of false still makes the page
            // read-only.
            if (parameters.ContainsKey(ReadOnlyParameter))
                ReadOnly = true;

            // A null language falls back to DefaultCulture in the first lookup. A language with no
            // embedded file falls back to it in the second lookup.
            var culture = await MobilePlatformHandler.GetLanguageFromSecureStorage();
            // With culture "fr" the name becomes
            // "Meldaza.TermsAndConditions.TermsAndConditions_fr.html".
            var stream = typeof(TermsAndConditionsPage).GetTypeInfo().Assembly.GetManifestResourceStream(string.Format(TermsAndConditionResourcePattern, culture ?? DefaultCulture));
            // For a stored language "de" with no matching resource, the first lookup returns null
            // and the English file is tried. If that is also missing, html stays empty and Content
            // is left unchanged.
            if (stream == null)
                stream = typeof(TermsAndConditionsPage).GetTypeInfo().Assembly.GetManifestResourceStream(string.Format(TermsAndConditionResourcePattern, DefaultCulture));

            var html = string.Empty;
            if (stream != null)
            {
                using (var reader = new StreamReader(stream))
                    html = reader.ReadToEnd();
                var headTagIndex = html.IndexOf("<head>");
                // If the document has no "<head>" tag, neither the style nor the link rewrite is
                // applied, and Content keeps its previous value.
                if (headTagIndex != -1)
                {
                    var styleContent =
                        "<style type=\"text/css\">\n" +
                        "                            @font-face {\n" +
                        "                                font-family: MyFont;\n" +
                        "                                src: url('AxiformaRegular.otf')\n" +
                        "                            }\n" +
                        "                            body {\n" +
                        "                                font-family: MyFont;\n" +
                        "                                background-color: #FAFAFA;\n" +
                        "                            }\n" +
                        "                        </style>";
                    // 6 is the length of "<head>", so the style block lands directly after the
                    // opening tag.
                    html = html.Insert(headTagIndex + 6, styleContent);
                    // Every href starting with "/" becomes an absolute address on a fixed host, so
                    // links in the HTML string do not depend on a base path.
                    html = Regex.Replace(html, "href=\"/", @"href=""https://app.notebook-cloud.example/");
                    // Content is assigned only in this branch, after both the style injection and
                    // the link rewrite.
                    Content = html;
                }
            }
        }

        public string Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }

        public bool ReadOnly
        {
            get => _readOnly;
            set => SetProperty(ref _readOnly, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value, EmailParameter);
        }

        public string Provider
        {
            get => _provider;
            set => SetProperty(ref _provider, value, ProviderParameter);
        }

        public string RgdpDate
        {
            get => _rgdpDate;
            set => SetProperty(ref _rgdpDate, value, RgdpDateParameter);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value, PasswordParameter);
        }

        /// <summary>
        /// ActivateAccountCommand does nothing until this flag is true, whatever the other two
        /// consent flags hold.
        /// </summary>
        public bool TermsAndConditionsAccepted
        {
            get => _termsAndConditionsAccepted;
            set => SetProperty(ref _termsAndConditionsAccepted, value);
        }


        public bool CompatibleProductsAccepted
        {
            get => _compatibleProductsAccepted;
            set => SetProperty(ref _compatibleProductsAccepted, value);
        }

        public bool RecievingInformationAccepted
        {
            get => _recievingInformationAccepted;
            set => SetProperty(ref _recievingInformationAccepted, value);
        }

        public ICommand ActivateAccountCommand { get; }
        public ICommand DeclineCommand { get; }

        async Task OnActivateAccountCommand()
        {
            // The command returns silently without feedback when the terms are not accepted.
            if (!TermsAndConditionsAccepted)
                return;

            // A null or empty Email selects ValidateRGDP; any other value selects ActivateAccount.
            // The choice rests on Email alone, not on Provider or Password.
            if (String.IsNullOrEmpty(Email))
            {
                await ValidateRGDP();
            }
            else
            {
                await ActivateAccount();
            }
        }

        async Task OnDeclineCommand()
        {
            // The first four arguments are the title, the description, the accept button label and
            // the cancel button label, all taken from localized resources.
            var result = await DialogServices.DisplayConfirmationAlertAsync(AppResources.TermsAndConditionsPageConfirmTermsDeclinePopupTitle
                , AppResources.TermsAndConditionsPageConfirmTermsDeclinePopupDescription
                , AppResources.StringAccept
                , AppResources.TermsAndConditionsPageConfirmTermsDeclineCancelButton
                , null
                , false);

            // Only the accept choice navigates. The "../" prefix removes this page from the
            // navigation stack before LoginViewModel is shown. Cancelling leaves the page and its
            // consent state as they are.
            if (result)
                await NavigationService.NavigateAsync("../LoginViewModel");
        }
    }
}
