using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Meldaza.Helpers;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// A row of a list: its id, the tap and "..." commands, its selection while the list is in
    /// multi-selection, and the way it removes itself from the list. The view models' watchers
    /// find rows by Id.
    /// </summary>
    public abstract class ItemViewModelBase : BlockingBase
    {
        private readonly Func<ItemViewModelBase, Task> _itemTappedAction;
        private readonly Func<ItemViewModelBase, Task> _itemOptionsTappedAction;
        private readonly Action<ItemViewModelBase> _deleteItemFromParent;
        private bool _isSelected;

        protected ItemViewModelBase(string id, Func<ItemViewModelBase, Task> itemTappedAction, Func<ItemViewModelBase, Task> itemOptionsTappedAction,
            Action<ItemViewModelBase> deleteItemFromParent, MultiSelectionDelegate multiSelectionDelegate)
        {
            Id = id;
            _itemTappedAction = itemTappedAction;
            _itemOptionsTappedAction = itemOptionsTappedAction;
            _deleteItemFromParent = deleteItemFromParent;
            MultiSelectionDelegate = multiSelectionDelegate ?? DisabledMultiSelectionDelegate.Instance;
            ItemTappedCommand = new XCommand(OnItemTapped);
            ItemDotsTappedCommand = new XCommand(() => _itemOptionsTappedAction?.Invoke(this) ?? Task.CompletedTask);
        }

        public string Id { get; }

        public MultiSelectionDelegate MultiSelectionDelegate { get; }

        public ICommand ItemTappedCommand { get; }

        public ICommand ItemDotsTappedCommand { get; }

        /// <summary>
        /// Selected in a multi-selection; the list hears of each change.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (SetProperty(ref _isSelected, value))
                {
                    MultiSelectionDelegate.NotifySelectionChanged();
                }
            }
        }

        public void DeleteItemFromParent() => _deleteItemFromParent?.Invoke(this);

        /// <summary>
        /// In multi-selection a tap selects or unselects the row; otherwise it opens it.
        /// </summary>
        protected virtual Task OnItemTapped()
        {
            if (MultiSelectionDelegate.IsSelectionActive)
            {
                if (IsSelected || MultiSelectionDelegate.CanSelect(this))
                {
                    IsSelected = !IsSelected;
                }
                return Task.CompletedTask;
            }

            return _itemTappedAction?.Invoke(this) ?? Task.CompletedTask;
        }
    }

    /// <summary>
    /// A row over one DTO.
    /// </summary>
    public abstract class ItemViewModelBase<T> : ItemViewModelBase
    {
        protected ItemViewModelBase(string id, T dto, Func<ItemViewModelBase, Task> itemTappedAction, Func<ItemViewModelBase, Task> itemOptionsTappedAction,
            Action<ItemViewModelBase> deleteItemFromParent, MultiSelectionDelegate multiSelectionDelegate)
            : base(id, itemTappedAction, itemOptionsTappedAction, deleteItemFromParent, multiSelectionDelegate)
        {
            Dto = dto;
        }

        public T Dto { get; }
    }
}
