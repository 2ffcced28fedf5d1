/*
 * Starts the Android app as its single launcher activity and routes incoming links and
 * notification taps into the shared app. OnCreate initializes the UI libraries, swaps the splash
 * theme for the main one, loads the Forms App and then feeds its own launch intent through
 * OnNewIntent, so cold starts and later intents take the same path. RegisterTypes fills the static
 * shared container with the platform services, and the intent handlers later resolve from it. So
 * RegisterTypes must have run before any intent is handled.
 */
using System;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Essentials;
using Prism;
using Prism.Ioc;
using Meldaza.Services.Handlers;
using Meldaza.Domain.Handlers;
using mixpanel_shared.Services;
using mixpanel_shared.Domain.Services;
using onesignal_shared.Services;
using onesignal_shared.Domain.Services;
using FFImageLoading.Forms.Platform;
using Android.Content;
using Rg.Plugins.Popup;
using Meldaza.Domain.Notification;
using System.Globalization;
using UXDivers.Grial;
using Android.Util;
using Prism.DryIoc;
using DryIoc;
using IdentityModel.OidcClient.Browser;
using Meldaza.Droid.Platform.Notification;
using Meldaza.Helpers;
using mobile_handler.Domain.Services.Handlers;
using mobile_handler.Domain.Platform.Handlers;
using main_shared.Domain.Services;
using main_shared.Services;
using System.Threading;
using main_shared.ModelsDTO.Attributes;

namespace Meldaza.Droid
{
    /// <summary>
    /// SingleTask keeps one instance, so a link or notification that arrives while it runs reaches
    /// OnNewIntent instead of starting a new activity. The listed configuration changes don't
    /// recreate the activity; OnConfigurationChanged is called instead.
    /// </summary>
    [Activity(Label = "MELDAZA", Icon = "@mipmap/icon", RoundIcon = "@mipmap/icon_round", Theme = "@style/Theme.Splash", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.Locale | ConfigChanges.LayoutDirection, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask, ResizeableActivity = false)]
    [IntentFilter(new[] { Intent.ActionCall, Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "meldazalink")]
    public class MainActivity : FormsAppCompatActivity, IPlatformInitializer
    {
        #region Private data
        // Static, set once in RegisterTypes and read by every intent handler through this field or
        // SharedIOCContainer.
        private static ISharedIOCContainerService _sharedIOCContainer;
        private ICameraPlatformService _cameraPlatformService;
        private Domain.Platform.Handlers.ACameraPlatformHandler _cameraPlatformHandler;
        #endregion

        #region Public properties

        public static ISharedIOCContainerService SharedIOCContainer { get { return _sharedIOCContainer; } }

        #endregion

        #region Public methods
        // The order matters: the window feature and theme come before base.OnCreate, and the
        // libraries are initialized before LoadApplication builds any page.
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Registered first so that the IBrowser lookup in OnResume finds this type.
            DependencyService.Register<ChromeCustomTabsBrowser>();

            // Android accepts window features only before content is set, so this must precede
            // base.OnCreate and LoadApplication.
            Window.RequestFeature(Android.Views.WindowFeatures.ActionBar);

            // Replaces the splash theme named in the Activity attribute before any view is
            // inflated.
            base.SetTheme(Resource.Style.MainTheme);

            // Static layout resources that the Forms activity uses when it builds the toolbar and
            // tabs, so they are set before LoadApplication.
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.toolbar;
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.tabs;

            base.OnCreate(savedInstanceState);

            CachedImageRenderer.Init(false);

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Popup.Init(this);
            // The window resizes when the soft keyboard opens instead of being covered.
            Window.SetSoftInputMode(Android.Views.SoftInput.AdjustResize);

            UXDivers.Grial.GrialKit.Init(this, "Meldaza.Droid.GrialLicense");

            ReferenceCalendars();

            LoadApplication(new App(this));

            // Sends the launch intent through the same routing as later intents, so a cold start
            // from a link or notification is handled too.
            this.OnNewIntent(Intent);


        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Because orientation and locale changes don't recreate the activity, Grial is told
            // about them here.
            GrialKit.NotifyConfigurationChanged(newConfig);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Passes permission results to Xamarin.Essentials so its pending permission requests
            // can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnBackPressed()
        {
            // If a popup page is open it handles the back press; otherwise the base back handler
            // runs.
            Popup.SendBackPressed(base.OnBackPressed);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            if (intent != null && intent.DataString != null && intent.DataString.StartsWith("meldazalink://"))
            {
                ApplicationInitializedController.ExecuteOnceInitialized( () => ProcessUrl(intent));
            }
            else if (intent?.Extras != null)
            {
                var authService = DryIoc.Resolver.Resolve<ISharedAuthService>(_sharedIOCContainer.PlatformContainer);
                if (authService.IsAppReadyAndConnected())
                {
                    string notificationKey = intent.GetStringExtra("$notificationkey");
                    if (string.IsNullOrEmpty(notificationKey))
                    {
                        return;
                    }

                    var notificationManager = DryIoc.Resolver.Resolve<INotificationManager>(_sharedIOCContainer.PlatformContainer);
                    // Decides between handling the tap now and deferring it through ProcessUrl
                    // until the main part of the app is initialized.
                    if (_sharedIOCContainer.PlatformContainer.IsRegistered<sync_shared.Domain.Services.ILocalNotificationService>())
                    {
                        // Waits synchronously for the notification lookup; a null result means no
                        // navigation happens.
                        var notification = notificationManager.GetNotification(notificationKey).Result;
                        if (notification != null)
                        {
                            _ClickOnNotification(notification.Type, notificationKey);
                        }
                    }
                    else
                    {
                        ApplicationInitializedController.ExecuteOnceMainInitialized(()=>ProcessUrl(intent));
                    }
                }
            }
           
        }

        // With no data string, only the notification key extra is used. Otherwise the onesignal
        // prefix is checked before the contact prefix, and a URL matching neither falls back to
        // the notification key extra. Taps routed here pass pushEvent as true; the direct path in
        // OnNewIntent leaves it false.
        private void ProcessUrl(Intent intent) 
        {
            string url = intent?.DataString;
            if (url == null)
            {
                if (intent.GetStringExtra("$notificationkey") != null)
                {
                    string notificationKey = intent.GetStringExtra("$notificationkey");
                    var notificationManager = DryIoc.Resolver.Resolve<INotificationManager>(_sharedIOCContainer.PlatformContainer);
                    var notification = notificationManager.GetNotification(notificationKey).Result;
                    if (notification != null)
                    {
                        _ClickOnNotification(notification.Type, notificationKey, pushEvent: true);
                    }
                }

                return;
            }

            if (url.Contains("meldazalink://onesignal"))
            {
                // Link processing runs on the UI thread because it resolves services from the
                // Prism container and may change pages.
                Device.BeginInvokeOnMainThread(() =>
                {
                    InvitationLinkHelper.ProcessOneSignalLink(_sharedIOCContainer, PrismApplicationBase.Current.Container, url).DoAwait();
                });
            }
            else if (url.Contains("meldazalink://contact?"))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    InvitationLinkHelper.ProcessLink(_sharedIOCContainer, PrismApplicationBase.Current.Container, url).DoAwait();

                });
            }
            else if (intent.GetStringExtra("$notificationkey") != null)
            {
                string notificationKey = intent.GetStringExtra("$notificationkey");
                var notificationManager = DryIoc.Resolver.Resolve<INotificationManager>(_sharedIOCContainer.PlatformContainer);
                var notification = notificationManager.GetNotification(notificationKey).Result;
                if (notification != null)
                {
                    _ClickOnNotification(notification.Type, notificationKey, pushEvent: true);
                }
            }

        }

        // Resolves the view handler on the calling thread, then posts the page navigation to the
        // main thread. The default token can never be cancelled.
        private void _ClickOnNotification(MobileNotificationType type, string notificationId, CancellationToken token = new CancellationToken(), bool pushEvent = false)
        {
            var appFormsViewHandler = DryIoc.Resolver.Resolve<IAppFormsViewHandler>(SharedIOCContainer.PlatformContainer);
            // Redirige a la página correspondiente cuando se hace clic en la notificación
            try
            {
                // The try covers only posting the delegate; the awaited call runs later on the
                // main thread, outside this block.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await appFormsViewHandler.ClickOnNotification(type, notificationId, token, pushEvent);
                });
            }
            catch(Exception ex )
            { 
            }
        }

        // Registers a new shared container service in the Prism container, keeps it in the static
        // field, and registers the platform services as instances in its PlatformContainer. The
        // handlers are created before the services that receive them, such as the camera service
        // and the analytics service.
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            var container = containerRegistry.GetContainer();
            // Initialize shared services iOC container
            container.RegisterInstance<ISharedIOCContainerService>(new SharedIOCContainerService());
            // Resolves the instance registered on the line before, so the static field and the
            // container hold the same object.
            _sharedIOCContainer = DryIoc.Resolver.Resolve<ISharedIOCContainerService>(containerRegistry.GetContainer());

            // Register forms view handler
            var formsViewHandler = new AppFormsViewHandler(_sharedIOCContainer.PlatformContainer);
            _sharedIOCContainer.PlatformContainer.RegisterInstance<IAppFormsViewHandler>(formsViewHandler);

            // Register platform handler
            var platformHandler = new Platform.Handlers.AndroidPlatformHandler(_sharedIOCContainer.PlatformContainer);
            _sharedIOCContainer.PlatformContainer.RegisterInstance<IMobilePlatformHandler>(platformHandler);

            // Register camera platform handler
            _cameraPlatformHandler = new Platform.Handlers.AndroidCameraPlatformHandler(_sharedIOCContainer.PlatformContainer);
            _cameraPlatformService = new Platform.AndroidCameraPlatformService(global::Android.App.Application.Context, _cameraPlatformHandler, _sharedIOCContainer.PlatformContainer);
            _sharedIOCContainer.PlatformContainer.RegisterInstance<ICameraPlatformService>(_cameraPlatformService);

            // Register Notification manager
            var notificationManager = new AndroidNotificationManager(global::Android.App.Application.Context, _sharedIOCContainer.PlatformContainer);
            var alarmHandler = new AndroidAlarmHandler();

            _sharedIOCContainer.PlatformContainer.RegisterInstance<INotificationManager>(notificationManager);
            // Registered under its concrete type, so it is resolved as AndroidAlarmHandler rather
            // than through an interface.
            _sharedIOCContainer.PlatformContainer.RegisterInstance<AndroidAlarmHandler>(alarmHandler);

            // Register MixPanel service
            var mixPanelService = new AnalyticService(platformHandler);

            _sharedIOCContainer.PlatformContainer.RegisterInstance<IAnalyticService>(mixPanelService);

            // Register OneSignal service
            var OneSignalService = new OneSignalService();

            _sharedIOCContainer.PlatformContainer.RegisterInstance<IOneSignalService>(OneSignalService);

        }

        protected override void OnResume()
        {
            base.OnResume();
            // After returning to the activity, TryCancel is called on the browser registered in
            // OnCreate if it implements IBrowserExtra; the as-cast makes this a no-op for any
            // other browser.
            Xamarin.Essentials.Platform.OnResume(null);
            var browser = Xamarin.Forms.DependencyService.Get<IBrowser>();
            (browser as IBrowserExtra)?.TryCancel();
        }

        #endregion

        #region Private methods

        // Runs before LoadApplication, so this calendar type is created before any shared code
        // runs; the instance itself is discarded.
        private void ReferenceCalendars()
        {
            // Esta es la razon por la que hace falta esto. Al parecer el backing del GregorianCalendar no se guarda en el sync Proj por ser native
            var temp = new UmAlQuraCalendar();
        }

        #endregion
    }
}
