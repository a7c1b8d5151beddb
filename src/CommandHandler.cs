using System;
using System.Windows.Input;

namespace GALVOTIX.App.Wpf.Encoding
{
    /// <summary>
    /// Command that runs an action; whether it may run is fixed when it is created.
    /// </summary>
    public class CommandHandler : ICommand
    {
        private readonly Action _action;
        private readonly bool _canExecute;

        /// <summary>
        /// Command for the action, allowed or not by canExecute
        /// </summary>
        /// <param name="action">what Execute runs</param>
        /// <param name="canExecute">what CanExecute answers</param>
        public CommandHandler(Action action, bool canExecute)
        {
            _action = action;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Never raised, because the answer of CanExecute never changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

        public void Execute(object parameter)
        {
            _action();
        }
    }
}
