using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Obratia.Soa.Application.Pipeline
{
    /// <summary>
    /// Defines a generic command implmentation.
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Fields

        /// <summary>
        /// The execute action delegate.
        /// </summary>
        private readonly Action<object> _execute;

        /// <summary>
        /// The can execute predicate delgate.
        /// </summary>
        private readonly Predicate<object> _canExecute;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand"/> class.
        /// </summary>
        /// <param name="execute">The execution method.</param>
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand"/> class.
        /// </summary>
        /// <param name="execute">The execution method.</param>
        /// <param name="canExecute">Whether this instance can execute method.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A null execute is rejected up front, so Execute can call the delegate without a
            // check.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this._execute = execute;
            this._canExecute = canExecute;
        }

        #endregion

        #region Commands 

        /// <summary>
        /// Determines whether this instance [can execute] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // A null predicate means the command can always execute.
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Occurs when command execution has changed.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers are passed to CommandManager.RequerySuggested, which holds them weakly, so
            // subscribers must keep their own reference. CanExecute is queried again only when WPF
            // raises RequerySuggested or InvalidateRequerySuggested is called.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Executes the method.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            // CanExecute is not consulted here. A direct call runs the action even when the
            // predicate would return false.
            _execute(parameter);
        }
        #endregion
    }
}
