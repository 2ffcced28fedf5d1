// Stand-in for Prism.Forms' PageNavigationService: navigation by key on Forms' own page stacks
// (Application.MainPage, NavigationPage, the modal stack). "/A/B" replaces MainPage and destroys
// every old page; "X" pushes on the page's NavigationPage (modally when asked, or when there is
// none); "NavigationPage/X" opens a NavigationPage holding X modally; "../X" replaces the current
// page; "../../" goes back two pages. Forward: Initialize, InitializeAsync, the change, then
// OnNavigatedFrom (old) and OnNavigatedTo (new) with mode New. Back: the pop, OnNavigatedFrom
// (popped), OnNavigatedTo (revealed) with the same parameters and mode Back, then Destroy.
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public class PageNavigationService : INavigationService
    {
        private const string NavigationPageKey = nameof(Xamarin.Forms.NavigationPage);

        private readonly IContainerProvider _container;

        public PageNavigationService(IContainerProvider container)
        {
            _container = container;
        }

        /// <summary>The page of the view model this service was given to; null for the app's own service (it works on MainPage).</summary>
        public Page Page { get; set; }

        private Page CurrentPage => Page ?? Application.Current.MainPage;

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null, null, true);

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => GoBackAsync(parameters, null, true);

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated) =>
            Run(() => GoBack(PageUtilities.GetTarget(CurrentPage), BackParameters(parameters), useModalNavigation, animated));

        public Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters) =>
            Run(() => GoBackToRoot(BackParameters(parameters)));

        public Task<INavigationResult> NavigateAsync(Uri uri) => NavigateAsync(uri, null, null, true);

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters) => NavigateAsync(uri, parameters, null, true);

        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters, bool? useModalNavigation, bool animated) =>
            NavigateAsync(uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString, parameters, useModalNavigation, animated);

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null, null, true);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) => NavigateAsync(name, parameters, null, true);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated) =>
            Run(() => Navigate(name, parameters, useModalNavigation, animated));

        /// <summary>
        /// Nothing here asks IConfirmNavigation or IConfirmNavigationAsync first, whereas Prism's
        /// service does and gives a failed result when the view model declines.
        /// </summary>
        private static async Task<INavigationResult> Run(Func<Task> navigation)
        {
            try
            {
                await navigation();
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Success = false, Exception = e };
            }
        }

        /// <summary>The caller's own instance (so the page revealed sees what the popped one added), with mode Back.</summary>
        private static NavigationParameters BackParameters(INavigationParameters parameters)
        {
            var backParameters = parameters as NavigationParameters ?? Copy(parameters);
            backParameters.NavigationMode = NavigationMode.Back;
            return backParameters;
        }

        private static NavigationParameters Copy(INavigationParameters parameters)
        {
            var copy = new NavigationParameters();
            if (parameters is IEnumerable<KeyValuePair<string, object>> entries)
            {
                foreach (var entry in entries)
                    copy.Add(entry.Key, entry.Value);
            }
            return copy;
        }

        private async Task Navigate(string path, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
            var forwardParameters = Copy(parameters);
            forwardParameters.NavigationMode = NavigationMode.New;

            if (path.StartsWith("/") || CurrentPage == null)
            {
                await NavigateAbsolute(segments, forwardParameters, animated);
                return;
            }

            var up = segments.TakeWhile(s => s == "..").Count();
            segments.RemoveRange(0, up);
            var current = PageUtilities.GetTarget(CurrentPage);

            if (segments.Count == 0)
            {
                if (up == 0)
                    throw new ArgumentException($"Nothing to navigate to in '{path}'.", nameof(path));
                RemovePagesBelow(current, up - 1);
                await GoBack(current, BackParameters(parameters), false, animated);
                return;
            }

            if (up > 0 && !(current.Parent is NavigationPage))
                throw new InvalidOperationException($"'{path}' needs the current page to be in a NavigationPage.");

            while (segments.Count > 0)
            {
                var (next, shown) = await CreateAndInitialize(segments, forwardParameters);
                await Push(current, next, up > 0 ? false : useModalNavigation, animated);
                PageUtilities.OnNavigatedFrom(current, forwardParameters);
                PageUtilities.OnNavigatedTo(shown, forwardParameters);
                if (up > 0)
                {
                    RemovePagesBelow(shown, up);
                    up = 0;
                }
                current = shown;
            }
        }

        /// <summary>Builds MainPage anew from the segments, then destroys every page it replaces (modal pages too).</summary>
        private async Task NavigateAbsolute(List<string> segments, NavigationParameters parameters, bool animated)
        {
            if (segments.Count == 0)
                throw new ArgumentException("Nothing to navigate to.");

            var (root, shown) = await CreateAndInitialize(segments, parameters);
            while (segments.Count > 0)
            {
                var (next, nextShown) = await CreateAndInitialize(segments, parameters);
                await Push(shown, next, null, false);
                PageUtilities.OnNavigatedTo(shown, parameters);
                shown = nextShown;
            }

            var application = Application.Current;
            var oldPages = new List<Page>();
            if (application.MainPage != null)
            {
                var navigation = application.MainPage.Navigation;
                while (navigation.ModalStack.Count > 0)
                {
                    var modal = navigation.ModalStack[navigation.ModalStack.Count - 1];
                    PageUtilities.MarkPoppedByService(modal);
                    oldPages.Add(modal);
                    await navigation.PopModalAsync(false);
                }
                oldPages.Add(application.MainPage);
            }

            application.MainPage = root;
            PageUtilities.OnNavigatedTo(shown, parameters);
            foreach (var oldPage in oldPages)
                PageUtilities.DestroyPage(oldPage);
        }

        /// <summary>
        /// Takes the next segment (a NavigationPage takes the one after it as its root) and builds
        /// its page(s), initialized. Returns the page to place and the page it shows.
        /// </summary>
        private async Task<(Page Page, Page Shown)> CreateAndInitialize(List<string> segments, NavigationParameters parameters)
        {
            var key = segments[0];
            segments.RemoveAt(0);
            var page = CreatePage(key);
            if (!(page is NavigationPage navigationPage) || segments.Count == 0)
            {
                await PageUtilities.OnInitializedAsync(page, parameters);
                return (page, page);
            }

            var (root, shown) = await CreateAndInitialize(segments, parameters);
            await navigationPage.PushAsync(root, false);
            return (navigationPage, shown);
        }

        private Page CreatePage(string key)
        {
            if (!PageNavigationRegistry.TryGet(key, out var pageType, out var viewModelType))
                throw new KeyNotFoundException($"No page is registered for navigation under the key '{key}'.");

            var page = (Page)_container.Resolve(pageType);
            if (viewModelType != null)
                page.BindingContext = ViewModelLocationProvider.CreateViewModel(page, viewModelType);
            else if (ViewModelLocator.GetAutowireViewModel(page) != false)
                ViewModelLocationProvider.AutoWireViewModelChanged(page, (view, viewModel) => ((Page)view).BindingContext = viewModel);
            PageUtilities.AttachLifecycle(page);
            return page;
        }

        /// <summary>Onto the current page's NavigationPage, or modally (when asked, for a NavigationPage, or with no NavigationPage).</summary>
        private static async Task Push(Page current, Page next, bool? useModalNavigation, bool animated)
        {
            var navigationPage = current as NavigationPage ?? current.Parent as NavigationPage;
            var modal = next is NavigationPage || navigationPage == null || useModalNavigation == true;
            if (modal)
                await Application.Current.MainPage.Navigation.PushModalAsync(next, animated);
            else
                await navigationPage.PushAsync(next, animated);
        }

        /// <summary>Removes and destroys the given number of pages right below the page in its NavigationPage.</summary>
        private static void RemovePagesBelow(Page page, int count)
        {
            if (count == 0)
                return;
            var navigationPage = page.Parent as NavigationPage
                ?? throw new InvalidOperationException("Removing pages needs a NavigationPage.");
            var stack = navigationPage.Navigation.NavigationStack.ToList();
            var index = stack.IndexOf(page);
            if (index - count < 0)
                throw new InvalidOperationException("There are not that many pages to go back over.");
            for (int i = index - 1; i >= index - count; i--)
            {
                navigationPage.Navigation.RemovePage(stack[i]);
                PageUtilities.DestroyPage(stack[i]);
            }
        }

        /// <summary>
        /// Pops the page: from its NavigationPage when it is not that page's root, else the modal
        /// page holding it. Fails when it is the root of MainPage.
        /// </summary>
        private static async Task GoBack(Page page, NavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            var navigationPage = page.Parent as NavigationPage;
            var modal = useModalNavigation ?? (navigationPage == null || navigationPage.Navigation.NavigationStack.Count <= 1);
            var navigation = Application.Current.MainPage.Navigation;
            Page popped;
            Page revealed;

            if (modal)
            {
                popped = navigationPage ?? page;
                if (navigation.ModalStack.Count == 0 || navigation.ModalStack[navigation.ModalStack.Count - 1] != popped)
                    throw new InvalidOperationException("The page cannot go back: it is the root of MainPage, or not the top modal page.");
                PageUtilities.MarkPoppedByService(popped);
                await navigation.PopModalAsync(animated);
                revealed = PageUtilities.GetCurrentPage();
            }
            else
            {
                if (navigationPage == null || navigationPage.CurrentPage != page || navigationPage.Navigation.NavigationStack.Count <= 1)
                    throw new InvalidOperationException("The page cannot go back: it is not above another page in its NavigationPage.");
                popped = page;
                PageUtilities.MarkPoppedByService(popped);
                await navigationPage.PopAsync(animated);
                revealed = navigationPage.CurrentPage;
            }

            PageUtilities.OnNavigatedFrom(page, parameters);
            PageUtilities.OnNavigatedTo(revealed, parameters);
            PageUtilities.DestroyPage(popped);
        }

        private async Task GoBackToRoot(NavigationParameters parameters)
        {
            var page = PageUtilities.GetTarget(CurrentPage);
            var navigationPage = page.Parent as NavigationPage
                ?? throw new InvalidOperationException("Going back to the root needs a NavigationPage.");
            var removed = navigationPage.Navigation.NavigationStack.Skip(1).Reverse().ToList();
            await navigationPage.PopToRootAsync(false);
            PageUtilities.OnNavigatedFrom(page, parameters);
            PageUtilities.OnNavigatedTo(navigationPage.RootPage, parameters);
            foreach (var removedPage in removed)
                PageUtilities.DestroyPage(removedPage);
        }
    }
}
