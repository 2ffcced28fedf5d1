// Stand-in for the Android head's AndroidNotificationManager and its alarm receiver
// (INotificationManager): notifications are kept by the app's ILocalNotificationService, armed as
// timers in this process, and shown as printed lines kept in a list that `notify` shows and `tap`
// opens.
using DryIoc;
using main_shared.Domain.Services;
using Meldaza.Domain.Notification;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Services;
using Xamarin.Forms;

namespace Meldaza.Host.Platform
{
    public class TimerNotificationManager : INotificationManager
    {
        private readonly IContainer _container;
        private readonly string _log;
        private readonly Dictionary<string, Timer> _armed = new Dictionary<string, Timer>();

        /// <summary>The notifications shown, newest last.</summary>
        public readonly List<LocalNotification> Shown = new List<LocalNotification>();

        public TimerNotificationManager(IContainer container, string folder)
        {
            _container = container;
            _log = Path.Combine(folder, "notifications.log");
        }

        // Registered only once a user is signed in.
        private ILocalNotificationService Store =>
            _container.IsRegistered<ILocalNotificationService>() ? _container.Resolve<ILocalNotificationService>() : null;

        public async Task<bool> AddNotification(LocalNotification mobileNotification)
        {
            var store = Store;
            if (store == null) return false;
            if (store.FindByAlertId(mobileNotification.AlertId) is LocalNotification old) await RemoveNotification(old.AlertId);
            var added = await store.AddAsync(mobileNotification.Id, mobileNotification.Title, mobileNotification.Message, mobileNotification.AlertId,
                mobileNotification.AlarmDate, mobileNotification.Type, mobileNotification.AlertSound, 0);
            return added != null && await RegisteredNotification(added);
        }

        public Task<LocalNotification> GetNotification(string notificationId) => Store?.GetByIdAsync(notificationId) ?? Task.FromResult<LocalNotification>(null);

        public async Task<bool> RemoveNotification(string alertid)
        {
            var notification = Store?.FindByAlertId(alertid);
            if (notification == null) return false;
            Disarm(notification.Id);
            await Store.RemoveAsync(notification.Id);
            return true;
        }

        // There is no repetition rule for a reminder: once shown, it is done.
        public Task<bool> RepeatNotification(string notificationId) => Task.FromResult(false);

        /// <summary>Arms the next reminder still to come that has no timer yet.</summary>
        public async Task<bool> NextRegisteredNotification()
        {
            var next = Store?.ListOrderedByAlarmDate(0, 1000, false, DateTimeOffset.Now, true).FirstOrDefault(n => !IsArmed(n.Id));
            return next != null && await RegisteredNotification(next);
        }

        public async Task<bool> RegisteredNotification(LocalNotification notification)
        {
            Disarm(notification.Id);
            var due = notification.AlarmDate - DateTimeOffset.Now;
            // This timer lasts only as long as this process, whereas an alarm set through
            // Android's AlarmManager can still go off after the app's process has ended.
            lock (_armed) _armed[notification.Id] = new Timer(_ => Device.BeginInvokeOnMainThread(() => Fire(notification.Id)), null, due < TimeSpan.Zero ? TimeSpan.Zero : due, Timeout.InfiniteTimeSpan);
            if (Store is ILocalNotificationService store) await store.UpdateAsync(notification.Id, notification.Title, notification.Message, notification.AlarmDate, true, false);
            return true;
        }

        // What the alarm receiver does when an alarm goes off.
        private async void Fire(string key)
        {
            Disarm(key);
            if (!_container.Resolve<ISharedAuthService>().IsAppReadyAndConnected()) return;
            await ShowNotification(key);
            await RepeatNotification(key);
            await NextRegisteredNotification();
        }

        public async Task ShowNotification(string notificationId)
        {
            var notification = await GetNotification(notificationId);
            if (notification == null) return;
            await ShowNotificationAndRepeat(notification);
            await Store.UpdateAsync(notification.Id, notification.Title, notification.Message, notification.AlarmDate, true, true);
        }

        public async Task ShowNotificationAndRepeat(IEnumerable<LocalNotification> listSetNotification, IEnumerable<string> listMessageId)
        {
            var ids = listMessageId.ToList();
            foreach (var notification in listSetNotification.Where(n => ids.Contains(n.MessageId.ToString()))) await ShowNotificationAndRepeat(notification);
        }

        public Task ShowNotificationAndRepeat(LocalNotification item)
        {
            lock (Shown) Shown.Add(item);
            var line = $"[notification] {item.Title}: {item.Message} ({item.Type}, {item.AlarmDate:yyyy-MM-dd HH:mm})";
            File.AppendAllText(_log, line + "\n");
            Console.WriteLine(line);
            return Task.CompletedTask;
        }

        public bool UnRegisterNotification()
        {
            UnRegisterAllNotification();
            return true;
        }

        public Task<bool> UnRegisterNotification(IEnumerable<string> listMessageId)
        {
            var ids = listMessageId.ToList();
            foreach (var notification in Store?.ListOrderedAlarmSet(false).Where(n => ids.Contains(n.MessageId.ToString())) ?? Enumerable.Empty<LocalNotification>())
                Disarm(notification.Id);
            return Task.FromResult(true);
        }

        public void UnRegisterAllNotification()
        {
            lock (_armed) foreach (var id in _armed.Keys.ToList()) Disarm(id);
        }

        private bool IsArmed(string id)
        {
            lock (_armed) return _armed.ContainsKey(id);
        }

        private void Disarm(string id)
        {
            lock (_armed)
                if (_armed.Remove(id, out var timer)) timer.Dispose();
        }
    }
}
