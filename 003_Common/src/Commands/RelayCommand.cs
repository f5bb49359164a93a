/*
 * Adapts delegates that take a T to ICommand, turning the object parameter into a T through Cast
 * for both Execute and CanExecute.
 */
using System;
using System.Windows.Input;

namespace Common
{
    /// <summary>
    /// Command that relays Execute and CanExecute to delegates; WPF re-queries CanExecute through
    /// CommandManager.RequerySuggested.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute) : this(execute, null)
        {
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command can always run.
            return _canExecute == null || _canExecute(Cast(parameter));
        }

        public void Execute(object parameter)
        {
            _execute(Cast(parameter));
        }

        private static T Cast(object parameter)
        {
            // A null or already typed parameter passes through unchanged. Other values are
            // converted with the invariant culture, so the string "1" becomes the int 1 when T is
            // int; a value that cannot convert throws.
            if (parameter == null || parameter is T)
                return (T)parameter;
            // XAML command parameters arrive as strings ("1" for a key pad digit).
            return (T)Convert.ChangeType(parameter, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// With T as object every parameter is already a T, so Cast never converts.
    /// </summary>
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action<object> execute) : base(execute)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute) : base(execute, canExecute)
        {
        }
    }
}
