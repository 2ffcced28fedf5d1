// Stand-ins for the Android head's [Dependency] services: the orientation lock, the keyboard, the
// absolute position of a view on the screen.
using Meldaza.Services.Api;
using Xamarin.Forms;

namespace Meldaza.Host.Platform
{
    /// <summary>The screen is printed the same way in every orientation: the lock is only kept.</summary>
    public class OrientationLockService : IOrientationLockService
    {
        public OrientationLock Current { get; private set; } = OrientationLock.Unspecified;

        public void LockOrientation(OrientationLock orientationLock) => Current = orientationLock;

        public void UnlockOrientation(bool forcePortaitBeforeUnlockingOnIPhones = true) => Current = OrientationLock.Unspecified;
    }

    /// <summary>Text is typed at the terminal: no on-screen keyboard ever opens.</summary>
    public class KeyboardServices : IKeyboardServices
    {
        public event EventHandler<double> KeyboardHeightChanged;
    }

    public class AbsolutePosition : IAbsolutePosition
    {
        public double GetXAbsolutePosition(VisualElement view)
        {
            double x = 0;
            for (Element e = view; e is VisualElement v; e = e.Parent) x += v.X;
            return x;
        }
    }
}
