// Stand-in for the Grial UI kit's OnOrientationBaseExtension<T> (the kit is not to be had), the base
// that OnOrientationExtension<T> needs: one bindable property per orientation/device case, and the
// value for the current orientation and idiom, falling back to the orientation alone, then Default.
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace UXDivers.Grial
{
    /// <summary>
    /// The value is chosen once, when the XAML is loaded, so rotating the device later does not
    /// change it.
    /// </summary>
    public abstract class OnOrientationBaseExtension<T> : BindableObject, IMarkupExtension<T>
    {
        protected enum Which
        {
            Portrait,
            Landscape,
            PortraitPhone,
            PortraitTablet,
            PortraitDesktop,
            LandscapePhone,
            LandscapeTablet,
            LandscapeDesktop,
            Default
        }

        /// <summary>
        /// The array index is the enum value. This works only while Which keeps sequential values
        /// from 0 in declaration order, since GetNames lists the names by value. Being static in a
        /// generic type, there is one array per T.
        /// </summary>
        private static readonly BindableProperty[] Properties = Enum.GetNames(typeof(Which))
            .Select(name => BindableProperty.Create(name, typeof(T), typeof(OnOrientationBaseExtension<T>), default(T)))
            .ToArray();

        public abstract T Portrait { get; set; }
        public abstract T Landscape { get; set; }
        public abstract T PortraitPhone { get; set; }
        public abstract T PortraitTablet { get; set; }
        public abstract T PortraitDesktop { get; set; }
        public abstract T LandscapePhone { get; set; }
        public abstract T LandscapeTablet { get; set; }
        public abstract T LandscapeDesktop { get; set; }
        public abstract T Default { get; set; }

        protected BindableProperty GetProperty(Which which) => Properties[(int)which];

        protected T GetPropertyValue(Which which) => (T)GetValue(GetProperty(which));

        public T ProvideValue(IServiceProvider serviceProvider)
        {
            var landscape = Device.Info.CurrentOrientation.IsLandscape();
            // Any idiom other than Tablet or Desktop, the phone included, takes the phone case.
            var specific = Device.Idiom switch
            {
                TargetIdiom.Tablet => landscape ? Which.LandscapeTablet : Which.PortraitTablet,
                TargetIdiom.Desktop => landscape ? Which.LandscapeDesktop : Which.PortraitDesktop,
                _ => landscape ? Which.LandscapePhone : Which.PortraitPhone
            };
            // The idiom-specific value wins over the orientation-only one. IsSet tells an explicit
            // default(T), such as 0 or null, apart from an unset property.
            foreach (var which in new[] { specific, landscape ? Which.Landscape : Which.Portrait })
            {
                if (IsSet(GetProperty(which)))
                {
                    return GetPropertyValue(which);
                }
            }
            // Default is returned even when unset, which then yields default(T).
            return GetPropertyValue(Which.Default);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
