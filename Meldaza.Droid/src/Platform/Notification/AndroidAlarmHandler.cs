/*
 * Handles an alarm broadcast by showing a local notification, re-arming it and scheduling the next
 * registered one, all while holding a partial wake lock. The notification key comes from the
 * intent's "$notificationkey" extra, and notifications are shown only when the shared auth service
 * reports the app as ready and connected. If MainActivity's container is available it is reused.
 * Otherwise a temporary SharedIOCContainerService is built and populated, and afterwards its
 * services are unregistered and it is disposed. IsReiceverFromKillState, set early in OnReceive,
 * decides whether that teardown runs.
 */
using Android.App;
using Android.Content;
using Android.OS;
using DryIoc;
using main_shared.Domain.Services;
using main_shared.Services;
using mobile_handler.Domain.Platform.Handlers;
using mobile_handler.Domain.Services.Handlers;
using oauth_shared.Domain.Services;
using Meldaza.Droid.Platform.Handlers;
using Meldaza.Droid.Services.Handlers;
using Meldaza.Domain.Notification;
using Meldaza.Services.Handlers;
using sync_shared.Domain.Services;
using System;
using System.Threading.Tasks;
using http_shared.Domain.Services;
using sync_shared.Persistences;
using Meldaza.Services.Services;
using static Android.Provider.Settings;

namespace Meldaza.Droid.Platform.Notification
{
    [BroadcastReceiver(Enabled = true, Label = "Local Notifications Broadcast Receiver", Exported = false)]
    [IntentFilter(new[] { "com.zallemex.daldalix.AndroidAlarmHandler" })]
    public class AndroidAlarmHandler : BroadcastReceiver
    {
        // Holds either the running app's PlatformContainer or the one built by
        // InitializeContainer, and every Resolve in OnReceive goes through it.
        private IContainer _containerService;
        // True only when this receiver built its own container, which must then be torn down
        // before OnReceive returns.
        private bool IsReiceverFromKillState;
        // Assigned only by InitializeContainer, so it stays null whenever the app's container is
        // reused.
        private SharedIOCContainerService sharedIoCContainer;

        // Runs on the main thread. Any exception is swallowed, and in that case the wake lock
        // acquired below is released in the catch block.
        public override void OnReceive(Context context, Intent intent)
        {
            PowerManager.WakeLock wakeLock = null;
            try
            {
                Console.WriteLine("//////  Receiver "+ "Reached");
                var pm = (PowerManager)context.GetSystemService(Context.PowerService);
                // A partial wake lock keeps the CPU running while the notification work runs, even
                // with the screen off.
                wakeLock = pm.NewWakeLock(WakeLockFlags.Partial, nameof(AndroidAlarmHandler));
                wakeLock.Acquire();
                // This is null when the process was started just for this broadcast and
                // MainActivity has set up no container.
                _containerService = MainActivity.SharedIOCContainer?.PlatformContainer;
                if(_containerService == null)
                {
                    InitializeContainer(context);
                    IsReiceverFromKillState = true;
                }
                else
                {
                    IsReiceverFromKillState = false;
                }
                // Without extras no notification is shown, but the teardown below still runs.
                if (intent?.Extras != null)
                {
                    var authService = _containerService.Resolve<ISharedAuthService>();
                    if (authService.IsAppReadyAndConnected())
                    {
                        var notificationService = _containerService.Resolve<INotificationManager>();
                        var key = intent.GetStringExtra("$notificationkey");
                        if (!string.IsNullOrEmpty(key))
                        {
                            // The order is fixed: show the current notification, re-arm it, then
                            // schedule the next registered one.
                            notificationService.ShowNotification(key);
                            notificationService.RepeatNotification(key);
                            notificationService.NextRegisteredNotification();
                        }
                    }
                }
                if (IsReiceverFromKillState)
                {
                    // Teardown is limited to the locally built container, so the running app's
                    // registrations are never removed here.
                    UnRegisterServicesReceiver(sharedIoCContainer);
                    sharedIoCContainer.Dispose();
                }

                wakeLock.Release();
            }
            catch (Exception ex)
            {
                if (wakeLock != null && wakeLock.IsHeld)
                {
                    wakeLock.Release();
                }
            }
        }
        // Removes the listed registrations from the given container's PlatformContainer and
        // returns true. OnReceive calls it only on a container that this receiver built.
        public bool UnRegisterServicesReceiver(SharedIOCContainerService sharedIOCContainerService)
        {
            sharedIOCContainerService.PlatformContainer.Unregister<IMobilePlatformHandler>();
            sharedIOCContainerService.PlatformContainer.Unregister<IAppFormsViewHandler>();
            sharedIOCContainerService.PlatformContainer.Unregister<IHttpClientIdentity>();
            sharedIOCContainerService.PlatformContainer.Unregister<IUserAccountService>();
            sharedIOCContainerService.PlatformContainer.Unregister<IUserBackupService>();
            sharedIOCContainerService.PlatformContainer.Unregister<IHttpClientAccount>();
            sharedIOCContainerService.PlatformContainer.Unregister<ISharedAuthService>();
            sharedIOCContainerService.PlatformContainer.Unregister<IMobilePlatformHandler>();
            sharedIOCContainerService.PlatformContainer.Unregister<INotificationManager>();
            sharedIOCContainerService.PlatformContainer.Unregister<INotificationService>();
            sharedIOCContainerService.PlatformContainer.Unregister<ILocalNotificationService>();
            sharedIOCContainerService.PlatformContainer.Unregister<AppDbStore>();

            return true;
        }

        // The Android handlers are registered before the pre-authentication services, and
        // INotificationManager is registered last because it needs both the context and the
        // populated container.
        private void InitializeContainer(Context context)
        {
            this.sharedIoCContainer = new SharedIOCContainerService();
             var handler = new AppFormsViewHandler(sharedIoCContainer.PlatformContainer);
            sharedIoCContainer.PlatformContainer.RegisterInstance<IAppFormsViewHandler>(handler);
            var platformHandler = new AndroidPlatformHandler(sharedIoCContainer.PlatformContainer);
            sharedIoCContainer.PlatformContainer.RegisterInstance<IMobilePlatformHandler>(platformHandler);
            // Service initializer registration
            Task.Run(async () =>
            {
                // The outer GetResult blocks OnReceive until this registration finishes, so the
                // Resolve calls that follow find the services.
                await sharedIoCContainer.RegisterServicesBeforeAuthentification();
            }).ConfigureAwait(false).GetAwaiter().GetResult();

            _containerService = sharedIoCContainer.PlatformContainer;
            var authService =  _containerService.Resolve<ISharedAuthService>();
            // INotificationManager is registered here only when this returns true. Otherwise
            // OnReceive's Resolve<INotificationManager> depends on whatever the container already
            // holds.
            if (sharedIoCContainer.RegisterServicesForReceiver())
            {
                var notificationManager = new AndroidNotificationManager(context, sharedIoCContainer.PlatformContainer);
                _containerService.RegisterInstance<INotificationManager>(notificationManager);
            }
           
        }

    }
}
