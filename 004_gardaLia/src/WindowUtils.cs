using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using gardaLia.Views.ExtensionMethods;

namespace gardaLia
{
    /// <summary>
    /// Placement and native enabling of the program's windows.
    /// </summary>
    public static class WindowUtils
    {
        [DllImport("user32.dll")]
        private static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        /// <summary>Owns the window by the main window (when shown) and centres it there, else on the screen.</summary>
        public static void CenterOnMainWindow(this Window window)
        {
            if (window == null)
                return;
            Window main = MainWindowPresenter.Shown ? MainWindowPresenter.MainWindow : App.Current?.MainWindow;
            if (main != null && main != window && main.IsVisible)
            {
                window.Owner = main;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>Enables or disables the native window, which a modal child leaves disabled.</summary>
        public static void SetNativeEnabled(Window window, bool enabled)
        {
            if (window == null)
                return;
            IntPtr handle = new WindowInteropHelper(window).Handle;
            if (handle != IntPtr.Zero)
                EnableWindow(handle, enabled);
        }
    }

    /// <summary>
    /// Attached behaviour: flashes a window's task-bar button until the window is activated.
    /// </summary>
    public static class WindowAP
    {
        public static void SetFlashWindow(Window window, bool flash)
        {
            if (window == null || !flash)
                return;
            if (window.IsActive)
                return;
            if (window.IsLoaded)
                window.FlashWindowEx();
            else
                window.Loaded += (s, e) => window.FlashWindowEx();
        }
    }
}

namespace gardaLia
{
    /// <summary>
    /// Application.Current.Activate(), as the presenters call it: the program's Activate.
    /// </summary>
    public static class ApplicationEM
    {
        public static void Activate(this System.Windows.Application application)
        {
            (application as App)?.Activate();
        }
    }
}
