using System;
using System.Threading.Tasks;
using Prism.Mvvm;

namespace Meldaza.Models
{
    /// <summary>
    /// One line of an option sheet (OptionsPopupPage): its icon and title, red when it destroys
    /// something, and the action run when it is picked.
    /// </summary>
    public class OptionsPopupItem : BindableBase
    {
        public string Icon { get; set; }

        public string Title { get; set; }

        public bool IsDestructive { get; set; }

        /// <summary>
        /// The text of the option in the sheet.
        /// </summary>
        public virtual string DisplayTitle => Title;

        private bool _selected;

        /// <summary>
        /// The option shown as the one chosen (sort and filter sheets).
        /// </summary>
        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        public Action AssociatedAction { get; set; }

        public Func<Task> AssociatedActionAsync { get; set; }

        public virtual async Task ExecuteAction()
        {
            AssociatedAction?.Invoke();
            if (AssociatedActionAsync != null)
            {
                await AssociatedActionAsync();
            }
        }
    }

    /// <summary>
    /// An option carrying a value (a category, a sort order), with a count beside it and a mark
    /// on the one currently chosen.
    /// </summary>
    public class OptionsPopupItem<T> : OptionsPopupItem
    {
        private int? _itemQuantity;
        private bool _isCountVisible;

        public T Data { get; set; }

        public Action<T> AssociatedActionWithData { get; set; }

        public int? ItemQuantity
        {
            get => _itemQuantity;
            set => SetProperty(ref _itemQuantity, value);
        }

        public bool IsCountVisible
        {
            get => _isCountVisible;
            set => SetProperty(ref _isCountVisible, value);
        }

        public string SortOptionConstant { get; set; }

        public override string DisplayTitle => (IsCountVisible ? $"{Title} ({ItemQuantity})" : Title) + (Selected ? " *" : string.Empty);

        public override async Task ExecuteAction()
        {
            AssociatedActionWithData?.Invoke(Data);
            await base.ExecuteAction();
        }
    }
}
