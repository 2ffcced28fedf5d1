using main_shared.ModelsDTO.Attributes;
using Meldaza.Models;

namespace Meldaza.Services
{
    /// <summary>
    /// Broadcasts changes to models so that open views can update without reloading everything.
    /// </summary>
    public interface IModelChangeNotifier
    {
        void NotifyRename(string affectedId, string newName);
        void NotifyChangeColor(string affectedId, int? newColor);
        /// <summary>
        /// countDelta is signed, for example -2 when two children are removed.
        /// </summary>
        void NotifyChildCountChanged(string affectedId, int countDelta);
        /// <summary>
        /// Moving 3 items takes 3 from the origin; the target is told its content changed (its
        /// callers add the 3 to the target themselves).
        /// </summary>
        void NotifyMove(string originId, string targetId, int countDelta);
        void NotifyDeleted(string affectedId);
        /// <summary>
        /// This overload also names the parent, so the parent's view can update its own list.
        /// </summary>
        void NotifyDeleted(string affectedId, string parentId);
        void NotifyPagesChanged(string affectedId);
        void NotifyStatusChanged(string affectedId, int newStatus);
        void NotifyMainCategoryChanged(CategoryType? category = null);
        void NotifyRootFolderChanged();
        void NotifyFolderChanged(string affectedId);
        /// <summary>
        /// Groups several changes to one item into a single notification.
        /// </summary>
        void NotifyMultipleChanges(string affectedId, params ModelChangedDescriptor[] changes);
        void NotifyCalendarUpdated(bool refreshEvents = true, bool refreshDiaryPages = false);
        void NotifyScannedPagesReady(HomeItemType itemType);
        void NotifyReSync(string modelName);
    }
}

namespace Meldaza
{
    /// <summary>
    /// One value per kind of change, in the Meldaza namespace rather than beside the notifier
    /// contract.
    /// </summary>
    public enum ModelChangeType
    {
        Rename,
        ChangeColor,
        ChildCountChanged,
        Deleted,
        PagesChanged,
        StatusChanged,
        FolderChanged,
        CategoryChanged,
        PagesScanned,
        SyncAgain,
        Created
    }
}
