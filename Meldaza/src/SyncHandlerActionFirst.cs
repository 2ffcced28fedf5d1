/*
 * Runs a main action first and then, if a sync delegate is given, synchronizes using that action's
 * result, updating the inherited Status and SyncCompleted values that a listener follows. The
 * action's result is returned whether the sync found changes, found nothing or was cancelled.
 */
namespace Meldaza
{
    using System.Threading;
    using System.Threading.Tasks;
    using Meldaza.Helpers;

    public class SyncHandlerActionFirst<TResult> : SynchHandlerBase
    {
        public SyncHandlerActionFirst(
            System.Func<Task<TResult>> action,
            System.Func<TResult, CancellationToken, Task<bool>> syncAction,
            bool canCancelSync,
            System.Func<int?> progress,
            int synchronizingMessageDelay = 10000)
            : base(canCancelSync, progress, synchronizingMessageDelay)
        {
            SyncAction = syncAction;
            if (syncAction != null)
            {
                SyncCompleted = true;
            }

            Action = action;
        }

        public System.Func<TResult, CancellationToken, Task<bool>> SyncAction { get; }

        public System.Func<Task<TResult>> Action { get; }

        public async Task<TResult> Execute()
        {
            var result = await Action();
            if (SyncAction != null)
            {
                // This local is captured by the delayed continuation below and set true at the
                // end, so the continuation can tell whether the sync already finished.
                var currentSyncCompleted = SyncCompleted = false;
                _syncCancellationSource = new CancellationTokenSource();
                Status = SynchronizationStatus.StartedNoVisible;

                try
                {
                    // The notice becomes visible only if the sync is still running after the
                    // delay: with the default 10000 ms, a 3 s sync never shows it, while a 12 s
                    // sync shows it at 10 s.
                    Task.Delay(_synchronizingMessageDisplayDelay, _syncCancellationSource.Token).ContinueWith(t =>
                    {
                        if (!currentSyncCompleted)
                        {
                            Status = SynchronizationStatus.StartedVisible;
                        }
                    }).DoAwait();

                    var syncResult = await SyncAction(result, _syncCancellationSource.Token);

                    // When the sync reports no change, Status stays StartedNoVisible unless the notice is already shown.
                    if (syncResult || Status == SynchronizationStatus.StartedVisible)
                    {
                        Status = SynchronizationStatus.Finished;
                    }
                }
                catch (TaskCanceledException)
                {
                    Status = SynchronizationStatus.Finished;
                }

                currentSyncCompleted = SyncCompleted = true;
            }
            else
            {
                SyncCompleted = true;
            }

            return result;
        }
    }
}
