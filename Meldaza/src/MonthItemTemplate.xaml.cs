/*
 * Code-behind for a month item view that loads its compiled XAML and exposes one ICommand as a
 * bindable property.
 */
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MonthItemTemplate : ContentView
    {
        /// <summary>
        /// The default is null and binding is one-way, so a bound command flows from the source
        /// into the view, and TapCommand reads null until one is set.
        /// </summary>
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(MonthItemTemplate), null, BindingMode.OneWay);

        public MonthItemTemplate()
        {
            InitializeComponent();
        }

        public ICommand TapCommand
        {
            // Setting through SetValue lets bindings and change notification work, which a plain
            // backing field would not.
            set => SetValue(TapCommandProperty, value);
            get => (ICommand)GetValue(TapCommandProperty);
        }
    }
}
