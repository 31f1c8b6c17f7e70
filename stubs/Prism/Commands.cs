// Stand-in for Prism 4's DelegateCommand and DelegateCommand<T> (Microsoft.Practices.Prism.Commands); own code, only the members the client calls.
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// Wraps execute and can-execute delegates as an ICommand, and the generic form casts the
    /// parameter to T. Unlike Prism's DelegateCommandBase, this stub never raises CanExecuteChanged
    /// and has no RaiseCanExecuteChanged.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        protected DelegateCommandBase(Action<object> execute, Func<object, bool> canExecute)
        {
            if (execute == null || canExecute == null) throw new ArgumentNullException("execute", "Neither the execute nor the canExecute delegate may be null.");
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        bool ICommand.CanExecute(object parameter) { return _canExecute(parameter); }

        void ICommand.Execute(object parameter) { _execute(parameter); }
    }

    public class DelegateCommand : DelegateCommandBase
    {
        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true) { }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(o => executeMethod(), o => canExecuteMethod())
        {
            if (executeMethod == null || canExecuteMethod == null) throw new ArgumentNullException("executeMethod");
        }
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, o => true) { }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
            : base(o => executeMethod((T)o), o => canExecuteMethod((T)o))
        {
            if (executeMethod == null || canExecuteMethod == null) throw new ArgumentNullException("executeMethod");
        }
    }
}
