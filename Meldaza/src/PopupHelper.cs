/*
 * Fixes PopupHelper's type argument to bool and passes the popup navigation to its constructor.
 */
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;

namespace Meldaza
{
    public class PopupHelper : PopupHelper<bool>
    {
        public PopupHelper(IPopupNavigation navigation) : base(navigation)
        {
        }
    }
}
