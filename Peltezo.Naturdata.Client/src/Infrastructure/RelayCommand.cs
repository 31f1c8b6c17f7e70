/*
 * Adapts an action, and an optional predicate, to ICommand so that a view can bind a command to a
 * method; Execute and CanExecute pass the parameter straight through.
 */
using System;
using System.Windows.Input;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public class RelayCommand : ICommand
    {
        #region Fields

        readonly Action<object> _command;
        readonly Func<object, bool> _canExecute;

        #endregion // Fields

        #region Constructor

        public RelayCommand(Action<object> command, Func<object, bool> canExecute = null)
        {
            // Only the action is required. Without a predicate the command is always executable.
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            _canExecute = canExecute;
            _command = command;
        }
        #endregion // Constructor

        #region ICommand Members

        /// <summary>
        /// The attribute makes the debugger step over this wrapper and into the delegate.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public void Execute(object parameter)
        {
            _command(parameter);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecute == null ? true : _canExecute(parameter);
        }
        
        public event EventHandler CanExecuteChanged;

        #endregion // ICommand Members
    }
}
