using System.Threading;
using System.Threading.Tasks;
using DryIoc;
using main_shared.ModelsDTO.Attributes;
using Meldaza.Helpers;
using mobile_handler.Domain.Models.Attributes;
using mobile_handler.Domain.Services.Handlers;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Xamarin.Forms;

namespace Meldaza.Services.Handlers
{
    /// <summary>
    /// What the shared services and the platform tell the screens: scanned pages are in the data
    /// store, a notification was tapped, the user was signed out, a view must sync again.
    /// </summary>
    public class AppFormsViewHandler : IAppFormsViewHandler
    {
        private readonly IContainer _platformContainer;
        private IModelChangeNotifier _modelChangeNotifier;
        private IDialogServices _dialogServices;

        public AppFormsViewHandler(IContainer platformContainer)
        {
            _platformContainer = platformContainer;
        }

        /// <summary>
        /// Called by App once its own services exist.
        /// </summary>
        public void Initialize(IModelChangeNotifier modelChangeNotifier, IDialogServices dialogServices)
        {
            _modelChangeNotifier = modelChangeNotifier;
            _dialogServices = dialogServices;
        }

        public Task UserDisconnected(bool disconnected, CancellationToken token = default)
        {
            if (!disconnected || !(Application.Current is App app))
            {
                return Task.CompletedTask;
            }
            return Device.InvokeOnMainThreadAsync(app.LogoutAndGotoLoginPage);
        }

        /// <summary>
        /// The scanner names the kind of folder the pages went to; the screens watch the kind of
        /// item scanned (a note, a card, a flash card, a memo, a diary page).
        /// </summary>
        public Task ScanPagesReadyInDataStore(MobileHomeItemType itemType, CancellationToken token = default)
        {
            var folderType = (HomeItemType)(int)itemType;
            var scannedType = folderType switch
            {
                HomeItemType.NoteFolder => HomeItemType.Note,
                HomeItemType.CardFolder => HomeItemType.Card,
                HomeItemType.FlashCardFolder => HomeItemType.FlashCard,
                HomeItemType.MemoFolder => HomeItemType.MemoPage,
                HomeItemType.Agenda => HomeItemType.CalendarPage,
                _ => folderType,
            };
            _modelChangeNotifier?.NotifyScannedPagesReady(scannedType);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The main page opens what the notification points at; a tap that started the app
        /// waits until the main page is there.
        /// </summary>
        public Task ClickOnNotification(MobileLocalNotificationType type, string notificationId, CancellationToken token = default, bool pushEvent = false)
        {
            void Publish() => Device.BeginInvokeOnMainThread(() =>
                PrismApplicationBase.Current.Container.Resolve<IEventAggregator>()
                    .GetEvent<NotificationEvent>()
                    .Publish(new NotificationPayload { NotificationType = type, NotificationId = notificationId }));

            ApplicationInitializedController.ExecuteOnceMainInitialized(Publish);
            return Task.CompletedTask;
        }

        public Task<bool> FinalizeAfterAuthentification(CancellationToken token = default)
        {
            _modelChangeNotifier?.NotifyRootFolderChanged();
            return Task.FromResult(true);
        }

        public Task ReSyncViewModelNotifier()
        {
            _modelChangeNotifier?.NotifyReSync(nameof(ViewModels.MainViewModel));
            return Task.CompletedTask;
        }
    }
}
