/*
 * Contract to lock the screen orientation to an OrientationLock value, or to unlock it.
 */
namespace Meldaza
{
    public interface IOrientationLockService
    {
        void LockOrientation(OrientationLock orientationLock);

        void UnlockOrientation(bool forcePortaitBeforeUnlockingOnIPhones = true);
    }
}
