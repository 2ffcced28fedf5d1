/*
 * Backs a screen shown after the profile is completed; its only command, CloseCommand, returns to
 * the previous page through the Prism navigation service.
 */
using Prism.Navigation;
using Meldaza.Helpers;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Meldaza.ViewModels
{
    public class ProfileCompletedViewModel : ViewModelBase
    {
        public const string ProfileComplete = "Completed";

        public ProfileCompletedViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            CloseCommand = new XCommand(OnCloseCommand);
        }

        public ICommand CloseCommand { get; }

        private Task OnCloseCommand()
        {
            return NavigationService.GoBackAsync();
        }
    }
}
