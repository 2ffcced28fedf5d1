/*
 * Starts the Prism application and decides its first page. OnInitialized configures shared
 * helpers, starts crash reporting, shows a placeholder page, registers services in two stages,
 * applies the stored UI language and then navigates to the main or the login view model. The
 * shared IOC container service resolved from the Prism container exposes a platform container, and
 * the handler, auth, notification and analytics services all come from it. Logout, resume and
 * new-scan notification reuse that container to check readiness, and they report through the event
 * aggregator or navigation. The view-model locator is replaced with a naming rule that maps each
 * view type to a view-model type.
 */
using System;
using Prism;
using Prism.Ioc;
using Prism.DryIoc;
using Prism.Events;
using Prism.Navigation;
using DryIoc;
using Meldaza.ViewModels;
using Meldaza.Views;
using Meldaza.Resx;
using Meldaza.Services.Handlers;
using Xamarin.Forms;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using Meldaza.Services;
using onesignal_shared.Domain.Services;
using mobile_handler.Domain.Services.Handlers;
using Xamarin.Essentials;
using mobile_handler.Domain.Platform.Handlers;
using main_shared.Domain.Services;
using main_shared.ModelsDTO.MainSync;
using sync_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Syncfusion.Licensing;
using Meldaza.Util;
using mixpanel_shared.Domain.Services;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;


namespace Meldaza
{
    // [XamlFilePathAttribute("App.xaml")] is generated from App.xaml
    public partial class App : PrismApplication
    {
        /* 
         * The Xamarin Forms XAML Previewer in Visual Studio uses System.Activator.CreateInstance.
         * This imposes a limitation in which the App class must have a default constructor. 
         * App(IPlatformInitializer initializer = null) cannot be handled by the Activator.
         */
        public App() : this(null) 
        {
            // The parameterless constructor chains to the other one with a null initializer, and
            // InitializeComponent is called again inside OnInitialized.
            InitializeComponent();
        }

        public App(IPlatformInitializer initializer) : base(initializer) { }

        /// <summary>
        /// Because this is async void, nothing waits for it. Work after the first await finishes
        /// later, and exceptions raised there reach no caller.
        /// </summary>
        protected override async void OnInitialized()
        {
            // Setup license Syncfusion
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            InitializeComponent();

            BlockingBase.Configure(Container);

            AppCenter.Start("ios=YOUR_IOS_APP_SECRET;android=YOUR_ANDROID_APP_SECRET;",
                   typeof(Crashes));
            // Crash reporting is enabled on a thread-pool task that is not awaited, so startup
            // goes on without waiting for it.
            var enabled = Task.Run(async () =>
            {
                await Crashes.SetEnabledAsync(true);
            });

            Resources["DefaultStringResources"] = new Resx.AppResources();
            DependencyService.Get<IOrientationLockService>().LockOrientation(OrientationLock.Portrait);

            var iocContainer = Container.Resolve<ISharedIOCContainerService>();

            // Resolve handlers
            iocContainer.PlatformContainer.Resolve<IAppFormsViewHandler>();
            // Both handlers are resolved here, before any service registration, and the results
            // are discarded. They are resolved again further down.
            iocContainer.PlatformContainer.Resolve<IMobilePlatformHandler>();

            // Init app
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // The placeholder page is set on the main thread so there is a root page until one
                // of the navigations below replaces it.
                MainPage = new FakeSplashPage();
            });

            var isConnected = false;

            // The pre-authentication registration is awaited first. The second call then returns
            // whether an authenticated session could be set up, and that result picks the start
            // page.
            await iocContainer.RegisterServicesBeforeAuthentification();
            isConnected = await iocContainer.RegisterServicesIfAuthentificated();

            ((AppFormsViewHandler)iocContainer.PlatformContainer.Resolve<IAppFormsViewHandler>())?
                .Initialize(Container.Resolve<IModelChangeNotifier>(), Container.Resolve<IDialogServices>());


            // Runs only after both registration stages, so the container it receives already holds
            // the authenticated services when a session exists.
            ImageControl.Configure(iocContainer);

            var mobilePlatformHandler = iocContainer.PlatformContainer.Resolve<IMobilePlatformHandler>();

            // Get First Luancth Date
            var fistLaunchDate = await mobilePlatformHandler.GetFirstLaunchDate();

            // Check for just installed app
            var refDate = DateTime.Parse("01/01/2000", System.Globalization.CultureInfo.InvariantCulture);
            // The first-launch date is rewritten when the stored value equals the fixed reference
            // date or when this is the first launch ever; otherwise the stored date is kept.
            if (fistLaunchDate == refDate || VersionTracking.IsFirstLaunchEver)
            {
                await mobilePlatformHandler.SetFirstLaunchDate();
            }

            // This stays false on connected starts. It is only read when building the login
            // navigation parameter.
            var oldFileDeleted = false;
            // The stored language is applied first, signed in or not (the account options save
            // the one picked for the next start).
            var language = await mobilePlatformHandler.GetLanguageFromSecureStorage();
            LanguageHelper.SetAppUILanguage(language);
            if (!isConnected)
            {
                // If nothing was stored, the language the helper now reports is saved so later
                // starts read it back.
                if (string.IsNullOrEmpty(language))
                {
                    // Reads the language back from the helper after SetAppUILanguage, so whatever
                    // default the helper chose for an empty value is what gets stored.
                    await mobilePlatformHandler.SetLanguageToSecureStorage(LanguageHelper.GetAppUILanguage());
                }

                // The deletion result later decides the MigartionOldPopUp parameter passed to the
                // login page.
                oldFileDeleted = await mobilePlatformHandler.OldFileDeletion();
                var notificationService = iocContainer.PlatformContainer.Resolve<IOneSignalService>();
                // The push service language is set only when not connected.
                notificationService.SetLanguage(LanguageHelper.GetAppUILanguage());
            }

            var isReady = iocContainer.PlatformContainer.Resolve<ISharedAuthService>();
            var mixpanel = iocContainer.PlatformContainer.Resolve<IAnalyticService>();

            // The single & evaluates IsAppReadyAndConnected even when isConnected is false, and
            // both must be true to reach the main page.
            if (isReady.IsAppReadyAndConnected() & isConnected)
            {
                await NavigationService.NavigateAsync("/NavigationPage/MainViewModel",
                                          new NavigationParameters()
                                          {
                                               { "Welcome",true },
                                               { "WelcomeBack",true },
                                               { "IsRestart",true }
                                          }, false, false);
                // Analytics records the start as true here and false on the login path.
                mixpanel.TrackAppStart(true);
            }
            else
            {
                NavigationParameters parameter = null;
                parameter = new NavigationParameters()
                {
                    { "MigartionOldPopUp", oldFileDeleted }
                };

                await NavigationService.NavigateAsync("/NavigationPage/LoginViewModel", parameter);
                mixpanel.TrackAppStart(false);
            }

        }


        /// <summary>
        /// Disabling push is tried first, and a failure there does not stop the logout. Any
        /// exception from clearing the token or navigating is swallowed as well, so this task does
        /// not fault.
        /// </summary>
        public async Task LogoutAndGotoLoginPage()
        {
            var iocContainer = Container.Resolve<ISharedIOCContainerService>();
            var isReady = iocContainer.PlatformContainer.Resolve<ISharedAuthService>();
            var notificationService = iocContainer.PlatformContainer.Resolve<IOneSignalService>();
            try
            {
                notificationService.DisablePush();
            }
            catch (Exception)
            {
                // Do not stop logging out even if disablePush will fail
            }
            try
            {
                isReady.LogoutAndCleanToken();
                await NavigationService.NavigateAsync("/NavigationPage/LoginViewModel");
            }
            catch (Exception) {
                // In case app destory in this time
            }
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            // Forwards the link to the base implementation unchanged.
            base.OnAppLinkRequestReceived(uri);
        }

        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                var iocContainer = Container.Resolve<ISharedIOCContainerService>();
                var isReady = iocContainer.PlatformContainer.Resolve<ISharedAuthService>();

                // The pending-notification event is published only while the auth service reports
                // ready. Any exception during resume is swallowed.
                if (isReady.IsAppReadyAndConnected())
                {
                    base.Container.Resolve<IEventAggregator>()
                        .GetEvent<PendingNotificationEvent>()
                        .Publish(new PendingNotificationPayload());
                }
            }
            catch (Exception) { 
            }
        }

        public void NewScanNotification(string folderID, string title, HomeItemType type)
        {
            try
            {
                var iocContainer = Container.Resolve<ISharedIOCContainerService>();
                var isReady = iocContainer.PlatformContainer.Resolve<ISharedAuthService>();

                // Uses the same readiness gate as OnResume. The folder ID, title and type are
                // passed unchanged in the payload, and when the app is not ready the notification
                // is dropped silently.
                if (isReady.IsAppReadyAndConnected())
                {
                    base.Container.Resolve<IEventAggregator>()
                        .GetEvent<NewScanNotificationEvent>()
                        .Publish(new NewScanNotificationEventPayload(folderID, title, type));
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void ConfigureViewModelLocator()
        {
            base.ConfigureViewModelLocator();

            Prism.Mvvm.ViewModelLocationProvider.SetDefaultViewTypeToViewModelTypeResolver((viewType) =>
           {
        // Don't resolve ViewModel with NavigationPage as viewType, will throw Xamarin Exception
        if(viewType ==typeof(NavigationPage))
               {
                   // Returning null leaves navigation pages without a bound view model.
                   return null;
               }

        var viewName = viewType.FullName;
               var lastIndexOfDot = viewName.LastIndexOf('.');

               // Builds the view-model name from the view name by inserting ".ViewModels" before
               // the last segment and replacing its last four characters with "ViewModel". For
               // example, "Meldaza.Views.HomePage" becomes
               // "Meldaza.Views.ViewModels.HomeViewModel". Those four characters are dropped even
               // when the name does not end in "Page", and a last segment shorter than four
               // characters throws.
               var viewModelFullName = viewName.Substring(0, lastIndexOfDot) + ".ViewModels" +
                   viewName.Substring(lastIndexOfDot, viewName.Length - lastIndexOfDot - "Page".Length) +
                   "ViewModel";

        // Views from another assembly get that assembly's full name appended, because Type.GetType
        // with a plain name looks only in the calling assembly and the core library.
        if (viewType.Assembly != GetType().Assembly)
               {
                   viewModelFullName += ", " + viewType.Assembly.FullName;
               }

        // Type.GetType returns null when no type matches the built name, so such a view gets no
        // view model.
        return Type.GetType(viewModelFullName);
           });
        }
    }
}
