// Stand-in for Prism's container abstraction (namespace Prism.Ioc): resolving, registering, and
// registering pages for navigation by key.
using Prism.Mvvm;
using Prism.Navigation;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);

        /// <summary>Resolves with the given instances used for constructor parameters of their type.</summary>
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry Register(Type from, Type to);
        bool IsRegistered(Type type);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry { }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance) =>
            registry.RegisterInstance(typeof(T), instance);

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry) =>
            registry.RegisterSingleton(typeof(T), typeof(T));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
            registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
            registry.Register(typeof(TFrom), typeof(TTo));

        /// <summary>Makes the page reachable under the key (its type name by default); its view model comes from the locator.</summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
            where TView : Xamarin.Forms.Page
        {
            RegisterForNavigation(registry, typeof(TView), null, name);
        }

        /// <summary>Makes the page reachable under the key (the page's type name by default) with this view model.</summary>
        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null)
            where TView : Xamarin.Forms.Page
        {
            RegisterForNavigation(registry, typeof(TView), typeof(TViewModel), name);
        }

        private static void RegisterForNavigation(IContainerRegistry registry, Type viewType, Type viewModelType, string name)
        {
            registry.Register(viewType, viewType);
            PageNavigationRegistry.Register(string.IsNullOrEmpty(name) ? viewType.Name : name, viewType, viewModelType);
            if (viewModelType != null)
                ViewModelLocationProvider.Register(viewType.ToString(), viewModelType);
        }
    }
}
