/*
 * Displays a flash card with front and back images plus more-options and status elements,
 * configured through bindable properties. Each property's change callback copies the new value
 * onto named XAML children. The constructor applies the visibility and image-kind defaults itself,
 * because a default value does not raise a property-changed callback.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class FlashCardDetailItemTemplate : ContentView {

        public static readonly BindableProperty MoreOptionsVisibleProperty = BindableProperty.Create (nameof (MoreOptionsVisible), typeof (bool), typeof (FlashCardDetailItemTemplate), true,
            propertyChanged: (b, o, n) => ((FlashCardDetailItemTemplate)b).OnVisibilityChanged ());

        public static readonly BindableProperty StatusVisibleProperty = BindableProperty.Create (nameof (StatusVisible), typeof (bool), typeof (FlashCardDetailItemTemplate), true,
            propertyChanged: (b, o, n) => ((FlashCardDetailItemTemplate)b).OnVisibilityChanged ());

        public static readonly BindableProperty KindProperty = BindableProperty.Create (nameof (Kind), typeof (ImageKind), typeof (FlashCardDetailItemTemplate), ImageKind.FlashCard,
            propertyChanged: (b, o, n) => ((FlashCardDetailItemTemplate)b).OnKindChanged ());

        /// <summary>
        /// Defaults to 275; the grid row is only rebuilt when this value changes, since the
        /// constructor does not call the height callback.
        /// </summary>
        public static readonly BindableProperty FlashCardHeigthProperty = BindableProperty.Create (nameof (FlashCardHeigth), typeof (double), typeof (FlashCardDetailItemTemplate), 275d,
            propertyChanged: (b, o, n) => ((FlashCardDetailItemTemplate)b).OnFlashCardHeigthChanged ());

        public static double FlashcardHeigth;

        public FlashCardDetailItemTemplate () {
            // Must run before the two calls below, which use the named children that it creates.
            InitializeComponent ();
            OnVisibilityChanged ();
            OnKindChanged ();
        }

        public bool MoreOptionsVisible {
            set => SetValue (MoreOptionsVisibleProperty, value);
            get => (bool)GetValue (MoreOptionsVisibleProperty);
        }

        public bool StatusVisible {
            set => SetValue (StatusVisibleProperty, value);
            get => (bool)GetValue (StatusVisibleProperty);
        }

        public ImageKind Kind {
            set => SetValue (KindProperty, value);
            get => (ImageKind)GetValue (KindProperty);
        }

        public double FlashCardHeigth {
            set => SetValue (FlashCardHeigthProperty, value);
            get => (double)GetValue (FlashCardHeigthProperty);
        }

        /// <summary>
        /// Re-applies both flags on every call, so either property's callback keeps the two
        /// elements in step.
        /// </summary>
        void OnVisibilityChanged () {
            moreOptions.IsVisible = MoreOptionsVisible;
            status.IsVisible = StatusVisible;
        }

        /// <summary>
        /// One Kind drives both card faces, keeping front and back images of the same kind.
        /// </summary>
        void OnKindChanged () {
            FrontImage.Kind = Kind;
            BackImage.Kind = Kind;
        }

        void OnFlashCardHeigthChanged()
        {
            // Replaces all rows: with height 300 the first row is exactly 300 units tall and the
            // second, at one star, takes the remaining space.
            var rowDefinitionCollection = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(FlashCardHeigth, GridUnitType.Absolute) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
            };
            MainGrid.RowDefinitions = rowDefinitionCollection;
        }
    }
}
