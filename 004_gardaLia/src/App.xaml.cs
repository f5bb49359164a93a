using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Common.Managers;
using Common.Settings;
using gardaLia.Engine;
using gardaLia.Logic.Logging;
using gardaLia.ViewModels;
using gardaLia.Views.Localization;
using Forms = System.Windows.Forms;

namespace gardaLia
{
    /// <summary>
    /// The program: single copy, settings and property store, the tray icon, then the start of
    /// NavigationPresenter (cached login or the login window).
    /// </summary>
    public partial class App : Application
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private static Forms.NotifyIcon notifyIcon;
        private static Window notifyIconWindow;
        private static bool balloonShown;
        private HwndSource deviceChangeWindow;
        private DispatcherTimer deviceChangeDelay;
        private bool started;

        public static new App Current => Application.Current as App;

        public AppVM AppVM { get; private set; }

        /// <summary>A number to dial once signed in (from a protocol link received before sign-in).</summary>
        public string PendingDialString { get; set; }

        public bool HighContrast => SystemParameters.HighContrast;

        /// <summary>The main window is hidden in the tray.</summary>
        public static bool IsMinimizedToSystemTray => notifyIconWindow != null && !notifyIconWindow.IsVisible;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            if (!WpfSingleInstance.Make(e.Args))
            {
                Shutdown();
                return;
            }
            started = true;

            DispatcherUnhandledException += (s, args) => ReportCrash(args.Exception);
            AppDomain.CurrentDomain.UnhandledException += (s, args) => ReportCrash(args.ExceptionObject as Exception);
            VideoPhoneEngine.NativeCrash += ReportCrash;

            StartupLogic.Instance.ApplicationStartTime = DateTime.Now;
            LoginHelpers.PropertyInitialize();
            LoginHelpers.InitializeUpdateModel();
            TordelorSettings.LoadSettings();

            AppVM = new AppVM();
            CreateNotifyIcon();

            NavigationPresenter.Initialize();
            if (e.Args.Any(a => a != WpfSingleInstance.RestartArgument))
                WpfSingleInstance.ProcessArguments(e.Args);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (started)
            {
                NavigationPresenter.Shutdown();
                UnregisterDeviceChange();
                TordelorSettings.SaveSettings();
                if (notifyIcon != null)
                {
                    notifyIcon.Visible = false;
                    notifyIcon.Dispose();
                    notifyIcon = null;
                }
                WpfSingleInstance.Release();
            }
            base.OnExit(e);
        }

        private static void ReportCrash(Exception ex)
        {
            if (ex != null)
                AssertMessage.SendAssertMessage("Unhandled exception: " + ex);
        }

        #region Activation and restart

        /// <summary>Brings the current main window (login or main) to the front, out of the tray if hidden.</summary>
        public void Activate()
        {
            Window window = MainWindow ?? Windows.OfType<Window>().FirstOrDefault(w => w.IsVisible);
            if (window == null)
                return;
            if (!window.IsVisible)
            {
                NavigationPresenter.isHiddenInTray = false;
                window.Show();
            }
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
            window.Activate();
            // Toggling Topmost brings the window above other programs' windows.
            window.Topmost = true;
            window.Topmost = false;
            window.Focus();
        }

        /// <summary>Starts a new copy of the program and ends this one; the signed-in user is kept for the new copy.</summary>
        public void Restart()
        {
            if (CoreService.LoggedIn)
                LoginHelpers.RestartUserID = LoginHelpers.LastUser;
            LoginHelpers.Save();
            Process.Start(new ProcessStartInfo(Environment.ProcessPath, WpfSingleInstance.RestartArgument) { UseShellExecute = false });
            if (MainWindowPresenter.MainWindow != null)
                MainWindowPresenter.MainWindow.AllowClose = true;
            Shutdown();
        }

        /// <summary>As Restart, and the new copy signs in again with the current PIN.</summary>
        public void RestartWithAutoLogin()
        {
            LoginHelpers.RestartPassword = CoreService.Pin;
            Restart();
        }

        #endregion

        #region Device changes

        /// <summary>Follows cameras and audio devices being plugged in or out (WM_DEVICECHANGE).</summary>
        public void RegisterDeviceChange()
        {
            if (deviceChangeWindow != null)
                return;
            var parameters = new HwndSourceParameters("gardaLiaDeviceChange") { Width = 0, Height = 0, WindowStyle = 0 };
            deviceChangeWindow = new HwndSource(parameters);
            deviceChangeWindow.AddHook(DeviceChangeHook);
        }

        public void UnregisterDeviceChange()
        {
            if (deviceChangeWindow == null)
                return;
            deviceChangeWindow.RemoveHook(DeviceChangeHook);
            deviceChangeWindow.Dispose();
            deviceChangeWindow = null;
        }

        private IntPtr DeviceChangeHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                // A plug-in sends several messages; the devices are looked at once they settle.
                if (deviceChangeDelay == null)
                {
                    deviceChangeDelay = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                    deviceChangeDelay.Tick += (s, e) =>
                    {
                        deviceChangeDelay.Stop();
                        VideoCaptureManager.Instance.TryRecoverCamera();
                        AudioManager.SelectDevice(LocalDevicePreferences.AudioRecordingDevice, LocalDevicePreferences.AudioPlayoutDevice);
                    };
                }
                deviceChangeDelay.Stop();
                deviceChangeDelay.Start();
            }
            return IntPtr.Zero;
        }

        #endregion

        #region Tray icon

        private static void CreateNotifyIcon()
        {
            notifyIcon = new Forms.NotifyIcon
            {
                Icon = (Environment.ProcessPath != null ? System.Drawing.Icon.ExtractAssociatedIcon(Environment.ProcessPath) : null) ?? System.Drawing.SystemIcons.Application,
                Text = Truncate(Localize.GetString(LocalizationNames.AppNotifyIconText), 63),
                Visible = false
            };
            notifyIcon.DoubleClick += (s, e) => Current.Activate();
            notifyIcon.ContextMenuStrip = new Forms.ContextMenuStrip();
            notifyIcon.ContextMenuStrip.Items.Add("Open", null, (s, e) => Current.Activate());
            notifyIcon.ContextMenuStrip.Items.Add("Exit", null, (s, e) => ExitFromTray());
        }

        /// <summary>Exit from the tray closes the main window for good (its close asks about calls).</summary>
        private static void ExitFromTray()
        {
            var window = MainWindowPresenter.MainWindow;
            if (window != null)
            {
                window.AllowClose = true;
                window.Close();
            }
            else
                Current.Shutdown();
        }

        public static void RegisterWithNotifyIcon(Window window)
        {
            notifyIconWindow = window;
            window.IsVisibleChanged += NotifyIconWindow_IsVisibleChanged;
            if (notifyIcon != null)
                notifyIcon.Visible = true;
        }

        public static void UnregisterWithNotifyIcon(Window window)
        {
            window.IsVisibleChanged -= NotifyIconWindow_IsVisibleChanged;
            if (notifyIconWindow != window)
                return;
            notifyIconWindow = null;
            if (notifyIcon != null)
                notifyIcon.Visible = false;
        }

        /// <summary>While a call to customer care is required the tray icon is gone, so the window cannot be reached around it.</summary>
        public static void HideNotifyIcon()
        {
            if (notifyIcon != null)
                notifyIcon.Visible = false;
        }

        private static void NotifyIconWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The first hide to the tray tells the user the program is still running there.
            if (notifyIcon != null && !(bool)e.NewValue && NavigationPresenter.isHiddenInTray && !balloonShown)
            {
                balloonShown = true;
                notifyIcon.ShowBalloonTip(3000, Localize.GetString(LocalizationNames.AppNotifyIconText),
                    Localize.GetString(LocalizationNames.AppNotifyIconTipText), Forms.ToolTipIcon.Info);
            }
        }

        private static string Truncate(string text, int length) =>
            string.IsNullOrEmpty(text) || text.Length <= length ? text ?? string.Empty : text.Substring(0, length);

        #endregion
    }
}
