/*
 * Lets a selection host ask per item whether it may be selected and be told of changes; setting
 * IsSelectionActive to true raises a Prism property-change notification and then the stored
 * handler. A typed subclass filters by TItem, and a shared singleton reports selection as never
 * active.
 */
using System;
using Prism.Mvvm;

namespace Meldaza
{
	public class MultiSelectionAttachmentDelegate : BindableBase
	{
		private readonly Action _selectionChangedHandler;

		private readonly Func<object, bool> _canSelect;

		private bool _isSelectionActive;

		public MultiSelectionAttachmentDelegate(Action selectionChangedHandler, Func<object, bool> canSelect = null)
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
			// With no predicate, every item is selectable.
			return _canSelect == null || _canSelect(item);
		}
		
		public virtual bool IsSelectionActive
		{
			get => _isSelectionActive;
			set
			{
				SetProperty(ref _isSelectionActive, value);
				
				// Only setting true calls the handler, and it does so on every such set, even when
				// the value was already true.
				if (value)
				{
					NotifySelectionChanged();
				}
			}
		}
	}

	public class DisabledMultiSelectionAttachmentDelegate : MultiSelectionAttachmentDelegate
	{
		/// <summary>
		/// Single shared instance; the private constructor keeps others from being created.
		/// </summary>
		public static readonly DisabledMultiSelectionAttachmentDelegate Instance = new DisabledMultiSelectionAttachmentDelegate();

		private DisabledMultiSelectionAttachmentDelegate() : base(null, null)
		{
		}

		/// <summary>
		/// The getter reports false whatever the inherited setter stores.
		/// </summary>
		public override bool IsSelectionActive => false;
	}

	public class MultiSelectionAttachmentDelegate<TItem> : MultiSelectionAttachmentDelegate
	{
		private readonly Func<TItem,bool> _canSelect;

		public MultiSelectionAttachmentDelegate(Action selectionChangedHandler, Func<TItem, bool> canSelect = null) : base(selectionChangedHandler)
		{
			_canSelect = canSelect;
		}

		public override bool CanSelect(object item)
		{
			// An item not of type TItem makes this cast throw InvalidCastException.
			return _canSelect == null || _canSelect((TItem) item);
		}
	}
}
