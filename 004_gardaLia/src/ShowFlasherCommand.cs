/*
 * Opens a FlashRinger control on a navy background in an 800 by 829 window centered over the
 * application's main window. ShowDialog makes it modal, so Execute does not return until that
 * window closes. The command is always enabled, and its CanExecuteChanged forwards to
 * CommandManager.RequerySuggested.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace gardaLia
{
    public class ShowFlasherCommand : ICommand
    {

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            FlashRinger control = new FlashRinger();
            control.Background = Brushes.Navy;

            Window flasher = new Window();
            flasher.Width = 800;
            flasher.Height = 829;
            flasher.Owner = App.Current.MainWindow;
            flasher.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            flasher.Content = control;
            flasher.ShowDialog();
        }

    }
}
