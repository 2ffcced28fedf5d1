// Stand-in for the Grial UI kit's views used by the pages (CardView, Checkbox, Repeater,
// AdaptableContentView); the kit is not to be had. They are Forms layouts: a card is a Grid whose
// corners and shadow are drawing only, the checkbox flips IsChecked on a tap, the repeater lays out
// one templated view per item.
using System.Collections;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    /// <summary>
    /// A card is a plain Grid, so its children take Row and Column like in any grid. CornerRadius
    /// and HasShadow are only stored.
    /// </summary>
    public class CardView : Grid
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(CardView), default(CornerRadius));

        /// <summary>
        /// The default is true, so every card counts as shadowed unless HasShadow is set to false.
        /// </summary>
        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(CardView), true);

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }
    }

    public class Checkbox : ContentView
    {
        /// <summary>
        /// The default binding mode is TwoWay, so a bound IsChecked writes each tap back to its
        /// source without a Mode in XAML.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(Checkbox), false, BindingMode.TwoWay);

        public Checkbox()
        {
            // The tap goes through the property setter, so bindings and change notifications see
            // every flip.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsChecked = !IsChecked) });
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }
    }

    public class Repeater : StackLayout
    {
        /// <summary>
        /// The value is forwarded to BindableLayout, which builds the layout's children from the
        /// items. Children are therefore not to be added by hand.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Repeater), null,
                propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(b, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Repeater), null,
                propertyChanged: (b, o, n) => BindableLayout.SetItemTemplate(b, (DataTemplate)n));

        /// <summary>
        /// SelectionMode and ScrollBarVisibility are held for the pages to set, and nothing here
        /// reads them.
        /// </summary>
        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(Repeater), SelectionMode.None);

        public static readonly BindableProperty ScrollBarVisibilityProperty =
            BindableProperty.Create(nameof(ScrollBarVisibility), typeof(ScrollBarVisibility), typeof(Repeater), ScrollBarVisibility.Default);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public ScrollBarVisibility ScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(ScrollBarVisibilityProperty);
            set => SetValue(ScrollBarVisibilityProperty, value);
        }
    }

    /// <summary>
    /// SizeName is only stored, and nothing here changes the content by it.
    /// </summary>
    public class AdaptableContentView : ContentView
    {
        /// <summary>The size the content is laid out for ("Small", "Mid", "Large").</summary>
        public static readonly BindableProperty SizeNameProperty =
            BindableProperty.Create(nameof(SizeName), typeof(string), typeof(AdaptableContentView), null);

        public string SizeName
        {
            get => (string)GetValue(SizeNameProperty);
            set => SetValue(SizeNameProperty, value);
        }
    }
}
