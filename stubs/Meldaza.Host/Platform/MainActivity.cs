// Stand-in for the Android head's MainActivity: what OnCreate sets up before LoadApplication, the
// platform registrations of RegisterTypes (IPlatformInitializer), and the routing of links and
// notification taps of OnNewIntent, with the Linux stand-ins of the device.
using DryIoc;
using IdentityModel.OidcClient.Browser;
using main_shared.Domain.Services;
using main_shared.Services;
using Meldaza.Domain.Handlers;
using Meldaza.Domain.Notification;
using Meldaza.Helpers;
using Meldaza.Services.Api;
using Meldaza.Services.Handlers;
using mixpanel_shared.Domain.Services;
using mixpanel_shared.Services;
using mobile_handler.Domain.Models.Attributes;
using mobile_handler.Domain.Platform.Handlers;
using mobile_handler.Domain.Services.Handlers;
using onesignal_shared.Domain.Services;
using onesignal_shared.Services;
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using Xamarin.Forms;

namespace Meldaza.Host.Platform
{
    /// <summary>
    /// Unlike an Android MainActivity, this class derives from no Activity and has no lifecycle of
    /// its own: the host calls OnCreate once and sends sleep and resume as device events.
    /// </summary>
    public class MainActivity : IPlatformInitializer
    {
        private static ISharedIOCContainerService _sharedIOCContainer;
        private readonly string _device;
        private readonly Repl _repl;
        private readonly Screen _screen;
        private PromptBrowser _browser;
        private FileCameraService _camera;
        private TimerNotificationManager _notificationManager;

        public static ISharedIOCContainerService SharedIOCContainer => _sharedIOCContainer;

        public MainActivity(string device, Repl repl, Screen screen)
        {
            _device = device;
            _repl = repl;
            _screen = screen;
        }

        public Application OnCreate()
        {
            _browser = new PromptBrowser(_repl.Prompt);
            DependencyService.RegisterSingleton<IBrowser>(_browser);
            DependencyService.RegisterSingleton<IOrientationLockService>(new OrientationLockService());
            DependencyService.RegisterSingleton<IKeyboardServices>(new KeyboardServices());
            DependencyService.RegisterSingleton<IAbsolutePosition>(new AbsolutePosition());
            UXDivers.Grial.GrialKit.Init(this, "Meldaza.Droid.GrialLicense");

            var app = new App(this);

            _repl.DeviceEvents["scan"] = async folder => await _camera.Scan(folder);
            _repl.DeviceEvents["link"] = OnNewIntent;
            _repl.DeviceEvents["notify"] = _ => Console.Write(_screen.ShowList("notifications", _notificationManager.Shown.Select(n => ((object)n, $"{n.Title}: {n.Message}"))));
            _repl.DeviceEvents["sleep"] = _ => app.SendSleep();
            _repl.DeviceEvents["resume"] = _ =>
            {
                app.SendResume();
                _browser.TryCancel();
            };
            _repl.OnBack = () =>
            {
                if (!_camera.IsOpen) return false;
                _camera.Close();
                return true;
            };
            _repl.OnSettled = () =>
            {
                // What went to other apps is shown; what went to the analytics and push services is logged.
                while (Xamarin.Essentials.Share.Recorded.TryDequeue(out var shared)) Console.WriteLine("[device] shared " + shared);
                while (Xamarin.Essentials.Launcher.Recorded.TryDequeue(out var opened)) Console.WriteLine("[device] open " + opened);
                var log = new List<string>();
                while (Mixpanel.MixpanelClient.Recorded.TryDequeue(out var tracked)) log.Add("analytics " + tracked);
                while (OneSignalSDK.Xamarin.OneSignal.Recorded.TryDequeue(out var pushed)) log.Add("push " + pushed);
                if (log.Count > 0) File.AppendAllLines(Path.Combine(_device, "services.log"), log);
            };
            _screen.TapOther = target => OnNotificationTapped(((sync_shared.Domain.Models.Base.LocalNotification)target).Id);
            return app;
        }

        // A tapped notification brings its key, as the intent's "$notificationkey" extra does.
        private void OnNotificationTapped(string notificationKey)
        {
            var authService = DryIoc.Resolver.Resolve<ISharedAuthService>(_sharedIOCContainer.PlatformContainer);
            if (!authService.IsAppReadyAndConnected()) return;
            if (_sharedIOCContainer.PlatformContainer.IsRegistered<sync_shared.Domain.Services.ILocalNotificationService>())
            {
                var notification = _notificationManager.GetNotification(notificationKey).Result;
                if (notification != null) _ClickOnNotification(notification.Type, notificationKey);
            }
            else
            {
                ApplicationInitializedController.ExecuteOnceMainInitialized(() =>
                {
                    var notification = _notificationManager.GetNotification(notificationKey).Result;
                    if (notification != null) _ClickOnNotification(notification.Type, notificationKey, pushEvent: true);
                });
            }
        }

        /// <summary>
        /// This takes the link as a string, whereas Android's Activity.OnNewIntent receives an
        /// Intent.
        /// </summary>
        private void OnNewIntent(string url)
        {
            if (!url.StartsWith("meldazalink://"))
            {
                Console.WriteLine("[device] no app here opens " + url);
                return;
            }
            // A link can come before the app is ready: it runs once initialization completes.
            ApplicationInitializedController.ExecuteOnceInitialized(() =>
            {
                if (url.Contains("meldazalink://onesignal"))
                    Device.BeginInvokeOnMainThread(() => InvitationLinkHelper.ProcessOneSignalLink(_sharedIOCContainer, PrismApplicationBase.Current.Container, url).DoAwait());
                else if (url.Contains("meldazalink://contact?"))
                    Device.BeginInvokeOnMainThread(() => InvitationLinkHelper.ProcessLink(_sharedIOCContainer, PrismApplicationBase.Current.Container, url).DoAwait());
            });
        }

        private void _ClickOnNotification(sync_shared.Domain.Models.Attributes.LocalNotificationType type, string notificationId, bool pushEvent = false)
        {
            var appFormsViewHandler = DryIoc.Resolver.Resolve<IAppFormsViewHandler>(SharedIOCContainer.PlatformContainer);
            Device.BeginInvokeOnMainThread(async () =>
                await appFormsViewHandler.ClickOnNotification((MobileLocalNotificationType)(int)type, notificationId, default, pushEvent));
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            var container = containerRegistry.GetContainer();
            container.RegisterInstance<ISharedIOCContainerService>(new SharedIOCContainerService());
            _sharedIOCContainer = DryIoc.Resolver.Resolve<ISharedIOCContainerService>(container);
            var platformContainer = _sharedIOCContainer.PlatformContainer;

            platformContainer.RegisterInstance<IAppFormsViewHandler>(new AppFormsViewHandler(platformContainer));

            var platformHandler = new LinuxPlatformHandler(platformContainer, _device);
            platformContainer.RegisterInstance<IMobilePlatformHandler>(platformHandler);

            _camera = new FileCameraService(platformContainer, Path.Combine(_device, "tmp"));
            platformContainer.RegisterInstance<ICameraPlatformService>(_camera);

            _notificationManager = new TimerNotificationManager(platformContainer, _device);
            platformContainer.RegisterInstance<INotificationManager>(_notificationManager);

            platformContainer.RegisterInstance<IAnalyticService>(new AnalyticService(platformHandler));
            platformContainer.RegisterInstance<IOneSignalService>(new OneSignalService());
        }
    }
}
