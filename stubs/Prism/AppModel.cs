// Stand-in for Prism.AppModel: the page and application lifecycle calls Prism passes to a page and
// its view model (Appearing/Disappearing of the page; resume/sleep of the app on the current page).
namespace Prism.AppModel
{
    public interface IPageLifecycleAware
    {
        void OnAppearing();
        void OnDisappearing();
    }

    public interface IApplicationLifecycleAware
    {
        void OnResume();
        void OnSleep();
    }
}
