using System.Threading.Tasks;
using Meldaza.Helpers;
using Meldaza.Resx;

namespace Meldaza.Views.Popups
{
    /// <summary>
    /// The alert telling that a code was sent to the address (the app's alert popup with the
    /// "code sent" text). It returns once shown: the code page opens it while its loader is up.
    /// </summary>
    public static class AlertCodeSentPage
    {
        public static Task Show(string email, IPopupNavigation navigation)
        {
            AlertPopupPage.ShowAlert(navigation, string.Format(AppResources.AlertCodeSentPageCodeSent, email),
                AppResources.AlertCodeSentPageModalText, AppResources.AlertCodeSentPageGotItButtonText).Forget();
            return Task.CompletedTask;
        }
    }
}
