/*
 * A reusable view that copies its two bindable properties, an icon string and a visibility flag,
 * onto the rIcon element whenever either one changes, so bindings on the template drive that
 * element.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoteItemTemplate : ContentView
    {
        /// <summary>
        /// Both properties share the same change callback, so setting either one reapplies both
        /// values together.
        /// </summary>
        public static readonly BindableProperty RightIconProperty =
            BindableProperty.Create(nameof(RightIcon), typeof(string),
                typeof(NoteItemTemplate), default(string),
                propertyChanged: (b, o, n) => ((NoteItemTemplate)b).OnRightIconChanged());

        public static readonly BindableProperty IsRightIconVisibleProperty =
            BindableProperty.Create(nameof(IsRightIconVisible), typeof(bool),
                typeof(NoteItemTemplate), false,
                propertyChanged: (b, o, n) => ((NoteItemTemplate)b).OnRightIconChanged());

        public NoteItemTemplate()
        {
            InitializeComponent();

            // Runs once after InitializeComponent, because rIcon exists only from then on and the
            // default values raise no change callback.
            this.OnRightIconChanged();
        }

        public string RightIcon
        {
            set => SetValue(RightIconProperty, value);
            get => (string)GetValue(RightIconProperty);
        }

        public bool IsRightIconVisible
        {
            set => SetValue(IsRightIconVisibleProperty, value);
            get => (bool)GetValue(IsRightIconVisibleProperty);
        }

        /// <summary>
        /// Pushes the current values to rIcon; with the defaults, rIcon is hidden and its Text is
        /// null.
        /// </summary>
        void OnRightIconChanged()
        {
            rIcon.IsVisible = this.IsRightIconVisible;
            rIcon.Text = this.RightIcon;
        }
    }
}
