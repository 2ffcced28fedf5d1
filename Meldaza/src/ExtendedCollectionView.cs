/*
 * Extends CollectionView so that any change to FilterSelected scrolls back to the first item, and
 * so that a command made in the constructor flows out through ScrollToCommand for the bound source
 * to run.
 */
using Meldaza.Helpers;
using Xamarin.Forms;

namespace Meldaza
{
	public class ExtendedCollectionView:CollectionView
	{
		public static readonly BindableProperty FilterSelectedProperty = BindableProperty.Create(
			"FilterSelected", typeof(object),
			 typeof(ExtendedCollectionView), default(object));
		public object FilterSelected
		{
			get { return base.GetValue(FilterSelectedProperty); }
			set { base.SetValue(FilterSelectedProperty, value); }
		}	
		
		/// <summary>
		/// OneWayToSource pushes the constructor's command out to the bound source instead of
		/// reading one from it.
		/// </summary>
		public static readonly BindableProperty ScrollToCommandProperty = BindableProperty.Create(
			"ScrollToCommand", typeof(System.Windows.Input.ICommand),
			 typeof(ExtendedCollectionView), default(System.Windows.Input.ICommand), BindingMode.OneWayToSource);		

		public ExtendedCollectionView()
		{
			ScrollToCommand = new XCommand(ScrollToSelectedItem);
		}

		public System.Windows.Input.ICommand ScrollToCommand
		{
			get { return (System.Windows.Input.ICommand)GetValue(ScrollToCommandProperty); }
			set { SetValue(ScrollToCommandProperty, value); }
		}

		protected override void OnChildAdded(Element child)
		{
			base.OnChildAdded(child);
		}

		protected override void OnChildRemoved(Element child, int oldLogicalIndex)
		{
			base.OnChildRemoved(child, oldLogicalIndex);		
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName == nameof(FilterSelected))
			{
				// Index 0 with group index -1 targets the first item of an ungrouped list,
				// scrolled to without animation.
				ScrollTo(0,-1,ScrollToPosition.MakeVisible,false);
			}
		}

		void ScrollToSelectedItem()
		{
			// With nothing selected, running the command does nothing.
			if (SelectedItem != null)
			{				
				ScrollTo(SelectedItem, null, ScrollToPosition.MakeVisible, false);
			}
		}
	}
}
