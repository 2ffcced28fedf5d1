/*
 * Runs an optional sync delegate and then a follow-up action, tracking the sync in the inherited
 * Status and SyncCompleted values. One constructor takes a plain action and the other an action
 * that receives a SyncResult, and Execute calls whichever was given. The SyncResult it passes on
 * reports changes, no changes or cancellation.
 */
namespace Meldaza
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Meldaza.Helpers;

    public class SynchHandler : SynchHandlerBase
    {
        public SynchHandler(
            Func<CancellationToken, Task<bool>> syncAction,
            bool canCancelSync,
            Func<int?> progress,
            Func<Task> action,
            int synchronizingMessageDelay = 10000)
            : base(canCancelSync, progress, synchronizingMessageDelay)
        {
            this.SyncAction = syncAction;
            if (syncAction != null)
            {
                this.SyncCompleted = true;
            }

            this.Action = action;
        }

        public SynchHandler(
            Func<CancellationToken, Task<bool>> syncAction,
            bool canCancelSync,
            Func<int?> progress,
            Func<SyncResult, Task> actionWithSyncResult,
            int synchronizingMessageDelay = 10000)
            : base(canCancelSync, progress, synchronizingMessageDelay)
        {
            this.SyncAction = syncAction;
            if (syncAction != null)
            {
                this.SyncCompleted = true;
            }

            this.ActionWithSyncResult = actionWithSyncResult;
        }

        public Func<CancellationToken, Task<bool>> SyncAction { get; }

        public Func<Task> Action { get; }

        public Func<SyncResult, Task> ActionWithSyncResult { get; }

        public async Task Execute()
        {
            // Stays SyncCompletedNoChanges when no sync delegate is given or when the sync returns
            // false.
            var syncResult = Meldaza.SyncResult.SyncCompletedNoChanges;
            if (this.SyncAction != null)
            {
                var currentSyncCompleted = this.SyncCompleted = false;
                this._syncCancellationSource = new CancellationTokenSource();
                this.Status = SynchronizationStatus.StartedNoVisible;
                try
                {
                    // Waits _synchronizingMessageDisplayDelay milliseconds, then shows the notice
                    // only if the captured currentSyncCompleted is still false. The delay is not
                    // stopped when the sync ends, which is why the flag is checked.
                    Task.Delay(this._synchronizingMessageDisplayDelay, this._syncCancellationSource.Token).ContinueWith(t =>
                    {
                        if (!currentSyncCompleted)
                        {
                            this.Status = SynchronizationStatus.StartedVisible;
                        }
                    }).DoAwait();

                    // True means the sync changed data, which maps to SyncCompletedChanges below.
                    var hasChanged = await this.SyncAction(this._syncCancellationSource.Token);

                    if (hasChanged)
                    {
                        syncResult = Meldaza.SyncResult.SyncCompletedChanges;
                    }

                    // With no change the status stays StartedNoVisible, unless the notice is already shown.
                    if (hasChanged || this.Status == SynchronizationStatus.StartedVisible)
                    {
                        this.Status = SynchronizationStatus.Finished;
                    }
                }
                catch (TaskCanceledException)
                {
                    // Cancel fires the token; the follow-up action still runs afterwards and
                    // receives SyncCancelled.
                    syncResult = Meldaza.SyncResult.SyncCancelled;
                    this.Status = SynchronizationStatus.Finished;
                }

                currentSyncCompleted = this.SyncCompleted = true;
            }
            else
            {
                this.SyncCompleted = true;
            }

            // Each constructor sets only one of the two delegates, and this branch picks the one
            // that was given.
            if (this.ActionWithSyncResult != null)
            {
                await this.ActionWithSyncResult(syncResult);
            }
            else
            {
                await this.Action();
            }
        }
    }
}
