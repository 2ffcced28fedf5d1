// Stand-in for the Grial UI kit's Effects and WrapPanel attached properties (the kit is not to be
// had). Shadows, rounded corners, gradients and the iOS safe area are drawing only: with no screen
// the properties hold what the pages set and draw nothing, as the safe area does on Android.
using Xamarin.Forms;

namespace UXDivers.Grial
{
    /// <summary>
    /// Flags combine bitwise: AllExceptBottom is 1|4|8 = 13, and All is 15.
    /// </summary>
    [Flags]
    public enum IOSSafeArea
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
        AllExceptBottom = Top | Left | Right,
        All = Top | Bottom | Left | Right
    }

    /// <summary>
    /// These are attached properties. XAML finds "Effects.Shadow" and the others through the static
    /// Get and Set pairs, so each property needs both methods under its exact name.
    /// </summary>
    public static class Effects
    {
        /// <summary>
        /// Each effect property is only stored, and its default means the effect is off.
        /// </summary>
        public static readonly BindableProperty ShadowProperty =
            BindableProperty.CreateAttached("Shadow", typeof(bool), typeof(Effects), false);

        public static readonly BindableProperty ShadowOpacityProperty =
            BindableProperty.CreateAttached("ShadowOpacity", typeof(double), typeof(Effects), 0d);

        public static readonly BindableProperty ShadowSizeProperty =
            BindableProperty.CreateAttached("ShadowSize", typeof(double), typeof(Effects), 0d);

        /// <summary>
        /// This is one double for all corners, unlike CardView.CornerRadius, which is a
        /// CornerRadius per corner.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached("CornerRadius", typeof(double), typeof(Effects), 0d);

        /// <summary>
        /// The default is None, so no view gets safe-area padding unless a page asks for it.
        /// </summary>
        public static readonly BindableProperty ApplyIOSSafeAreaAsPaddingProperty =
            BindableProperty.CreateAttached("ApplyIOSSafeAreaAsPadding", typeof(IOSSafeArea), typeof(Effects), IOSSafeArea.None);

        /// <summary>Set from the app's "PageBackgroundGradient" resource.</summary>
        public static readonly BindableProperty BackgroundGradientProperty =
            BindableProperty.CreateAttached("BackgroundGradient", typeof(object), typeof(Effects), null);

        public static bool GetShadow(BindableObject view) => (bool)view.GetValue(ShadowProperty);
        public static void SetShadow(BindableObject view, bool value) => view.SetValue(ShadowProperty, value);

        public static double GetShadowOpacity(BindableObject view) => (double)view.GetValue(ShadowOpacityProperty);
        public static void SetShadowOpacity(BindableObject view, double value) => view.SetValue(ShadowOpacityProperty, value);

        public static double GetShadowSize(BindableObject view) => (double)view.GetValue(ShadowSizeProperty);
        public static void SetShadowSize(BindableObject view, double value) => view.SetValue(ShadowSizeProperty, value);

        public static double GetCornerRadius(BindableObject view) => (double)view.GetValue(CornerRadiusProperty);
        public static void SetCornerRadius(BindableObject view, double value) => view.SetValue(CornerRadiusProperty, value);

        public static IOSSafeArea GetApplyIOSSafeAreaAsPadding(BindableObject view) => (IOSSafeArea)view.GetValue(ApplyIOSSafeAreaAsPaddingProperty);
        public static void SetApplyIOSSafeAreaAsPadding(BindableObject view, IOSSafeArea value) => view.SetValue(ApplyIOSSafeAreaAsPaddingProperty, value);

        public static object GetBackgroundGradient(BindableObject view) => view.GetValue(BackgroundGradientProperty);
        public static void SetBackgroundGradient(BindableObject view, object value) => view.SetValue(BackgroundGradientProperty, value);
    }

    public static class WrapPanel
    {
        /// <summary>Where an item goes in its wrap panel ("End").</summary>
        public static readonly BindableProperty PositionProperty =
            BindableProperty.CreateAttached("Position", typeof(string), typeof(WrapPanel), null);

        public static string GetPosition(BindableObject view) => (string)view.GetValue(PositionProperty);
        public static void SetPosition(BindableObject view, string value) => view.SetValue(PositionProperty, value);
    }
}
