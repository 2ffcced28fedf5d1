/*
 * A reusable item view whose content is set through three bindable properties on the XAML-built
 * layout. Setting LeftAdorner swaps a view in and out of column 0 of outerContainer.
 * IsRightIconVisible is copied onto rIcon. DescriptionView only stores its value here and has no
 * change handler in this code.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza {
    // [XamlFilePath("Views/Main/ItemTemplates/TrashItemTemplate.xaml")]: XamlG generates it from TrashItemTemplate.xaml
    public partial class TrashItemTemplate : ContentView {
        public TrashItemTemplate() {
            InitializeComponent();
        }

        /// <summary>
        /// The change callback receives the old and new values, so the handler can remove the
        /// previous adorner before adding the new one.
        /// </summary>
        public static readonly BindableProperty LeftAdornerProperty =
            BindableProperty.Create(
                propertyName: "LeftAdorner",
                returnType: typeof(View),
                declaringType: typeof(TrashItemTemplate),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (b, o, n) => {
                    ((TrashItemTemplate)b).OnLeftAdronerViewChanged(
                        (View)o, (View)n);
                });

        public View LeftAdorner {
            get { return (View)GetValue(LeftAdornerProperty); }
            set { SetValue(LeftAdornerProperty, value); }
        }

        public static readonly BindableProperty DescriptionViewProperty =
            BindableProperty.Create(
                propertyName: "DescriptionView",
                returnType: typeof(View),
                declaringType: typeof(TrashItemTemplate),
                defaultBindingMode: BindingMode.OneWay);

        public View DescriptionView {
            get { return (View)GetValue(DescriptionViewProperty); }
            set { SetValue(DescriptionViewProperty, value); }
        }

        /// <summary>
        /// The default is true, and the callback fires only when the value actually changes.
        /// Assigning true while the default is still in place therefore never calls
        /// OnRightIconChanged, and rIcon keeps whatever visibility it was built with.
        /// </summary>
        public static readonly BindableProperty IsRightIconVisibleProperty =
            BindableProperty.Create(
                propertyName: "IsRightIconVisible",
                returnType: typeof(bool),
                declaringType: typeof(TrashItemTemplate),
                defaultValue: true,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (b, o, n) => {
                    ((TrashItemTemplate)b).OnRightIconChanged();
                });

        public bool IsRightIconVisible {
            get { return (bool)GetValue(IsRightIconVisibleProperty); }
            set { SetValue(IsRightIconVisibleProperty, value); }
        }

        /// <summary>
        /// Removing the old view first ensures that at most one adorner set through this property
        /// sits in column 0. If the new value is null, the old adorner is cleared and nothing
        /// replaces it.
        /// </summary>
        private void OnLeftAdronerViewChanged(View oldView, View newView) {
            if (oldView != null) {
                outerContainer.Children.Remove(oldView);
            }

            if (newView != null) {
                Grid.SetColumn(newView, 0);
                // Inserting at index 0 puts the adorner first in the child order, so any later
                // children in the same cell are drawn over it.
                outerContainer.Children.Insert(0, newView);
            }
        }

        private void OnRightIconChanged() {
            rIcon.IsVisible = IsRightIconVisible;
        }
    }
}
