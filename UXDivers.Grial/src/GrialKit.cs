// Stand-in for the Grial UI kit's start-up and culture service (GrialKit.Init, ICultureServiceLocator,
// ICultureService); the kit is not to be had. Init puts the culture service into DependencyService,
// where the app fetches it. Changing its culture refreshes every Translate binding. The kit's
// licence file is not read: that check is the kit vendor's, not this app's.
using System.Globalization;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    public interface ICultureService
    {
        CultureInfo CurrentCulture { get; }

        void SimulateCultureChange(CultureInfo culture);
    }

    public interface ICultureServiceLocator
    {
        ICultureService Service { get; }
    }

    public static class GrialKit
    {
        /// <summary>context and licenseResourceName are the platform's (an Activity on Android).</summary>
        public static void Init(object context, string licenseResourceName)
        {
            DependencyService.Register<ICultureServiceLocator, CultureServiceLocator>();
        }
    }

    internal sealed class CultureServiceLocator : ICultureServiceLocator
    {
        public ICultureService Service => CultureService.Instance;
    }

    internal sealed class CultureService : ICultureService
    {
        public static readonly CultureService Instance = new CultureService();

        /// <summary>The device's UI culture until the app picks one.</summary>
        public CultureInfo CurrentCulture { get; private set; } = CultureInfo.CurrentUICulture;

        public void SimulateCultureChange(CultureInfo culture)
        {
            CurrentCulture = culture;
            Translations.Instance.Refresh();
        }
    }
}
