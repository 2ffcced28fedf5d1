/*
 * Builds a reusable list-item view around named XAML children (outerContainer, container, title,
 * rIcon, itemIcon) and drives them through bindable properties. Each property's change callback
 * pushes its new value into one of those children. The two View properties splice caller-supplied
 * views into the grids, while the string, bool and Thickness properties set text, visibility and
 * margin. Every callback touches named children, so InitializeComponent must have run before any
 * of them fire.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentItemTemplate : ContentView
    {
        public DocumentItemTemplate()
        {
            // Creates the named children that every change callback below reaches, so it has to
            // come first.
            InitializeComponent();
            // Change callbacks do not fire for a property's default value, so the default margin
            // and icon text are copied into the children by hand here.
            OnIconThinknessChanged();
            OnRightIconChanged();
        }

        /// <summary>
        /// Has no default view; the callback gets both the previous and the new view so the old one
        /// can be detached before the new one goes in.
        /// </summary>
        public static readonly BindableProperty LeftAdornerProperty =
            BindableProperty.Create(
                nameof(LeftAdorner),
                typeof(View),
                typeof(DocumentItemTemplate),
                null,
                BindingMode.TwoWay,
                null,
                (b, o, n) => ((DocumentItemTemplate)b).OnLeftAdronerViewChanged((View)o, (View)n)
            );

        public View LeftAdorner
        {
            get { return (View)GetValue(LeftAdornerProperty); }
            set { SetValue(LeftAdornerProperty, value); }
        }

        /// <summary>
        /// Removing the old view first keeps the grid from holding both at once. Insertion at index
        /// 0 makes the adorner first in child order, and column 0 places it at the left. Assigning
        /// null only removes.
        /// </summary>
        void OnLeftAdronerViewChanged(View oldView, View newView)
        {
            if (oldView != null)
                outerContainer.Children.Remove(oldView);
            if (newView != null)
            {
                Grid.SetColumn(newView, 0);
                outerContainer.Children.Insert(0, newView);
            }
        }


        public static readonly BindableProperty DescriptionViewProperty =
             BindableProperty.Create(
                 nameof(DescriptionView),
                 typeof(View),
                 typeof(DocumentItemTemplate),
                 null,
                 BindingMode.TwoWay,
                 null,
                 (b, o, n) => ((DocumentItemTemplate)b).OnDescriptionViewChanged((View)o, (View)n)
             );

        public View DescriptionView
        {
            get { return (View)GetValue(DescriptionViewProperty); }
            set { SetValue(DescriptionViewProperty, value); }
        }

        /// <summary>
        /// Puts the view in row 1, column 1, directly after title in child order. If title is child
        /// 2, the description becomes child 3. If title is not in container, IndexOf gives -1 and
        /// the view is inserted at position 0.
        /// </summary>
        void OnDescriptionViewChanged(View oldView, View newView)
        {
            if (oldView != null)
                container.Children.Remove(oldView);
            if (newView != null)
            {
                int titleIndex = container.Children.IndexOf(title);
                Grid.SetColumn(newView, 1);
                Grid.SetRow(newView, 1);
                container.Children.Insert(titleIndex + 1, newView);
            }
        }

        public static readonly BindableProperty IsRightIconVisibleProperty =
             BindableProperty.Create(
                 nameof(IsRightIconVisible),
                 typeof(bool),
                 typeof(DocumentItemTemplate),
                 true,
                 BindingMode.TwoWay,
                 null,
                 (b, o, n) => ((DocumentItemTemplate)b).OnRightIconVisibilityChanged()
             );

        public bool IsRightIconVisible
        {
            get { return (bool)GetValue(IsRightIconVisibleProperty); }
            set { SetValue(IsRightIconVisibleProperty, value); }
        }

        /// <summary>
        /// The default true is not copied in the constructor, so rIcon keeps its XAML visibility
        /// until this property is set.
        /// </summary>
        void OnRightIconVisibilityChanged()
        {
            rIcon.IsVisible = IsRightIconVisible;
        }

        /// <summary>
        /// The default is a one-character string that the constructor copies into rIcon's text.
        /// </summary>
        public static readonly BindableProperty RightIconProperty =
             BindableProperty.Create(
                 nameof(RightIcon),
                 typeof(string),
                 typeof(DocumentItemTemplate),
                 "\uE941",
                 BindingMode.TwoWay,
                 null,
                 (b, o, n) => ((DocumentItemTemplate)b).OnRightIconChanged()
             );

        public string RightIcon
        {
            get { return (string)GetValue(RightIconProperty); }
            set { SetValue(RightIconProperty, value); }
        }

        void OnRightIconChanged()
        {
            rIcon.Text = RightIcon;
        }

        /// <summary>
        /// The default leaves 8 units of space to the right of itemIcon and none on the other
        /// sides.
        /// </summary>
        public static readonly BindableProperty ItemIconMarginProperty =
           BindableProperty.Create(
               nameof(ItemIconMargin),
               typeof(Thickness),
               typeof(DocumentItemTemplate),
               new Thickness(0, 0, 8, 0),
               BindingMode.TwoWay,
               null,
               (b, o, n) => ((DocumentItemTemplate)b).OnIconThinknessChanged()
           );

        public Thickness ItemIconMargin
        {
            get { return (Thickness)GetValue(ItemIconMarginProperty); }
            set { SetValue(ItemIconMarginProperty, value); }
        }

        void OnIconThinknessChanged()
        {
            itemIcon.Margin = ItemIconMargin;
        }

    }
}
