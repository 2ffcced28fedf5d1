// Stand-in for Prism.Commands' DelegateCommand: an ICommand running the given action when its
// can-execute function (if any) allows it.
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true) { }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public event EventHandler CanExecuteChanged;

        public void Execute() => _executeMethod();

        public bool CanExecute() => _canExecuteMethod();

        /// <summary>
        /// Only this raises CanExecuteChanged here; Prism's ObservesProperty is absent.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        void ICommand.Execute(object parameter) => Execute();

        bool ICommand.CanExecute(object parameter) => CanExecute();
    }
}
