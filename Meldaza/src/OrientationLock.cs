/*
 * Orientation choices for IOrientationLockService. Unspecified is zero, the enum's default value.
 */
namespace Meldaza
{
    public enum OrientationLock
    {
        Unspecified,
        Portrait,
        Landscape,
        ForwardLandscape,
        ReverseLandscape
    }
}
