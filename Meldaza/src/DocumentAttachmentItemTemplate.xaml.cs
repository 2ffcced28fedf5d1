/*
 * A reusable list-item view built from XAML that lets callers plug in a left adorner view and a
 * description view and set the right icon's text, its visibility and the item icon's margin. Each
 * bindable property has a change callback that copies the new value into a named XAML element or
 * moves the supplied view into a grid. The named elements exist only after InitializeComponent, so
 * every callback depends on construction having finished.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentAttachmentItemTemplate : ContentView
    {

        /// <summary>
        /// Setting this swaps the adorner inside outerContainer through OnLeftAdronerViewChanged;
        /// null removes it.
        /// </summary>
        public static readonly BindableProperty LeftAdornerProperty = BindableProperty.Create(nameof(LeftAdorner), typeof(View), typeof(DocumentAttachmentItemTemplate), null,
             BindingMode.OneWay, null, propertyChanged: (b, o, n) => ((DocumentAttachmentItemTemplate)b).OnLeftAdronerViewChanged((View)o, (View)n));


        /// <summary>
        /// The supplied view is placed in container at row 1, column 1, directly after the title
        /// element.
        /// </summary>
        public static readonly BindableProperty DescriptionViewProperty = BindableProperty.Create(nameof(DescriptionView), typeof(View), typeof(DocumentAttachmentItemTemplate), null,
              BindingMode.OneWay, null, propertyChanged: (b, o, n) => ((DocumentAttachmentItemTemplate)b).OnDescriptionViewChanged((View)o, (View)n));


        public static readonly BindableProperty IsRightIconVisibleProperty = BindableProperty.Create(nameof(IsRightIconVisible), typeof(bool), typeof(DocumentAttachmentItemTemplate), true,
            BindingMode.OneWay, null, propertyChanged: (b, o, n) => ((DocumentAttachmentItemTemplate)b).OnRightIconVisibilityChanged());

        /// <summary>
        /// The default string is only a glyph code for rIcon's text.
        /// </summary>
        public static readonly BindableProperty RightIconProperty = BindableProperty.Create(nameof(RightIcon), typeof(string), typeof(DocumentAttachmentItemTemplate), "\uE941",
            BindingMode.OneWay, null, propertyChanged: (b, o, n) => ((DocumentAttachmentItemTemplate)b).OnRightIconChanged());


        /// <summary>
        /// Defaults to an 8-unit right margin and no margin on the other sides.
        /// </summary>
        public static readonly BindableProperty ItemIconMarginProperty = BindableProperty.Create(nameof(ItemIconMargin), typeof(Thickness), typeof(DocumentAttachmentItemTemplate), new Thickness(0, 0, 8, 0),
               BindingMode.OneWay, null, propertyChanged: (b, o, n) => ((DocumentAttachmentItemTemplate)b).OnIconThinknessChanged());

        public View LeftAdorner
        {
            get { return (View)GetValue(LeftAdornerProperty); }
            set { SetValue(LeftAdornerProperty, value); }
        }


        public View DescriptionView
        {
            get { return (View)GetValue(DescriptionViewProperty); }
            set { SetValue(DescriptionViewProperty, value); }
        }

        public bool IsRightIconVisible
        {
            get { return (bool)GetValue(IsRightIconVisibleProperty); }
            set { SetValue(IsRightIconVisibleProperty, value); }
        }

        public string RightIcon
        {
            get { return (string)GetValue(RightIconProperty); }
            set { SetValue(RightIconProperty, value); }
        }

        public Thickness ItemIconMargin
        {
            get { return (Thickness)GetValue(ItemIconMarginProperty); }
            set { SetValue(ItemIconMarginProperty, value); }
        }

        /// <summary>
        /// InitializeComponent must run first because the callbacks use named elements. The margin
        /// and icon text are then copied in so the defaults show before any change callback has
        /// run.
        /// </summary>
        public DocumentAttachmentItemTemplate()
        {
            InitializeComponent();
            this.OnIconThinknessChanged();
            this.OnRightIconChanged();
        }

        /// <summary>
        /// The old view is removed before the new one is added, so replacing an adorner never
        /// leaves both in the grid. Inserting at index 0 puts the new view first among the children
        /// as well as in column 0.
        /// </summary>
        void OnLeftAdronerViewChanged(View oldView, View newView)
        {
            if (oldView != null)
            {
                this.outerContainer.Children.Remove(oldView);
            }

            if (newView != null)
            {
                Grid.SetColumn(newView, 0);
                this.outerContainer.Children.Insert(0, newView);
            }
        }

        /// <summary>
        /// The insert index is found after the old view is removed, so it stays correct. For
        /// example, with the title at index 2 the new view goes in at 3. If the title were not
        /// among the children, IndexOf would return -1 and the view would go in at 0.
        /// </summary>
        void OnDescriptionViewChanged(View oldView, View newView)
        {
            if (oldView != null)
            {
                this.container.Children.Remove(oldView);
            }


            if (newView != null)
            {
                int indexToInsert = this.container.Children.IndexOf(this.title) + 1;
                Grid.SetColumn(newView, 1);
                Grid.SetRow(newView, 1);

                this.container.Children.Insert(indexToInsert, newView);
            }
        }

        /// <summary>
        /// This callback is the only place rIcon's visibility follows the property.
        /// </summary>
        void OnRightIconVisibilityChanged()
        {
            this.rIcon.IsVisible = this.IsRightIconVisible;
        }

        void OnRightIconChanged()
        {
            this.rIcon.Text = this.RightIcon;
        }

        /// <summary>
        /// Copies ItemIconMargin onto itemIcon. It runs on every change and once at construction.
        /// </summary>
        void OnIconThinknessChanged()
        {
            this.itemIcon.Margin = this.ItemIconMargin;
        }
    }
}
