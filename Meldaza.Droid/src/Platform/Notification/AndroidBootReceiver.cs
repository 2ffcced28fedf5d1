/*
 * When boot completes, resolves INotificationManager from MainActivity's shared container and
 * discards the instance, so creating the manager is the only effect. Any exception, including a
 * missing container, is swallowed.
 */
using Android.App;
using Android.Content;
using DryIoc;
using Meldaza.Domain.Notification;
using System;

namespace Meldaza.Droid.Platform.Notification
{
    [BroadcastReceiver(Enabled = true, Label = "Reboot complete receiver", Exported = true)]
    [IntentFilter(new[] { Intent.ActionBootCompleted })]
    public class AndroidBootReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == Intent.ActionBootCompleted)
            {
                try
                {
                    var containerService = MainActivity.SharedIOCContainer.PlatformContainer;
                    _ = containerService.Resolve<INotificationManager>();
                }
                catch (Exception ex)
                {
                }
            }
        }
    }
}
