// Stand-in for Prism.Forms' PrismApplicationBase and IPlatformInitializer (namespace Prism).
// Building the app builds the container, runs the platform's then the app's registrations, and
// calls OnInitialized; the view-model factory hands each view model a navigation service bound to
// its own page; resume/sleep are passed on to the current page and its view model.
using Prism.AppModel;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism
{
    /// <summary>Lets the platform head add its own registrations before the app's.</summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        private readonly IPlatformInitializer _platformInitializer;
        private IContainerExtension _containerExtension;

        protected PrismApplicationBase() : this(null) { }

        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            _platformInitializer = platformInitializer;
            ModalPopped += (sender, e) => PageUtilities.OnModalPoppedOutside(e.Modal);
            ConfigureViewModelLocator();
            Initialize();
            OnInitialized();
        }

        public static new PrismApplicationBase Current => (PrismApplicationBase)Application.Current;

        public IContainerProvider Container => _containerExtension;

        /// <summary>The app-level service: not bound to a page, it works on MainPage.</summary>
        protected INavigationService NavigationService { get; set; }

        protected virtual void ConfigureViewModelLocator()
        {
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, type) =>
            {
                if (view is Page page)
                    return _containerExtension.Resolve(type, (typeof(INavigationService), CreateNavigationService(page)));
                return _containerExtension.Resolve(type);
            });
        }

        protected virtual void Initialize()
        {
            _containerExtension = CreateContainerExtension();
            RegisterRequiredTypes(_containerExtension);
            _platformInitializer?.RegisterTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            NavigationService = _containerExtension.Resolve<INavigationService>();
        }

        protected abstract IContainerExtension CreateContainerExtension();

        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IContainerProvider>(_containerExtension);
            containerRegistry.RegisterInstance<IContainerExtension>(_containerExtension);
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
            containerRegistry.Register<INavigationService, PageNavigationService>();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        private INavigationService CreateNavigationService(Page page)
        {
            var navigationService = (PageNavigationService)_containerExtension.Resolve<INavigationService>();
            navigationService.Page = page;
            return navigationService;
        }

        protected override void OnResume()
        {
            PageUtilities.InvokeViewAndViewModelAction<IApplicationLifecycleAware>(PageUtilities.GetCurrentPage(), x => x.OnResume());
        }

        protected override void OnSleep()
        {
            PageUtilities.InvokeViewAndViewModelAction<IApplicationLifecycleAware>(PageUtilities.GetCurrentPage(), x => x.OnSleep());
        }
    }
}
