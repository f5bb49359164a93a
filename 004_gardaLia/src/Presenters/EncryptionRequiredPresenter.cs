/*
 * Shows a modal window for one phone number and, while that window stays open, rebinds it to a new
 * view model on each further call instead of opening another. View and ViewModel are set together
 * and cleared together in View_Closed, so they are either both null or both set. Closing the
 * window also re-enables the main window and activates the application.
 */
using gardaLia.Dialogs;
using gardaLia.ViewModels.MainWindow;
using Common.ViewModels;
using System;
using gardaLia.Views.ExtensionMethods;

namespace gardaLia.Presenters
{
    class EncryptionRequiredPresenter : IDisposable
    {
        public EncryptionRequiredWindow View { get; private set; }
        public EncryptionRequiredVM ViewModel { get; private set; }

        public void Dispose()
        {
            if (View != null)
                View.Close();
        }

        public void ShowEncryptionRequired(string phoneNumber)
        {
            // The view model and window are set on the UI thread, because this may be called
            // from a non-UI thread and a window closed meanwhile clears ViewModel there.
            App.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Captured before the swap so the else branch can unhook and dispose the view
                // model being replaced.
                EncryptionRequiredVM replaced = ViewModel;
                ViewModel = new EncryptionRequiredVM(phoneNumber);

                if (View == null)
                {
                    View = new EncryptionRequiredWindow { DataContext = ViewModel };

                    if (App.Current.MainWindow != null)
                    {
                        View.SetOwner(App.Current.MainWindow.FindTopModalWindow());
                        View.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                    }

                    View.Closed += View_Closed;
                    ViewModel.CloseRequested += View.Close;

                    // ShowDialog blocks until the window closes; later calls queued on the
                    // dispatcher run inside its loop and take the else branch.
                    View.ShowDialog();
                }
                else
                {
                    replaced.CloseRequested -= View.Close;
                    replaced.Dispose();
                    View.DataContext = ViewModel;
                    ViewModel.CloseRequested += View.Close;
                }
            }));
        }

        private void View_Closed(object sender, EventArgs e)
        {
            ViewModel.Dispose();
            ViewModel = null;
            View = null;

            WindowUtils.SetNativeEnabled(MainWindowPresenter.MainWindow, true);
            System.Windows.Application.Current.Activate();
        }
    }
}
