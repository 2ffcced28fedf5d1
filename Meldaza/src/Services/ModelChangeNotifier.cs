using main_shared.ModelsDTO.Attributes;
using Meldaza.Models;
using Prism.Events;
using Xamarin.Forms;

namespace Meldaza.Services
{
    /// <summary>
    /// Sends each model change as a ModelChangedEvent (calendar changes as a CalendarChangedEvent)
    /// on the UI thread, where the open view models' watchers apply it.
    /// </summary>
    public class ModelChangeNotifier : IModelChangeNotifier
    {
        private readonly IEventAggregator _eventAggregator;

        public ModelChangeNotifier(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void NotifyRename(string affectedId, string newName) =>
            Notify(affectedId, new ModelChangedDescriptor { ChangeType = ModelChangeType.Rename, NewName = newName });

        public void NotifyChangeColor(string affectedId, int? newColor) =>
            Notify(affectedId, new ModelChangedDescriptor { ChangeType = ModelChangeType.ChangeColor, NewColor = newColor });

        public void NotifyChildCountChanged(string affectedId, int countDelta) =>
            Notify(affectedId, new ModelChangedDescriptor { ChangeType = ModelChangeType.ChildCountChanged, CountDelta = countDelta });

        public void NotifyMove(string originId, string targetId, int countDelta)
        {
            // The origin loses countDelta children. The target gets a folder change rather than a
            // count.
            NotifyChildCountChanged(originId, -countDelta);
            NotifyFolderChanged(targetId);
        }

        public void NotifyDeleted(string affectedId) =>
            Notify(affectedId, new ModelChangedDescriptor { ChangeType = ModelChangeType.Deleted });

        public void NotifyDeleted(string affectedId, string parentId)
        {
            NotifyDeleted(affectedId);
            // Both changes travel in one payload: the parent has one child fewer, and its contents
            // changed.
            Notify(parentId,
                new ModelChangedDescriptor { ChangeType = ModelChangeType.ChildCountChanged, CountDelta = -1 },
                new ModelChangedDescriptor { ChangeType = ModelChangeType.FolderChanged });
        }

        public void NotifyPagesChanged(string affectedId) =>
            Notify(affectedId, new ModelChangedDescriptor { ChangeType = ModelChangeType.PagesChanged });

        public void NotifyStatusChanged(string affectedId, int newStatus) =>
            Notify(affectedId, new ModelChangedDescriptor { ChangeType = ModelChangeType.StatusChanged, NewStatus = newStatus });

        /// <summary>
        /// A null AffectedId marks a change tied to no single item: the main category, the root
        /// folder or newly scanned pages.
        /// </summary>
        public void NotifyMainCategoryChanged(CategoryType? category) =>
            Notify(null, new ModelChangedDescriptor { ChangeType = ModelChangeType.CategoryChanged, Category = category });

        public void NotifyRootFolderChanged() =>
            Notify(null, new ModelChangedDescriptor { ChangeType = ModelChangeType.FolderChanged });

        public void NotifyFolderChanged(string affectedId) =>
            Notify(affectedId, new ModelChangedDescriptor { ChangeType = ModelChangeType.FolderChanged });

        public void NotifyMultipleChanges(string affectedId, params ModelChangedDescriptor[] changes) =>
            Notify(affectedId, changes);

        public void NotifyCalendarUpdated(bool refreshEvents, bool refreshDiaryPages) =>
            OnMainThread(() => _eventAggregator.GetEvent<CalendarChangedEvent>()
                .Publish(new CalendarChangedPayload { RefreshEvents = refreshEvents, RefreshDiaryPage = refreshDiaryPages }));

        public void NotifyScannedPagesReady(HomeItemType itemType) =>
            Notify(null, new ModelChangedDescriptor { ChangeType = ModelChangeType.PagesScanned, ScannedPagesType = itemType });

        /// <summary>
        /// Here the id slot carries a model name, not an item id.
        /// </summary>
        public void NotifyReSync(string modelName) =>
            Notify(modelName, new ModelChangedDescriptor { ChangeType = ModelChangeType.SyncAgain });

        private void Notify(string affectedId, params ModelChangedDescriptor[] changes) =>
            OnMainThread(() => _eventAggregator.GetEvent<ModelChangedEvent>()
                .Publish(new ModelChangedPayload { AffectedId = affectedId, Changes = changes }));

        private static void OnMainThread(System.Action action)
        {
            // On the UI thread the event is published at once, before the call returns. From other
            // threads it is queued and arrives later, in queue order.
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(action);
            }
            else
            {
                action();
            }
        }
    }
}
