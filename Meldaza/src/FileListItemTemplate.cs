/*
 * Keeps a right-hand icon element of a content view in step with two bindable properties, the icon
 * text and whether it shows. Both properties share one change callback that copies their current
 * values onto the element, and the constructor runs that copy once so the defaults apply before
 * any binding changes them.
 */
using Xamarin.Forms;

namespace Meldaza
{
    public partial class FileListItemTemplate : ContentView
    {
        /// <summary>
        /// With no default value given, RightIcon starts as null until something sets it.
        /// </summary>
        public static readonly BindableProperty RightIconProperty =
            BindableProperty.Create(
                nameof(RightIcon),
                typeof(string),
                typeof(FileListItemTemplate),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((FileListItemTemplate)b).OnRightIconChanged());

        public string RightIcon
        {
            get => (string)GetValue(RightIconProperty);
            set => SetValue(RightIconProperty, value);
        }

        public static readonly BindableProperty IsRightIconVisibleProperty =
            BindableProperty.Create(
                nameof(IsRightIconVisible),
                typeof(bool),
                typeof(FileListItemTemplate),
                false,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((FileListItemTemplate)b).OnRightIconChanged());

        public bool IsRightIconVisible
        {
            get => (bool)GetValue(IsRightIconVisibleProperty);
            set => SetValue(IsRightIconVisibleProperty, value);
        }

        public FileListItemTemplate()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which creates rIcon from the layout.
            OnRightIconChanged();
        }

        /// <summary>
        /// Reads both properties each time, so a change to either one refreshes visibility and text
        /// together.
        /// </summary>
        private void OnRightIconChanged()
        {
            rIcon.IsVisible = IsRightIconVisible;
            rIcon.Text = RightIcon;
        }
    }
}
