/*
 * Holds the shared state of a sync run for a loader UI: whether cancelling is possible, the
 * progress and a status. Every actual change of SyncCompleted or Status is reported to one
 * registered listener on the main thread. Subclasses create _syncCancellationSource when a sync
 * starts and read _synchronizingMessageDisplayDelay to time the notice.
 */
namespace Meldaza
{
    using System;
    using System.Threading;
    using Xamarin.Forms;

    public abstract class SynchHandlerBase : ILoaderSynchronizationHandler
    {
        /// <summary>
        /// In milliseconds, as subclasses pass it to Task.Delay; 10000 is ten seconds.
        /// </summary>
        protected const int DefaultSynchronizingMessageDislpayDelay = 10000;

        protected CancellationTokenSource _syncCancellationSource;

        private bool _syncCompleted;

        private SynchronizationStatus _syncStatus;

        private Action _notifyVisibilityChanged;
        private Func<int?> _progress;
        protected int _synchronizingMessageDisplayDelay;

        public SynchHandlerBase(bool canCancelSync, Func<int?> progress, int synchronizingMessageDelay = DefaultSynchronizingMessageDislpayDelay)
        {
            CanCancelSync = canCancelSync;
            _progress = progress;
            _synchronizingMessageDisplayDelay = synchronizingMessageDelay;
        }

        public bool SyncCompleted
        {
            get
            {
                return _syncCompleted;
            }

            set
            {
                if (_syncCompleted != value)
                {
                    _syncCompleted = value;
                    NotifyVisibilityChanged();
                }
            }
        }

        public bool CanCancelSync { get; }
        public int? Progress
        {
            get
            {
                // With no progress delegate, the progress reads as 0 rather than null.
                if (_progress == null)
                {
                    return 0;
                }

                return _progress();
            }
        }

        /// <summary>
        /// Once the sync completes, Cancel does nothing even if cancelling is allowed.
        /// </summary>
        public bool CanCancel => CanCancelSync && !SyncCompleted;

        public SynchronizationStatus Status
        {
            get
            {
                return _syncStatus;
            }

            set
            {
                if (_syncStatus != value)
                {
                    _syncStatus = value;
                    NotifyVisibilityChanged();
                }

            }
        }

        public void Cancel()
        {
            if (CanCancel)
            {
                // The source exists only after a sync has started, hence the null check.
                _syncCancellationSource?.Cancel();
            }
        }

        public void SetVisibilityChangedHandler(Action notifyVisibilityChanged)
        {
            _notifyVisibilityChanged = notifyVisibilityChanged;
            // Invoked at once on the caller's thread, so the new listener sees the current state.
            _notifyVisibilityChanged?.Invoke();
        }

        private void NotifyVisibilityChanged()
        {
            // Read once into a local so the null check and the dispatch use the same delegate.
            var notifyVisibilityChanged = _notifyVisibilityChanged;
            if (notifyVisibilityChanged != null)
            {
                Device.BeginInvokeOnMainThread(notifyVisibilityChanged);
            }
        }
    }
}
