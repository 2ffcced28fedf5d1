using System.Threading.Tasks;
using Meldaza.Resx;

namespace Meldaza.Views.Popups
{
    /// <summary>
    /// The alert telling that a code was sent to the address (the app's alert popup with the
    /// "code sent" text).
    /// </summary>
    public static class AlertCodeSentPage
    {
        public static Task Show(string email, IPopupNavigation navigation)
        {
            return AlertPopupPage.ShowAlert(navigation, string.Format(AppResources.AlertCodeSentPageCodeSent, email),
                AppResources.AlertCodeSentPageModalText, AppResources.AlertCodeSentPageGotItButtonText);
        }
    }
}
