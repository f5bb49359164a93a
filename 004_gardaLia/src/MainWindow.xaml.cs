using Common;
using Common.Managers;
using Common.Settings;
using gardaLia.Controls;
using gardaLia.Dialogs;
using gardaLia.Engine;
using gardaLia.Logic.Logging;
using gardaLia.Managers;
using gardaLia.ViewModels.Settings;
using gardaLia.Views;
using gardaLia.Views.ExtensionMethods;
using gardaLia.Views.Localization;
using System;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.ComponentModel;

namespace gardaLia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Views.Windows.BaseWindow
    {
        /// <summary>
        /// Set once the user confirms ending a call or recording. It also lets the Close() call
        /// made from inside OnClosing run straight through without asking again.
        /// </summary>
        bool closeConfirmed;
        
        #region Constructors

        public MainWindow()
        {
            System.Diagnostics.Debug.WriteLine("MainWindow Constructor");

            InitializeComponent();

            // Update the UI when the InterfaceMode changes.
            EnabledUserSettingsVM.Instance.UserInterfaceModeChanged += OnUserInterfaceModeChanged;
            // Applies the current mode once at startup, because the event above only fires on
            // later changes.
            OnUserInterfaceModeChanged(PropertyManager.UserInterfaceMode.Value);


            #region Notify icon initialization

            App.RegisterWithNotifyIcon(this);

            #endregion

            // Camera capture follows visibility. Hiding to the tray changes IsVisible without
            // changing WindowState, so both handlers are needed.
            IsVisibleChanged += MainWindow_IsVisibleChanged;
            Loaded += MainWindow_Loaded;
            Unloaded += MainWindow_Unloaded;

            System.Diagnostics.Debug.WriteLine("MainWindow Constructor End");
        }

        #endregion
        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("MainWindow_Loaded");


            // Paired with RemoveRefD3DImage in Unloaded, so the reference count stays balanced
            // across load and unload.
            VideoCaptureFrameManager.Instance.AddRefD3DImage();
            //initialize the video engine, so we can get a preview of our selfview
            VideoCaptureManager.Instance.Initialize(CallServicesModel.VideoPrivacy);
            StartupLogic.Instance.MainWindowReady();
            // Must come after Initialize; EnableDisableCamera does nothing until IsLoaded is true,
            // which is why it can only take effect here.
            EnableDisableCamera();

            Controls.HomePanel homePanel = _listPanel.FindChild<HomePanel>();
            if (homePanel != null)
            {
                homePanel.FocusDialString();
            }
        }

        void MainWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            VideoCaptureFrameManager.Instance.RemoveRefD3DImage();
        }

        public override TordelorSettings.WindowSettings GetWindowSettings()
        {
            return TordelorSettings.Settings.MainWindow;
        }

        public void BringToFrontAfterCall()
        {
            System.Diagnostics.Debug.WriteLine("MainWindow.BringToFrontAfterCall");
            // Activation is skipped while hidden in the tray and for the RemoteSte location type.
            if (!App.IsMinimizedToSystemTray && PropertyManager.DeviceLocationType.Value != DeviceLocationType.RemoteSte)
            {
                App.Current.Activate();
                System.Diagnostics.Debug.WriteLine("MainWindow.BringToFrontAfterCall2");
            }
        }

        #region BaseWindow implementation
        protected override void OnRestoreDefaultSizes()
        {
            System.Diagnostics.Debug.WriteLine("MainWindow.OnRestoreDefaultSizes");

            TordelorSettings.Settings.MainWindow.Width = DefaultWidth;
            TordelorSettings.Settings.MainWindow.Height = DefaultHeight;
            TordelorSettings.Settings.MainWindow.IsFullScreen = false;
            TordelorSettings.Settings.MainWindow.WindowState = WindowState.Normal;
            // Centers the window on the primary screen, e.g. (1920 - 1000) / 2 = 460 for a width
            // of 1000.
            TordelorSettings.Settings.MainWindow.Left = (SystemParameters.PrimaryScreenWidth - DefaultWidth) / 2.0;
            TordelorSettings.Settings.MainWindow.Top = (SystemParameters.PrimaryScreenHeight - DefaultHeight) / 2.0;
            // Settings are saved before LoadWindowSizes so the reload reads the defaults just
            // written.
            TordelorSettings.SaveSettings();
            System.Diagnostics.Debug.WriteLine(
                    "Restored Default sizes:\n" +
                    "MainWindow.DefaultWidth = " + DefaultWidth + "\n" +
                    "MainWindow.DefaultHeight = " + DefaultHeight + "\n" +
                    "MainWindow.Width = " + this.Width + "\n" +
                    "MainWindow.Height = " + this.Height + "\n" +
                    "MainWindow.ActualWidth = " + this.ActualWidth + "\n" +
                    "MainWindow.ActualHeight = " + this.ActualHeight + "\n" +
                    "MainWindow.MinWidth = " + this.MinWidth + "\n" +
                    "MainWindow.MinHeight = " + this.MinHeight + "\n" +
                    "MainWindow.Left = " + this.Left + "\n" +
                    "MainWindow.Top = " + this.Top
                    );

            LoadWindowSizes();

        }

        protected override void SaveWindowSizes()
        {
            base.SaveWindowSizes();

            // Skipped in the designer, where the settings store is not meant to be touched.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Because of the above problem, don't save the sizes if the desired interface mode is not the actual mode.
                // Doing so would save modified sizes.
                if (EnabledUserSettingsVM.Instance.InterfaceModeAllowsDetailsResizing)
                {
                    // Save the panel widths
                    TordelorSettings.Settings.MainPanel0Width = _panelsGrid.ColumnDefinitions[0].Width;
                    TordelorSettings.Settings.MainPanel1Width = _panelsGrid.ColumnDefinitions[1].Width;
                }

                // Save the maximized state
                TordelorSettings.Settings.MainWindowMaximized = WindowState == WindowState.Maximized;

                TordelorSettings.SaveSettings();
            }
        }

        protected override void LoadWindowSizes()
        {
            base.LoadWindowSizes();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Because of the bug that sets the desired mode to the actual mode,
                // don't load a minimum size of the actual mode is not the desired mode.
                // Doing so causes sizes equal or nearly equal to the minimum size to be saved and loaded.
                if (EnabledUserSettingsVM.Instance.InterfaceModeAllowsDetailsResizing)
                {
                    // Load the panel widths
                    _panelsGrid.ColumnDefinitions[0].Width = TordelorSettings.Settings.MainPanel0Width;
                    _panelsGrid.ColumnDefinitions[1].Width = TordelorSettings.Settings.MainPanel1Width;
                }

                // Load the maximized state
                WindowState = TordelorSettings.Settings.MainWindowMaximized ? WindowState.Maximized : WindowState.Normal;
            }
        }
        #endregion

        private void OnUserInterfaceModeChanged(InterfaceMode interfaceMode)
        {
            // The mode event may be raised off the UI thread, so the work is re-posted to the
            // dispatcher.
            if (Dispatcher.CheckAccess()) // CheckAccess() returns true if you're on the dispatcher thread
            {
                GridLength starGridLength = new GridLength(1, GridUnitType.Star); ;
                EnabledUserSettingsVM userSettings = EnabledUserSettingsVM.Instance;

                // Don't use InterfaceMode because it won't get updated at the time this method is called.
                if (userSettings.InterfaceModeAllowsDetailsView)
                {
                    // Details view and MediumPad share the 800x560 minimum; only details view
                    // restores the saved split widths.
                    MinWidth = 800;
                    MinHeight = 560;
                    _panelsGrid.ColumnDefinitions[0].Width = TordelorSettings.Settings.MainPanel0Width;
                    _panelsGrid.ColumnDefinitions[1].Width = TordelorSettings.Settings.MainPanel1Width;
                }
                else if (interfaceMode == InterfaceMode.MediumPad)
                {
                    _panelsGrid.ColumnDefinitions[0].Width = starGridLength;
                    _panelsGrid.ColumnDefinitions[1].Width = starGridLength;
                    MinWidth = 800;
                    MinHeight = 560;
                }
                else
                {
                    // Don't use InterfaceMode because it won't get updated at the time this method is called.
                    _panelsGrid.ColumnDefinitions[0].Width = starGridLength;
                    // Width zero hides the details panel so the list takes the whole row.
                    _panelsGrid.ColumnDefinitions[1].Width = new GridLength(0);
                    // The extra 40 leaves room for the privacy buttons when the mode shows them.
                    MinWidth = userSettings.InterfaceModeAllowsVideoPrivacy ? 560 : 520;
                    MinHeight = 510;
                }

                // If the video privacy buttons don't appear, make sure to enable the local camera
                if (userSettings.InterfaceModeAllowsVideoPrivacy == false)
                {
                    // Without the privacy buttons the user has no way to turn the camera back on,
                    // so privacy is cleared here.
                    CallServicesModel.LocalVideoPrivacyDisabled();
                }
            }
            else
            {
                Dispatcher.InvokeAsync(() =>
                {
                    OnUserInterfaceModeChanged(interfaceMode);
                });
            }
        }

        /// <summary>
        /// This flag is set when the main window is closing, either by the user or by the application.
        /// </summary>
        public bool AllowClose { set; get; }



        /// <summary>
        /// The close is always cancelled first, because the awaited dialogs return after this event
        /// has already finished. The real close is then done by calling Close() again with
        /// closeConfirmed set.
        /// </summary>
        protected override async void OnClosing(CancelEventArgs e)
        {
            if (closeConfirmed == false)
            {
                bool hangupConfirmed = false;
                bool recordingConfirmed = false;
                e.Cancel = true;

                // Display hangup confirm dialog if inside a call, active or unanswered
                if (CallServicesModel.InAnyCall || CallServicesModel.RecordingSignMail)
                {
                    if (CallServicesModel.InTwoCalls)
                    {
                        string captionText = Localize.GetString(LocalizationNames.Call_EndCall);
                        hangupConfirmed = await HangUpConfirmation.ShowConfirmation(Localize.GetString(LocalizationNames.Call_EndCallConfirm),
                        captionText);
                    }
                    else if (CallServicesModel.InACall)
                    {
                        string captionText = Localize.GetString(LocalizationNames.Call_EndCall);
                        hangupConfirmed = await HangUpConfirmation.ShowConfirmation(Localize.GetString(LocalizationNames.Call_EndActiveCallConfirm),
                        captionText);
                    }
                    // Only a lone incoming call is asked about here; with a connected call as well,
                    // the two-call question above covers it.
                    else if (CallServicesModel.IncomingCall != null)
                    {
                        string captionText = Localize.GetString(LocalizationNames.Call_DeclineIncomingCall);
                        hangupConfirmed = await HangUpConfirmation.ShowConfirmation(Localize.GetString(LocalizationNames.Call_DeclineIncomingCallConfirm),
                        captionText);
                    }

                    if (CallServicesModel.RecordingSignMail)
                    {
                        string captionText = Localize.GetString(LocalizationNames.SignMail_EndSignMailCall);
                        recordingConfirmed = await HangUpConfirmation.ShowConfirmation(Localize.GetString(LocalizationNames.SignMail_EndSignMailConfirm),
                        captionText);
                    }

                    // Disconnect the call
                    if (hangupConfirmed)
                        CallServicesModel.HangupAllCalls();

                    // Disconnect the recording
                    if (recordingConfirmed)
                        NavigationPresenter.CloseSignMailRecordWindow(true);

                    // Either confirmation allows the close to continue; declining every dialog
                    // keeps the window open.
                    closeConfirmed = hangupConfirmed || recordingConfirmed;

                    if (!closeConfirmed)
                    {
                        base.OnClosing(e);
                        return;
                    }
                }

                // Hide or close the window.
                if (AllowClose || !PropertyManager.MinimizeOnClose.Value)
                {
                    e.Cancel = false;

                    // Cleaning up anything that happened on MainWindow_Loaded should be done before exiting.
                    IsVisibleChanged -= MainWindow_IsVisibleChanged;

                    base.OnClosing(e);

                    // If we do a close here, Explorer will hide the application for some reason, and we'll leave a zombie process.
                    if (closeConfirmed == true)
                    {
                        Close();
                    }
                }
                else
                {
                    NavigationPresenter.PauseVideoPlayer();

                    // Reset so the next close from the tray asks for confirmation again.
                    closeConfirmed = false;
                    NavigationPresenter.isHiddenInTray = true;
                    Hide();
                }
            }

        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Capture is allowed first so that StopVideoCapture runs against a consistent state on
            // the way out.
            VideoCaptureManager.Instance.AllowVideoCapture = true;
            VideoCaptureManager.Instance.StopVideoCapture();

            #region Notify icon destruction
            App.UnregisterWithNotifyIcon(this);
            #endregion

            // Shutdown happens only while logged in; otherwise the application is left running.
            if (CoreServicesModel.LoggedIn)
            {
                App.Current.Shutdown();
            }
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);

            System.Diagnostics.Debug.WriteLine(string.Format("MainWindow state changed to {0}.", WindowState));

            // Enable/disable camera
            EnableDisableCamera();

            // Inform the NavigationPresenter if the main window gets minimized
            if (WindowState == WindowState.Minimized)
            {
                NavigationPresenter.MainWindowWasMinimized = true;
            }
        }

        private void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            EnableDisableCamera();
        }

        private void EnableDisableCamera()
        {
            if (IsLoaded)
            {
                // Capture runs only while the window is shown and not minimized; the mode check
                // below can override this.
                VideoCaptureManager.Instance.AllowVideoCapture = IsVisible && (WindowState != WindowState.Minimized);
                if (EnabledUserSettingsVM.Instance.InterfaceModeAllowsVideoPrivacy == false)
                {
                    VideoCaptureManager.Instance.AllowVideoCapture = true;  // always share video if we don't support privacy
                }

                // Runs Start or Stop on every call, so repeated visibility or state events call
                // these again.
                if (VideoCaptureManager.Instance.AllowVideoCapture == true)
                {
                    VideoCaptureManager.Instance.StartVideoCapture();
                }
                else if (VideoCaptureManager.Instance.AllowVideoCapture == false)
                {
                    VideoCaptureManager.Instance.StopVideoCapture();
                }
            }
        }
        private void Rectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //show navigation panel in debug mode only
            if (PropertyManager.IsDebugMode)
            {
                // A double-click on the top strip is required, and only in debug mode.
                if (e.ClickCount != 2)
                    return;

                _navigationPanel.Visibility = System.Windows.Visibility.Visible;
            }

        }
    }
}
