using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;

namespace Meldaza
{
    /// <summary>
    /// Runs a task without awaiting it at the call site: its end or failure goes to the given
    /// actions, and a failure nobody handles is tracked rather than lost.
    /// </summary>
    public static class TaskExtensions
    {
        public static async void DoAwait(this Task task, Action onSuccess = null, Action<Exception> onException = null, Action onFinally = null)
        {
            try
            {
                await task;
                onSuccess?.Invoke();
            }
            catch (Exception ex)
            {
                if (onException != null)
                {
                    onException(ex);
                }
                else
                {
                    CrashesHelper.TrackError(ex);
                }
            }
            finally
            {
                onFinally?.Invoke();
            }
        }

        /// <summary>
        /// The same for a task with a result, which goes to onSuccess.
        /// </summary>
        public static void DoAwait<T>(this Task<T> task, Action<T> onSuccess, Action<Exception> onException = null, Action onFinally = null)
        {
            task.ContinueWith(done => done.Result).DoAwait(() => onSuccess?.Invoke(task.Result), onException, onFinally);
        }

        public static void Forget(this Task task) => task.DoAwait();

        public static ObservableCollection<T> AsObservable<T>(this IEnumerable<T> items) => new ObservableCollection<T>(items ?? Array.Empty<T>());
    }

    public static class CrashesHelper
    {
        public static void TrackError(Exception exception)
        {
            Console.Error.WriteLine("[error] " + exception);
            Crashes.TrackError(exception);
        }
    }
}
