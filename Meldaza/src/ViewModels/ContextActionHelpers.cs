namespace Meldaza.ViewModels
{
    // The constructors of the context helpers: the popup navigation and the menus, as their
    // callers pass them.
    public partial class FolderItemContextActionHelper
    {
        public FolderItemContextActionHelper(IPopupNavigation popupNavigation, params ContextActionMenu<FolderItemViewModel>[] handlers) : base(popupNavigation, handlers)
        {
        }
    }

    public partial class MemoContextActionHelper
    {
        public MemoContextActionHelper(IPopupNavigation popupNavigation, params ContextActionMenu<MemoViewModel>[] handlers) : base(popupNavigation, handlers)
        {
        }
    }

    public partial class SharedItemContextActionHelper
    {
        public SharedItemContextActionHelper(IPopupNavigation popupNavigation, params ContextActionMenu<SharedItemViewModel>[] handlers) : base(popupNavigation, handlers)
        {
        }
    }
}
