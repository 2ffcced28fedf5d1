// Stand-in for Xamarin.CommunityToolkit's TouchEffect; the toolkit's NuGet build is not to be had
// here. Its Command is what the pages rely on: setting it gives the view a tap recognizer that runs
// the command (when the view is enabled and the command can run). The pressed look (opacity,
// scale, duration) is drawing only and is just held.
using System.Windows.Input;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]

namespace Xamarin.CommunityToolkit.Effects
{
    public static class TouchEffect
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null,
                propertyChanged: (b, o, n) => AddTapRecognizer(b as View));

        public static readonly BindableProperty PressedOpacityProperty =
            BindableProperty.CreateAttached("PressedOpacity", typeof(double), typeof(TouchEffect), 1d);

        public static readonly BindableProperty PressedScaleProperty =
            BindableProperty.CreateAttached("PressedScale", typeof(double), typeof(TouchEffect), 1d);

        public static readonly BindableProperty AnimationDurationProperty =
            BindableProperty.CreateAttached("AnimationDuration", typeof(int), typeof(TouchEffect), 0);

        private static readonly BindableProperty TapRecognizerProperty =
            BindableProperty.CreateAttached("TapRecognizer", typeof(TapGestureRecognizer), typeof(TouchEffect), null);

        public static ICommand GetCommand(BindableObject view) => (ICommand)view.GetValue(CommandProperty);
        public static void SetCommand(BindableObject view, ICommand value) => view.SetValue(CommandProperty, value);

        public static double GetPressedOpacity(BindableObject view) => (double)view.GetValue(PressedOpacityProperty);
        public static void SetPressedOpacity(BindableObject view, double value) => view.SetValue(PressedOpacityProperty, value);

        public static double GetPressedScale(BindableObject view) => (double)view.GetValue(PressedScaleProperty);
        public static void SetPressedScale(BindableObject view, double value) => view.SetValue(PressedScaleProperty, value);

        public static int GetAnimationDuration(BindableObject view) => (int)view.GetValue(AnimationDurationProperty);
        public static void SetAnimationDuration(BindableObject view, int value) => view.SetValue(AnimationDurationProperty, value);

        private static void AddTapRecognizer(View view)
        {
            if (view == null || view.GetValue(TapRecognizerProperty) != null)
            {
                return;
            }
            var tap = new TapGestureRecognizer
            {
                Command = new Command(
                    () => GetCommand(view).Execute(null),
                    () => view.IsEnabled && GetCommand(view)?.CanExecute(null) == true)
            };
            view.SetValue(TapRecognizerProperty, tap);
            view.GestureRecognizers.Add(tap);
        }
    }
}
