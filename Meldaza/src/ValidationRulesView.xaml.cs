/*
 * A Xamarin.Forms view, with its XAML compiled at build time, that exposes a bindable Rules
 * sequence, null by default.
 */
using System.Collections;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValidationRulesView : ContentView
    {
        public IEnumerable Rules
        {
            get => (IEnumerable)GetValue(RulesProperty);
            set => SetValue(RulesProperty, value);
        }

        /// <summary>
        /// Registered one-way with no change or validation callbacks, so a new Rules value runs no
        /// code in this class.
        /// </summary>
        public static readonly BindableProperty RulesProperty =
            BindableProperty.Create("Rules", typeof(IEnumerable), typeof(ValidationRulesView), defaultValue: null, BindingMode.OneWay, null, null, null, null, null);

        public ValidationRulesView()
        {
            // Builds the XAML-defined children.
            InitializeComponent();
        }
    }
}
