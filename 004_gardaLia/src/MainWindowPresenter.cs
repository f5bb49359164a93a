/*
 * Keeps the single main window and its viewmodel as shared static state, creating them on demand
 * and tearing them down together. Methods that touch the window check IsInvokeRequired and re-post
 * or await themselves on the application dispatcher, so the work runs on the UI thread. Show
 * rejects unsupported interface modes, builds the window if it is missing or closed, applies the
 * stored privacy settings and then either starts a pending call or checks notifications. The
 * Loaded and Closed handlers keep Shown up to date, and a login failure closes everything.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using gardaLia.Engine;
using gardaLia.Presenters.Dialogs;
using gardaLia.Views;
using gardaLia.Views.ExtensionMethods;
using gardaLia.Views.Localization;
using gardaLia.ViewModels;
using DialSource = gardaLia.Engine.DialSource;

namespace gardaLia
{
    /// <summary>
    /// Also, it is really hard to deal with threading in a presenter such as this, since the majority
    /// of the main window viewmodel needs to live the UI thread.  We have ways of getting it there, if we're
    /// off the main thread, and checking delegates to see if we are off the UI thread already, etc.
    /// </summary>
    public static partial class MainWindowPresenter
    {
        static MainWindowPresenter()
        {
            // Subscribed once for the life of the process, so every login failure disposes the
            // viewmodel and closes the window through Close.
            CoreService.LoginFailed += OnLoginFailed;
        }

        public static MainWindow MainWindow { get; private set; }

        public static MainWindowVM MainWindowVM { get; private set; }

        public static bool Shown { get; private set; }

        private static Dispatcher Dispatcher => App.Current.Dispatcher;

        /// <summary>
        /// True when the caller is off the UI thread; the methods below use it to re-post
        /// themselves to the dispatcher before touching the window.
        /// </summary>
        internal static bool IsInvokeRequired => !Dispatcher.CheckAccess();

        internal static object Invoke(Delegate method, params object[] args)
        {
            return Dispatcher.Invoke(method, args);
        }

        internal static void BeginInvoke(Delegate method, params object[] args)
        {
            // Returns without waiting, so a method that re-posts itself through this has not yet
            // acted on the window when it returns.
            Dispatcher.BeginInvoke(method, args);
        }

        internal static void HideMainWindow()
        {
            if (IsInvokeRequired) { BeginInvoke(new Action(HideMainWindow)); return; }
            MainWindow?.Hide();
        }

        internal static void UnhideMainWindow()
        {
            // Needs IsAuthorized, while UnhideMainWindowIfLoggedIn below needs only IsLoggedIn;
            // both do nothing when Authorization is null.
            if (CoreService.Authorization != null && CoreService.Authorization.IsAuthorized)
                UnhideMainWindowWork();
        }

        internal static void UnhideMainWindowIfLoggedIn()
        {
            if (CoreService.Authorization != null && CoreService.Authorization.IsLoggedIn)
                UnhideMainWindowWork();
        }

        private static void UnhideMainWindowWork()
        {
            if (IsInvokeRequired) { BeginInvoke(new Action(UnhideMainWindowWork)); return; }
            // The window is not shown again if it was never created, has closed, or a dialog
            // reported by AnyAppRestrictedItemsDisplaying is still up.
            if (MainWindow != null && !MainWindow.IsClosed && !DialogPresenter.AnyAppRestrictedItemsDisplaying())
            {
                // Close may have cleared App.Current.MainWindow, so it is set back here along with
                // the tray flag before showing.
                App.Current.MainWindow = MainWindow;
                NavigationPresenter.isHiddenInTray = false;
                MainWindow.Show();
            }
        }

        internal static void InitializeMainWindow(string userID)
        {
            if (IsInvokeRequired) { BeginInvoke(new Action<string>(InitializeMainWindow), userID); return; }

            // Create the MainWindowVM.
            MainWindowVM = new MainWindowVM(userID);

            // Create the mainwindow
            MainWindow = new MainWindow { DataContext = MainWindowVM };
            // These handlers keep Shown current and are removed again in OnMainWindowClosed.
            MainWindow.Loaded += OnMainWindowLoaded;
            MainWindow.Closed += OnMainWindowClosed;
        }

        internal static async Task<bool> Show(string userID)
        {
            // In an unsupported mode the error is handled and the login state is returned without
            // building or showing the window.
            if (!IsInterfaceModeSupported)
            {
                await HandleInterfaceModeError();
                return CoreService.LoggedIn;
            }

            if (DialogPresenter.AnyAppRestrictedItemsDisplaying())
                return CoreService.LoggedIn;

            // The window is reused across calls and rebuilt once it has been cleared or closed.
            if (MainWindow == null || MainWindow.IsClosed)
                InitializeMainWindow(userID);

            // The video flag is read once, so the viewmodel and the conference manager get the
            // same value.
            var videoPrivacy = PropertyManager.VideoPrivacy.Value;
            MainWindowVM.Video.IsPrivacyOn = videoPrivacy;
            MainWindowVM.Audio.IsPrivacyOn = PropertyManager.AudioPrivacy.Value;
            ConferenceManager.SetVideoPrivacy(videoPrivacy);

            MainWindow.Show();
            App.Current.MainWindow = MainWindow;

            // A pending dial string is used only once: the call starts and the string is cleared,
            // so a later Show does not dial again.
            string dialString = App.Current.PendingDialString;
            if (!string.IsNullOrEmpty(dialString))
            {
                CallServicesModel.StartCall(dialString, DialSource.UserInterface, "");
                App.Current.PendingDialString = null;
            }
            else
                NavigationPresenter.CheckPendingMyPhoneNotifications();

            return CoreService.LoggedIn;
        }

        internal static async Task Close()
        {
            // On the UI thread the viewmodel is disposed before the window closes; from any other
            // thread Close awaits itself on the dispatcher.
            if (Dispatcher.CheckAccess())
            {
                MainWindowVM?.Dispose();
                MainWindowVM = null;

                // App.Current.MainWindow is cleared only if it still refers to this window.
                if (App.Current.MainWindow == MainWindow)
                    App.Current.MainWindow = null;

                MainWindow?.Close();
                MainWindow = null;
            }
            else
                await Dispatcher.InvokeAsync(Close);
        }

        /// <summary>
        /// A missing window counts as available; only a minimized one returns false.
        /// </summary>
        internal static bool IsMainWindowAvailableForGraphics =>
            MainWindow == null || MainWindow.WindowState != WindowState.Minimized;

        internal static async Task HandleInterfaceModeError()
        {
            string message = Localize.GetString(LocalizationNames.UnsupportedMode);
            // With an Unknown mode the user is told to restart and the app restarts; any other
            // unsupported mode shows the message and signs out.
            if (PropertyManager.UserInterfaceMode.Value == InterfaceMode.Unknown)
            {
                string additional = Localize.GetString(LocalizationNames.RestartProgram);
                await MessageBoxEx.Show(Localize.GetString(LocalizationNames.UnknownMode), additional);
                App.Current.Restart();
            }
            else
            {
                NavigationPresenter.ShowMessage(message);
                new SignOutCommand().Execute(null);
            }
        }

        private static void OnMainWindowLoaded(object sender, RoutedEventArgs e)
        {
            Shown = true;
        }

        private static void OnMainWindowClosed(object sender, EventArgs e)
        {
            if (sender is Window wind)
            {
                wind.Loaded -= OnMainWindowLoaded;
                wind.Closed -= OnMainWindowClosed;
            }
            Shown = false;
        }

        /// <summary>
        /// Async void because it is an event handler; Close is awaited so it finishes on the UI
        /// thread.
        /// </summary>
        private static async void OnLoginFailed(LoginFailureReason reason)
        {
            await Close();
        }
    }
}
