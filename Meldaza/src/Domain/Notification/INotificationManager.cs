using sync_shared.Domain.Models.Base;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Meldaza.Domain.Notification
{

    /// <summary>
    /// It is crucial to implement within each mobile platform, as it will be responsible for triggering messages and changing icon badges.
    /// </summary>
    public interface INotificationManager
    {
        /// <summary>
        /// Methods that return a bool resolve to false when the platform did not complete the
        /// operation.
        /// </summary>
        Task<bool> AddNotification(LocalNotification mobileNotification);

        Task<LocalNotification> GetNotification(string notificationId);

        Task<bool> RemoveNotification(string alertid);

        Task<bool> RepeatNotification(string notificationId);

        Task<bool> NextRegisteredNotification();

        Task<bool> RegisteredNotification(LocalNotification notification);

        Task ShowNotification(string notificationId);

        /// <summary>
        /// This overload removes all registrations, while the overload below removes only the given
        /// message ids.
        /// </summary>
        bool UnRegisterNotification();

        /// <summary>
        /// The two lists are passed separately: the first holds what to show and the second holds
        /// which message ids take part.
        /// </summary>
        Task ShowNotificationAndRepeat(IEnumerable<LocalNotification> listSetNotification, IEnumerable<string> listMessageId);

        Task ShowNotificationAndRepeat(LocalNotification item);

        Task<bool> UnRegisterNotification(IEnumerable<string> listMessageId);
        void UnRegisterAllNotification();
    }
}
