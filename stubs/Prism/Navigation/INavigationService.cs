// Stand-in for Prism.Navigation's contracts: the navigation service, its result, the navigation
// modes, and the calls Prism makes on a page and its view model while navigating.
namespace Prism.Navigation
{
    public interface INavigationService
    {
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation, bool animated);
        Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters);
        Task<INavigationResult> NavigateAsync(Uri uri);
        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters);
        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters, bool? useModalNavigation, bool animated);
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated);
    }

    public interface INavigationResult
    {
        bool Success { get; }

        /// <summary>Why the navigation failed; null on success.</summary>
        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }

        public Exception Exception { get; set; }
    }

    /// <summary>
    /// Only Back and New here; Prism's NavigationMode also has Forward and Refresh.
    /// </summary>
    public enum NavigationMode
    {
        Back,
        New
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface IInitializeAsync
    {
        Task InitializeAsync(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    /// <summary>The forms with defaults and with (key, value) pairs.</summary>
    public static class INavigationServiceExtensions
    {
        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name,
            INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true) =>
            navigationService.NavigateAsync(name, parameters, useModalNavigation, animated);

        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, Uri uri,
            INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true) =>
            navigationService.NavigateAsync(uri, parameters, useModalNavigation, animated);

        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name,
            params (string Key, object Value)[] parameters) =>
            navigationService.NavigateAsync(name, ToParameters(parameters));

        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, Uri uri,
            params (string Key, object Value)[] parameters) =>
            navigationService.NavigateAsync(uri, ToParameters(parameters));

        public static Task<INavigationResult> GoBackAsync(this INavigationService navigationService,
            params (string Key, object Value)[] parameters) =>
            navigationService.GoBackAsync(ToParameters(parameters));

        private static INavigationParameters ToParameters((string Key, object Value)[] parameters)
        {
            var navigationParameters = new NavigationParameters();
            foreach (var (key, value) in parameters)
                navigationParameters.Add(key, value);
            return navigationParameters;
        }
    }
}
