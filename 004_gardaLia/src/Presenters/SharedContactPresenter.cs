/*
 * Opens a modal window over the call window whenever a shared contact arrives from the conference
 * manager's event, and rebinds the open window to a fresh view model when another contact arrives
 * before it closes. The event subscription lasts from construction until Dispose. Dispose closes
 * any open window first, so View_Closed disposes the last view model and re-enables the main
 * window before the handler is removed.
 */
using gardaLia.Dialogs;
using gardaLia.Engine;
using gardaLia.ViewModels.CallWindow;
using Common.ViewModels;
using System;
using gardaLia.Views.ExtensionMethods;

namespace gardaLia.Presenters
{
    class SharedContactPresenter : IDisposable
    {
        public SharedContactWindow View { get; private set; }
        public SharedContactVM ViewModel { get; private set; }

        public SharedContactPresenter()
        {
            ConferenceManager.ShareContactReceive += OnShareContactReceive;
        }

        public void Dispose()
        {
            if (View != null)
                View.Close();

            ConferenceManager.ShareContactReceive -= OnShareContactReceive;
        }


        private void OnShareContactReceive(SharedContact sharedContact)
        {
            App.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Assigned on the UI thread, so a window closed before this runs cannot null it
                // first.
                SharedContactVM replaced = ViewModel;
                ViewModel = new SharedContactVM(sharedContact);

                if (View == null)
                {
                    View = new SharedContactWindow { DataContext = ViewModel };

                    // Display the Shared Contact Window modally over the Call Window.
                    View.SetOwner(NavigationPresenter._videoCallWindow);
                    View.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

                    View.Closed += View_Closed;
                    ViewModel.CloseRequested += View.Close;

                    // Blocks until closed; contacts received meanwhile are dispatched inside this
                    // modal loop and replace the view model below.
                    View.ShowDialog();
                }
                else
                {
                    // Unhooked before disposal so the replaced view model can no longer close the
                    // window that now shows its successor.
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
