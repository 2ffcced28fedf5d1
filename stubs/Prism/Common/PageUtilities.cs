// Stand-in for Prism.Common's page helpers (internal here): which page is current, the calls on a
// page and its view model, destroying pages, and the back navigation not made by the navigation
// service (the device's back button pops a NavigationPage or a modal page).
using Prism.AppModel;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Common
{
    internal static class PageUtilities
    {
        /// <summary>Pages the navigation service is removing itself; their Popped events are not back navigations.</summary>
        private static readonly HashSet<Page> _poppedByService = new HashSet<Page>();

        public static void MarkPoppedByService(Page page)
        {
            lock (_poppedByService)
                _poppedByService.Add(page);
        }

        private static bool WasPoppedByService(Page page)
        {
            lock (_poppedByService)
                return _poppedByService.Remove(page);
        }

        /// <summary>The page and its view model, when each is a T.</summary>
        public static void InvokeViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT)
                action(viewAsT);
            if (view is BindableObject bindable && bindable.BindingContext is T viewModelAsT && !ReferenceEquals(bindable.BindingContext, view))
                action(viewModelAsT);
        }

        public static async Task OnInitializedAsync(Page page, INavigationParameters parameters)
        {
            InvokeViewAndViewModelAction<IInitialize>(page, x => x.Initialize(parameters));
            foreach (var target in new object[] { page, page.BindingContext }.Distinct())
            {
                if (target is IInitializeAsync initializeAsync)
                    await initializeAsync.InitializeAsync(parameters);
            }
        }

        public static void OnNavigatedFrom(Page page, INavigationParameters parameters)
        {
            if (page != null)
                InvokeViewAndViewModelAction<INavigatedAware>(GetTarget(page), x => x.OnNavigatedFrom(parameters));
        }

        public static void OnNavigatedTo(Page page, INavigationParameters parameters)
        {
            if (page != null)
                InvokeViewAndViewModelAction<INavigatedAware>(GetTarget(page), x => x.OnNavigatedTo(parameters));
        }

        /// <summary>The page shown inside a NavigationPage (its top page), else the page itself.</summary>
        public static Page GetTarget(Page page) => page is NavigationPage navigationPage && navigationPage.CurrentPage != null
            ? GetTarget(navigationPage.CurrentPage)
            : page;

        /// <summary>What is shown: the top modal page, else MainPage, looking inside NavigationPages.</summary>
        public static Page GetCurrentPage()
        {
            var mainPage = Application.Current?.MainPage;
            if (mainPage == null)
                return null;
            var modalStack = mainPage.Navigation.ModalStack;
            return GetTarget(modalStack.Count > 0 ? modalStack[modalStack.Count - 1] : mainPage);
        }

        /// <summary>Destroy() on the page and its view model; a NavigationPage destroys its pages first, top one first.</summary>
        public static void DestroyPage(Page page)
        {
            if (page == null)
                return;
            if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Navigation.NavigationStack.Reverse().ToList())
                    DestroyPage(child);
            }
            InvokeViewAndViewModelAction<IDestructible>(page, x => x.Destroy());
        }

        /// <summary>Every page created by navigation passes its Appearing/Disappearing to IPageLifecycleAware, and a NavigationPage reports back navigations.</summary>
        public static void AttachLifecycle(Page page)
        {
            page.Appearing += (sender, e) => InvokeViewAndViewModelAction<IPageLifecycleAware>(sender, x => x.OnAppearing());
            page.Disappearing += (sender, e) => InvokeViewAndViewModelAction<IPageLifecycleAware>(sender, x => x.OnDisappearing());
            if (page is NavigationPage navigationPage)
                navigationPage.Popped += (sender, e) => OnPoppedOutside(e.Page, navigationPage.CurrentPage);
        }

        public static void OnModalPoppedOutside(Page modal)
        {
            OnPoppedOutside(modal, GetCurrentPage());
        }

        private static void OnPoppedOutside(Page popped, Page revealed)
        {
            if (WasPoppedByService(popped))
                return;
            var parameters = new NavigationParameters { NavigationMode = NavigationMode.Back };
            OnNavigatedFrom(popped, parameters);
            OnNavigatedTo(revealed, parameters);
            DestroyPage(popped);
        }
    }
}
