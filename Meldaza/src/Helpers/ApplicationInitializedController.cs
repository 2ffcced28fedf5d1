using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Meldaza.Helpers
{
    /// <summary>
    /// Holds back what the platform asks before the app is ready (a deep link, a notification
    /// tap): it runs once the app, or its main page, says it is initialized, or at once after.
    /// </summary>
    public static class ApplicationInitializedController
    {
        private static readonly object Lock = new object();
        private static readonly List<Action> WaitingForApplication = new List<Action>();
        private static readonly List<Action> WaitingForMain = new List<Action>();
        private static bool _applicationInitialized;
        private static bool _mainInitialized;

        /// <summary>
        /// Calling it again does no harm: the first call already emptied the queue.
        /// </summary>
        public static Task MarkApplicationAsInitialized()
        {
            RunWaiting(WaitingForApplication, () => _applicationInitialized = true);
            return Task.CompletedTask;
        }

        public static Task MarkApplicationMainAsInitialized()
        {
            RunWaiting(WaitingForMain, () => _mainInitialized = true);
            return Task.CompletedTask;
        }

        public static void ExecuteOnceInitialized(Action action) => ExecuteOnce(action, WaitingForApplication, () => _applicationInitialized);

        public static void ExecuteOnceMainInitialized(Action action) => ExecuteOnce(action, WaitingForMain, () => _mainInitialized);

        private static void ExecuteOnce(Action action, List<Action> waiting, Func<bool> isInitialized)
        {
            lock (Lock)
            {
                if (!isInitialized())
                {
                    waiting.Add(action);
                    return;
                }
            }
            // Runs outside the lock, so a slow action does not hold up other threads queuing or
            // marking.
            action();
        }

        private static void RunWaiting(List<Action> waiting, Action markInitialized)
        {
            Action[] actions;
            lock (Lock)
            {
                // The flag is set under the same lock that queues actions. An action offered at
                // the same moment either lands in this copy or sees the flag and runs at once, so
                // none is lost or run twice.
                markInitialized();
                actions = waiting.ToArray();
                waiting.Clear();
            }
            foreach (var action in actions)
            {
                // A failing action is logged and does not stop the ones after it.
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    CrashesHelper.TrackError(ex);
                }
            }
        }
    }
}
