using System;
using System.Windows.Input;

namespace TouchBasedUI
{
    /// <summary>
    /// A command whose sole purpose is to 
    /// relay its functionality to other
    /// objects by invoking delegates. The
    /// default return value for the CanExecute
    /// method is 'true'.
    /// </summary>
    public class RelayCommand : ICommand
    {
        /// <summary>
        /// Set once in the constructor; never null.
        /// </summary>
        readonly Action<object> _execute;
        /// <summary>
        /// Null means the command can always run.
        /// </summary>
        readonly Predicate<object> _canExecute;

        /// <summary>
        /// Constructor for action that have no checkers
        /// </summary>
        /// <param name="execute">Action to be executed</param>
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }
        /// <summary>
        /// Constructor for actions that have checker
        /// </summary>
        /// <param name="execute">Action to be executed</param>
        /// <param name="canExecute">Checker of applicability</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }
        /// <summary>
        /// If checker for this action exists returns a result of checking action applicability
        /// </summary>
        /// <param name="parameter">Passed as a parameter to the checker</param>
        /// <returns>true if action applicable</returns>
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // Without a predicate, CanExecute always returns true.
            return _canExecute == null ? true : _canExecute(parameter);
        }
        /// <summary>
        /// CanExecuteChanged event for executing to be triggered on every command manager request
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers go straight to CommandManager.RequerySuggested, so WPF re-asks CanExecute
            // on its own triggers such as focus and input changes. There is no method to raise the
            // event by hand. RequerySuggested keeps only weak references, so a subscriber must
            // hold its own reference to the handler.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        /// <summary>
        /// Execute an action passed to a constructor
        /// </summary>
        /// <param name="parameter">Passed as a parameter to an action</param>
        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
    /// <summary>
    /// Same functionality as ordinary relay command
    /// But type parameter is specified in constructor
    /// </summary>
    /// <typeparam name="T">Type of the parameter</typeparam>
    public class RelayCommand<T> : ICommand
    {
        readonly Action<T> _execute;
        readonly Predicate<T> _canExecute;
        /// <summary>
        /// Base constructor for relay command
        /// </summary>
        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Same rules as the untyped command: execute is required, and a null canExecute always
        /// allows running.
        /// </summary>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Whether action can be executed
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // The parameter is cast to T. A wrong type throws InvalidCastException, and a null
            // parameter throws NullReferenceException when T is a value type.
            return _canExecute == null ? true : _canExecute((T)parameter);
        }

        /// <summary>
        /// Event to invoke when command manager requests revalidation
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        /// <summary>
        /// Execute base action
        /// </summary>
        public void Execute(object parameter)
        {
            // Same cast rules as CanExecute apply before the action runs.
            _execute((T)parameter);
        }
    }
}
