/*
 * Wraps an action and an optional condition as an ICommand whose parameter is cast to T. Listeners
 * learn of CanExecute changes only when the owner calls RaiseCanExecuteChanged, which goes through
 * UIBoundary.InvokeOnApplicationThread.
 */
using System;
using System.Windows.Input;

namespace Common
{
    /// <summary>
    /// Command over an action and an optional condition; its owner raises CanExecuteChanged.
    /// </summary>
    public class BasicCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public BasicCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            UIBoundary.InvokeOnApplicationThread(CanExecuteChanged, this, EventArgs.Empty);
        }

        public virtual bool CanExecute(object parameter)
        {
            // With no condition the command can always run. A parameter of another type throws
            // InvalidCastException.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public virtual void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }

    public class BasicCommand : BasicCommand<object>
    {
        public BasicCommand(Action execute, Func<bool> canExecute = null)
            : base(x => execute(), canExecute == null ? null : x => canExecute())
        {
            // The base only sees the wrapping lambda, which is never null, so a null execute is
            // caught only here.
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
        }
    }
}
