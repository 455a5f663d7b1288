using System;
using System.Windows.Input;

namespace FenleZa.LabEQIP.Desktop.Core
{
    /// <summary>
    /// A command that is always enabled and hands its parameter, cast to T, to the action.
    /// </summary>
    public class ParameterizedRelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public ParameterizedRelayCommand(Action<T> execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Never raised, because the command can always execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}
