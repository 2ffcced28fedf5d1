/*
 * Holds selection state for a bindable view model: an optional handler runs when selection turns
 * on, and an optional predicate decides which items may be selected, where no predicate lets every
 * item through. A shared disabled instance never reports selection as active, and a generic
 * subclass checks items through a typed predicate.
 */
using Prism.Mvvm;
using System;

namespace Meldaza
{
	public class MultiSelectionDelegate : BindableBase
	{
		private readonly Action _selectionChangedHandler;
		private readonly Func<object, bool> _canSelect;
		private bool _isSelectionActive;

		public MultiSelectionDelegate(Action selectionChangedHandler = null, Func<object, bool> canSelect = null)
		{
			_selectionChangedHandler = selectionChangedHandler;
			_canSelect = canSelect;
		}

		public void NotifySelectionChanged()
		{
			_selectionChangedHandler?.Invoke();
		}

		public virtual bool CanSelect(object item)
		{
			return _canSelect == null || _canSelect.Invoke(item);
		}

		public virtual bool IsSelectionActive
		{
			get => _isSelectionActive;
			set
			{
				// SetProperty raises PropertyChanged only when the value differs, but the handler
				// below still runs on every assignment of true.
				SetProperty(ref _isSelectionActive, value);
				if (value)
				{
					NotifySelectionChanged();
				}
			}
		}
	}

	public class DisabledMultiSelectionDelegate : MultiSelectionDelegate
	{
		private DisabledMultiSelectionDelegate() : base(null, null) { }

		/// <summary>
		/// Reading always yields false.
		/// </summary>
		public override bool IsSelectionActive => false;

		/// <summary>
		/// The private constructor makes this the only instance.
		/// </summary>
		public static readonly DisabledMultiSelectionDelegate Instance = new DisabledMultiSelectionDelegate();
	}

	public class MultiSelectionDelegate<TItem> : MultiSelectionDelegate
	{
		private readonly Func<TItem, bool> _canSelect;

		public MultiSelectionDelegate(Action selectionChangedHandler, Func<TItem, bool> canSelect = null)
			: base(selectionChangedHandler, null)
		{
			_canSelect = canSelect;
		}

		public override bool CanSelect(object item)
		{
			// An item not of type TItem makes the cast throw rather than return false.
			return _canSelect == null || _canSelect.Invoke((TItem)item);
		}
	}
}
