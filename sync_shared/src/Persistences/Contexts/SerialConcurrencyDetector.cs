using Microsoft.EntityFrameworkCore.Infrastructure;
using System;
using System.Threading;

namespace sync_shared.Persistences.Contexts
{
    /// <summary>
    /// One AppDbContext serves every service, and the table syncs run on worker threads while the
    /// screens read: an operation started while another one runs waits for it to end instead of
    /// failing. The thread that holds the context may enter again, as EF's own detector allows.
    /// </summary>
    public class SerialConcurrencyDetector : IConcurrencyDetector
    {
        private static readonly TimeSpan MaxWait = TimeSpan.FromSeconds(30);
        private readonly object _lock = new object();
        private int _owner;
        private int _refCount;

        public ConcurrencyDetectorCriticalSectionDisposer EnterCriticalSection()
        {
            int thread = Environment.CurrentManagedThreadId;
            lock (_lock)
            {
                while (_refCount > 0 && _owner != thread)
                {
                    if (!Monitor.Wait(_lock, MaxWait))
                    {
                        throw new InvalidOperationException("A second operation was started on this context instance before a previous operation completed.");
                    }
                }
                _owner = thread;
                _refCount++;
            }
            return new ConcurrencyDetectorCriticalSectionDisposer(this);
        }

        public void ExitCriticalSection()
        {
            lock (_lock)
            {
                if (--_refCount == 0)
                {
                    _owner = 0;
                    Monitor.PulseAll(_lock);
                }
            }
        }
    }
}
