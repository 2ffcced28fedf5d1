// Stand-in for Prism's registry of navigation keys: each key names a page type and, optionally,
// the view model that page gets when navigated to under that key.
namespace Prism.Navigation
{
    internal static class PageNavigationRegistry
    {
        private static readonly Dictionary<string, (Type PageType, Type ViewModelType)> _registrations =
            new Dictionary<string, (Type, Type)>();

        public static void Register(string name, Type pageType, Type viewModelType)
        {
            lock (_registrations)
                _registrations[name] = (pageType, viewModelType);
        }

        public static bool TryGet(string name, out Type pageType, out Type viewModelType)
        {
            lock (_registrations)
            {
                var found = _registrations.TryGetValue(name, out var registration);
                (pageType, viewModelType) = registration;
                return found;
            }
        }
    }
}
