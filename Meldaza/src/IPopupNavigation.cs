/*
 * Contract to push, pop or remove Rg.Plugins.Popup pages, awaited and animated unless animate is
 * false.
 */
using Rg.Plugins.Popup.Pages;
using System.Threading.Tasks;

namespace Meldaza
{
    public interface IPopupNavigation
    {
        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}
