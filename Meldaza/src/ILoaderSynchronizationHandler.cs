/*
 * Contract for what a loader shows: whether it can cancel, a status, optional progress, and a
 * visibility callback.
 */
using System;

namespace Meldaza
{
    public interface ILoaderSynchronizationHandler
    {
        bool CanCancel { get; }
        SynchronizationStatus Status { get; }
        int? Progress { get; }
        void Cancel();
        void SetVisibilityChangedHandler(Action notifyVisibilityChanged);
    }
}
