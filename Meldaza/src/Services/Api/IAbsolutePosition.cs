/*
 * Contract that returns a Xamarin.Forms element's horizontal position as a double.
 */
using Xamarin.Forms;

namespace Meldaza.Services.Api
{
    public interface IAbsolutePosition
    {
        double GetXAbsolutePosition(VisualElement view);
    }
}
