/*
 * Loader sync states with explicit values. StartedNoVisible is zero, the default.
 */
namespace Meldaza
{
    public enum SynchronizationStatus
    {
        StartedNoVisible = 0,
        StartedVisible = 1,
        Finished = 2
    }
}
