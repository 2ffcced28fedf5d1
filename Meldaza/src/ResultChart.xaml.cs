/*
 * A view whose layout comes from compiled XAML, exposing an array of chart items as a bindable
 * property.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultChart : ContentView
    {
        /// <summary>
        /// No default is given, so Items is null until a binding or caller sets it.
        /// </summary>
        public static readonly BindableProperty ItemsProperty =
        BindableProperty.Create(nameof(Items), typeof(ResultChartItem[]), typeof(ResultChart));

        public ResultChartItem[] Items
        {
            get => (ResultChartItem[])GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public ResultChart()
        {
            InitializeComponent();
        }
    }
}
