/*
 * Backs a web view screen: the URL arrives as a navigation parameter on initialization. Two
 * commands raised by the view toggle IsNavigating so the page can show that loading is in
 * progress.
 */
using Prism.Navigation;
using Meldaza.Helpers;
using System.Windows.Input;

namespace Meldaza.ViewModels
{
    public class NotificationCenterWebViewViewModel : ViewModelBase
    {
        /// <summary>
        /// Key that callers use to pass the URL string into this screen.
        /// </summary>
        public const string UrlParameter = "UrlParameter";

        public NotificationCenterWebViewViewModel(INavigationService navigationService)
           : base(navigationService)
        {
            NavigatingCommand = new XCommand(OnNavigatingCommand);
            NavigatedCommand = new XCommand(OnNavigatedCommand);
        }

        public ICommand NavigatingCommand { get; }

        public ICommand NavigatedCommand { get; }

        protected override void OnInitialize(INavigationParameters parameters)
        {
            Url = parameters.GetValue<string>(UrlParameter);
        }

        private string _url;
        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        private bool _isNavigating;
        public bool IsNavigating
        {
            get => _isNavigating;
            set => SetProperty(ref _isNavigating, value);
        }

        /// <summary>
        /// Set when the web view starts loading a page. NavigatedCommand clears it when loading
        /// ends.
        /// </summary>
        private void OnNavigatingCommand()
        {
            IsNavigating = true;
        }

        private void OnNavigatedCommand()
        {
            IsNavigating = false;
        }
    }
}
