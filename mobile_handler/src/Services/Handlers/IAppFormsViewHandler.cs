using mobile_handler.Domain.Models.Attributes;
using System.Threading;
using System.Threading.Tasks;

namespace mobile_handler.Domain.Services.Handlers
{
    /// <summary>
    /// Event handlers implemented by jalveLix App forms where jalveLix call-back after operation done in worker thread.
    /// </summary>
    public interface IAppFormsViewHandler
    {
        /// <summary>
        /// Called by NCController to log in when the current user disconnect from current IP Provider (Microsoft/SIMS).
        /// </summary>
        /// <returns>Return a Task</returns>
        /// <param name="disconnected">true to fet jalveLixEvent.UserDisconnected), false otherwise.</param>
        /// <param name="token">Cancellation token</param>
        Task UserDisconnected(bool disconnected, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Called by RecognitionController to refresh the home view.
        /// </summary>
        /// <returns>Return a Task</returns>
        /// <param name="itemType">Home item type of the loaded item.</param>
        /// <param name="token">Cancellation token</param>
        Task ScanPagesReadyInDataStore(MobileHomeItemType itemType, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Called when user click on mobile notification center to open popup node linked on the alert in the notification
        /// </summary>
        /// <param name="type">Type of local mobile notification defined on mobile device.</param>
        /// <param name="notificationId">Id of the note alerted by a user.</param>
        /// <param name="token">Cancellation token.</param>
        /// <param name="pushEvent">Define if it is a local mobile notification or a push event</param>
        Task ClickOnNotification(MobileLocalNotificationType type, string notificationId, CancellationToken token = default(CancellationToken), bool pushEvent = false);

        /// <summary>
        /// Refresh views after signin with identity server.
        /// </summary>
        /// <param name="token">Cancellation token.</param>
        Task<bool> FinalizeAfterAuthentification(CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Refresh Viewmodel.
        /// </summary>
        Task ReSyncViewModelNotifier();
    }
}
