/*
 * XCommand turns a plain action or a task-returning function into one Func<object, Task>, and
 * XCommand<T> first casts the parameter to T. Execute passes each call on to ExecuteAsync.
 * ExecuteAsync checks CanExecute, sets the busy flag and raises CanExecuteChanged. It then awaits
 * the work, logs any exception and clears the flag in the finally block.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Meldaza.Helpers
{
    /// <summary>
    /// The app's command: runs an action or an awaited task. While an awaited run is going on,
    /// further taps are ignored, so a double tap does not navigate or save twice.
    /// </summary>
    public class XCommand : ICommand
    {
        private readonly Func<object, Task> _execute;
        private readonly Func<object, bool> _canExecute;
        /// <summary>
        /// True only between the set and the finally block of ExecuteAsync.
        /// </summary>
        private bool _isExecuting;

        public XCommand(Action execute, Func<bool> canExecute = null)
            : this(_ => { execute(); return Task.CompletedTask; }, canExecute == null ? null : new Func<object, bool>(_ => canExecute()))
        {
        }

        public XCommand(Func<Task> execute, Func<bool> canExecute = null)
            : this(_ => execute(), canExecute == null ? null : new Func<object, bool>(_ => canExecute()))
        {
        }

        protected XCommand(Func<object, Task> execute, Func<object, bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool IsExecuting => _isExecuting;

        /// <summary>
        /// The busy flag is checked first, so the predicate is not called while a run is in
        /// progress.
        /// </summary>
        public bool CanExecute(object parameter) => !_isExecuting && (_canExecute == null || _canExecute(parameter));

        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }

        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            _isExecuting = true;
            // Raised after the flag is set, so bound controls read CanExecute as false and
            // disable.
            ChangeCanExecute();
            try
            {
                await _execute(parameter);
            }
            catch (Exception ex)
            {
                // The exception is logged and then swallowed, so a caller awaiting ExecuteAsync
                // never sees it.
                CrashesHelper.TrackError(ex);
            }
            finally
            {
                // This runs after a failure too; without it the command would stay disabled.
                _isExecuting = false;
                ChangeCanExecute();
            }
        }

        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The command with a parameter of type T (an item tapped in a list and the like).
    /// </summary>
    public class XCommand<T> : XCommand
    {
        public XCommand(Action<T> execute, Func<T, bool> canExecute = null)
            : base(p => { execute(Cast(p)); return Task.CompletedTask; }, canExecute == null ? null : new Func<object, bool>(p => canExecute(Cast(p))))
        {
        }

        public XCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
            : base(p => execute(Cast(p)), canExecute == null ? null : new Func<object, bool>(p => canExecute(Cast(p))))
        {
        }

        /// <summary>
        /// A null parameter or one of another type gives default(T), for example 0 when T is int.
        /// </summary>
        private static T Cast(object parameter) => parameter is T value ? value : default;
    }
}
