/*
 * Hosts a call's video and drives its on-screen controls, local video privacy and call-waiting
 * alert. The constructor subscribes to shared call, privacy and ring events and binds two
 * dependency properties to the view model; changes to either re-run UpdateCallControlsVisibility,
 * and OnClosed removes the same shared handlers. The controls are shown or hidden by animating the
 * opacity of _gridCallControlsExpander. Mouse, key and call-state changes show them, and a
 * five-second timer fades them only when CanHideControls agrees. Closing while a call is live
 * becomes a hang-up confirmation. Privacy is forced on while the window is hidden or minimized and
 * restored from _originalPrivacySetting otherwise.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Common;
using Common.Managers;
using Common.Settings;
using gardaLia.Dialogs;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels;
using gardaLia.ViewModels.CallWindow;
using gardaLia.ViewModels.Settings;
using gardaLia.Views;
using gardaLia.Views.AttachedProperties;
using gardaLia.Views.CustomControls;
using gardaLia.Views.Effects;
using gardaLia.Views.ExtensionMethods;
using gardaLia.Views.Localization;
using gardaLia.Views.Windows;

namespace gardaLia
{
	public partial class VideoCallWindow : FullScreenWindow, CallWaitingAlert
	{
		/// <summary>
		/// Bound to ActiveCall.CallState with WAIT as the fallback, so a null ActiveCall reads as
		/// WAIT; every change re-evaluates whether the controls may hide.
		/// </summary>
		public static readonly DependencyProperty ActiveCallStateProperty =
			DependencyProperty.Register(nameof(ActiveCallState), typeof(CallState), typeof(VideoCallWindow),
				new PropertyMetadata(CallState.WAIT, new PropertyChangedCallback(UpdateCallControlsVisibility)));

		/// <summary>
		/// Bound to the view model's IsTextDisplayed; while true, CanHideControls returns false, so
		/// shared text keeps the controls on screen.
		/// </summary>
		public static readonly DependencyProperty IsSharedTextDisplayedProperty =
			DependencyProperty.Register(nameof(IsSharedTextDisplayed), typeof(bool), typeof(VideoCallWindow),
				new PropertyMetadata(false, new PropertyChangedCallback(UpdateCallControlsVisibility)));

		/// <summary>
		/// Direct routing means only handlers attached to this window receive it; it is raised by
		/// NudgeWindow on a local light-ring flash.
		/// </summary>
		public static readonly RoutedEvent NudgeEvent = EventManager.RegisterRoutedEvent
			(nameof(Nudge), RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(VideoCallWindow));

		public static readonly RoutedEvent ShowStatusBarEvent = EventManager.RegisterRoutedEvent
			(nameof(ShowStatusBar), RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(VideoCallWindow));

		public static readonly RoutedEvent HideStatusBarEvent = EventManager.RegisterRoutedEvent
			(nameof(HideStatusBar), RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(VideoCallWindow));

		/// <summary>
		/// Set only when the call is announced as terminated; it lets OnClosing skip the
		/// confirmation and stops UpdateVideoPrivacyMode from changing privacy during teardown.
		/// </summary>
		private bool _closedExternally = false;
		/// <summary>
		/// The user's own privacy choice, seeded from the current value and flipped by the privacy
		/// button; it is what gets restored after hiding or minimizing forced privacy on.
		/// </summary>
		private bool _originalPrivacySetting = CallServicesModel.VideoPrivacy;
		/// <summary>
		/// Remembers whether the window was maximized, so that restoring after the main window was
		/// minimized puts it back to maximized rather than normal.
		/// </summary>
		private bool windowWasMaximized;
		private Visibility _preCallWaitingCallControlsVisibility;
		/// <summary>
		/// Created fresh for each call-waiting alert and removed again by closeCallWaitingAlert;
		/// ring-count updates go to it while it exists.
		/// </summary>
		private FlashRinger callWaitingRinger;
		/// <summary>
		/// Ticks on this window's dispatcher, so its handler can touch the UI directly; OnClosed
		/// sets it to null, which is why some callers check for null.
		/// </summary>
		private DispatcherTimer hideControlsTimer;
		private VideoCallWindowVM ViewModel;
		// Shows contacts the other party shares, over this window, for as long as the call lasts.
		private readonly Presenters.SharedContactPresenter sharedContactPresenter = new Presenters.SharedContactPresenter();

		/// <summary>
		/// Holds at most one open nudge window; its Closed handler resets this to null so the next
		/// flash creates a new one.
		/// </summary>
		NudgeWindow nudgeWindow;

		public event RoutedEventHandler Nudge
		{
			add => AddHandler(NudgeEvent, value);
			remove => RemoveHandler(NudgeEvent, value);
		}

		public event RoutedEventHandler ShowStatusBar
		{
			add => AddHandler(ShowStatusBarEvent, value);
			remove => RemoveHandler(ShowStatusBarEvent, value);
		}
		public event RoutedEventHandler HideStatusBar
		{
			add => AddHandler(HideStatusBarEvent, value);
			remove => RemoveHandler(HideStatusBarEvent, value);
		}

		public CallState ActiveCallState
		{
			get => (CallState)GetValue(ActiveCallStateProperty);
			set => SetValue(ActiveCallStateProperty, value);
		}

		public bool IsSharedTextDisplayed
		{
			get => (bool)GetValue(IsSharedTextDisplayedProperty);
			set => SetValue(IsSharedTextDisplayedProperty, value);
		}

		public VideoCallWindow(Call call)
		{
			this.InitializeComponent();
			NavigationPresenter.AnnounceCallTerminated += NavigationPresenter_AnnounceCallTerminated;
			NavigationPresenter.AnnounceCallEnded += NavigationPresenter_AnnounceCallEnded;
			CallServicesModel.AnnounceLocalVideoPrivacy += NavigationPresenter_AnnounceLocalVideoPrivacy;
			ConferenceManager.LocalLightRingFlash += ConferenceManager_LocalLightRingFlash;
			ConferenceManager.LocalRingCountChanged += ConferenceManager_LocalRingCountChanged;
			// Five-second delay before the controls may fade; OnMouseMoved resets the interval to
			// the same five seconds.
			hideControlsTimer = new DispatcherTimer(TimeSpan.FromSeconds(5.0), DispatcherPriority.Normal, HideControlsTimerTick, base.Dispatcher);
			IsVisibleChanged += VideoCallWindow_IsVisibleChanged;
			ViewModel = new VideoCallWindowVM(call);
			DataContext = ViewModel;

			// Neither binding names a source, so both resolve against the view model assigned to
			// DataContext just above.
			SetBinding(ActiveCallStateProperty, new Binding("ActiveCall.CallState") { FallbackValue = CallState.WAIT });
			SetBinding(IsSharedTextDisplayedProperty, new Binding("IsTextDisplayed"));
			// This event may arrive off the UI thread; OnDhviStateChanged marshals to the
			// dispatcher before touching controls.
			call.DhviStateChanged += OnDhviStateChanged;
		}

		public override TordelorSettings.WindowSettings GetWindowSettings()
		{
			return TordelorSettings.Settings.VideoCallWindow;
		}

		private void VideoCallWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Capture starts when the window becomes visible, but not while minimized, matching
			// the privacy rule in UpdateVideoPrivacyMode.
			if (IsVisible && WindowState != WindowState.Minimized)
			{
				VideoCaptureManager.Instance.AllowVideoCapture = true;
				VideoCaptureManager.Instance.StartVideoCapture();
			}
		}

		private void ConferenceManager_LocalLightRingFlash()
		{
			// The flash event is marshalled through NavigationPresenter, because NudgeWindow
			// creates a window and raises a routed event.
			NavigationPresenter.BeginInvoke(new Action(NudgeWindow));
		}

		private void NudgeWindow()
		{
			// In agent interface mode a flash is ignored entirely: no event, no nudge window, no
			// taskbar flash.
			if (!EnabledUserSettingsVM.Instance.IsAgentInterfaceMode)
			{
				base.RaiseEvent(new RoutedEventArgs(NudgeEvent));

				if (nudgeWindow == null)
				{
					nudgeWindow = new NudgeWindow();
					nudgeWindow.Closed += (a, b) => { nudgeWindow = null; };
					nudgeWindow.Show();
				}

				WindowAP.SetFlashWindow(this, true);
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Re-applies the current privacy value, so that listeners and the capture
			// initialisation below start from the same setting.
			CallServicesModel.SetLocalVideoPrivacy(CallServicesModel.VideoPrivacy);
			VideoCaptureManager.Instance.Initialize(CallServicesModel.VideoPrivacy);

			// The persisted value defaults to 1 (shown) and SaveWindowSizes writes 1 or 0; a
			// stored 0 while the self-view is currently shown toggles it hidden once.
			if (PropertyManager.GetPropertyInt("VideoCallWindowShowSelfView", 1) != 1 && !ViewModel.IsSelfViewHidden)
			{
				ViewModel.ToggleSelfViewCmd.Execute(null);
			}

			Common.ScreenSaver.BlockScreensaverStart();
		}

		private void NavigationPresenter_AnnounceLocalVideoPrivacy(bool isEnabled)
		{
			// The event can be raised from any thread; the handler re-posts itself to the
			// dispatcher and only assigns the view model on the UI thread.
			if (base.Dispatcher.IsInvokeRequired())
			{
				base.Dispatcher.BeginInvoke(new Action<bool>(NavigationPresenter_AnnounceLocalVideoPrivacy), isEnabled);
			}
			else
			{
				ViewModel.VideoPrivacy = isEnabled;
			}
		}

		private void NavigationPresenter_AnnounceCallTerminated()
		{
			// Any pending confirmation is cancelled, and the flag is set before Close, so
			// OnClosing lets the close through instead of asking again.
			HangUpConfirmation.Cancel();
			_closedExternally = true;
			Close();
		}

		private void NavigationPresenter_AnnounceCallEnded(bool izWasActive)
		{
			// The parameter is ignored: any ended call dismisses the call-waiting alert.
			closeCallWaitingAlert();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Closing is cancelled by default and allowed only on the paths below that clear the
			// flag.
			e.Cancel = true;

			if (!_closedExternally && ViewModel.ActiveCall != null && ViewModel.ActiveCall.CallState != CallState.CLOSE)
			{
				ShowControls();

				// If a hang-up is already under way, a second close attempt goes straight through
				// without another confirmation.
				if (ViewModel.ActiveCall.HangingUp)
				{
					e.Cancel = false;
					return;
				}

				// The dialog runs asynchronously, so OnClosing returns at once with the close
				// cancelled; confirming hangs up the held call first, then the active call, and
				// closes nothing here.
				base.Dispatcher.InvokeAsync(async() =>
				{
					string title = Localize.GetString(LocalizationNames.EndCall);
					string desc = Localize.GetString(LocalizationNames.CloseWindowHangUpGenericNoInterpreter);

					if (await HangUpConfirmation.ShowConfirmation(desc, title))
                    {
                        TelemetryManager.Instance.InCallUsage("Window closed to end call", "");
                        ViewModel.CallOnHold?.HangUp();
						ViewModel.ActiveCall.HangUp();
					}
				});

				return;
			}

			e.Cancel = false;
			base.OnClosing(e);
		}

		protected override void OnMouseHasLeft(MouseEventArgs e)
		{
			base.OnMouseHasLeft(e);

			// Null check because OnClosed sets the timer to null, and mouse events can still
			// arrive around that time.
			if (hideControlsTimer != null)
			{
				hideControlsTimer.Start();
			}
		}

		protected override void OnMouseMoved(MouseEventArgs e)
		{
			base.OnMouseMoved(e);

			// The countdown is stopped on every move and restarted below only when the pointer is
			// off the controls, so hovering over them keeps them visible.
			hideControlsTimer.Stop();
			// Offset from the point where a click last hid the controls. With a click at
			// (100,100), a move to (105,108) gives offsets of 5 and 8, neither above 10, so the
			// controls stay hidden; a move to (112,100) gives 12 and shows them.
			var curLocation = clickToHideLocation - e.GetPosition(this);
			if (AbsGreaterThan(curLocation, new Vector(10, 10)))
			{
				ShowControls();
			}

			if (!_gridCallControlsExpander.IsMouseOver)
			{
				hideControlsTimer.Interval = TimeSpan.FromSeconds(5);
				hideControlsTimer.Start();
			}
		}

		private bool AbsGreaterThan(Vector p1, Vector value)
		{
			// True when either axis exceeds its limit; the signs of the limits are not removed, so
			// they are expected to be positive.
			return Math.Abs(p1.X) > value.X || Math.Abs(p1.Y) > value.Y;
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);

			// With DTMF enabled, any key press brings the self-view back.
			if (EnabledUserSettingsVM.Instance.IsDtmfEnabled)
			{
                ViewModel.IsSelfViewHidden = false;
			}

			// A height of 0 counts as hidden here, in addition to the opacity test that
			// AreControlsShown uses.
			if (_gridCallControlsExpander.Height == 0)
			{
				hideControlsTimer.Stop();
				ShowControls();
			}
		}

		public void ShowControls()
		{
			// The method can be called from other threads; it re-posts itself and returns, so the
			// animation always starts on the UI thread.
			if (NavigationPresenter.IsInvokeRequired)
			{
				NavigationPresenter.BeginInvoke(new Action(ShowControls));
				return;
			}
			_gridCallControlsExpander.BeginAnimation(OpacityProperty, new DoubleAnimation()
			{
				To = 1.0,
				Duration = TimeSpan.FromSeconds(0.25)
			});
		}
		private bool AreControlsShown()
		{
			// Only near-full opacity counts as shown. Halfway through a fade, at 0.5, the controls
			// count as hidden, so a click shows them again.
			return _gridCallControlsExpander.Opacity > 0.99;
		}

		private void HideControls()
		{
			_gridCallControlsExpander.BeginAnimation(OpacityProperty, new DoubleAnimation()
			{
				To = 0.0,
				Duration = TimeSpan.FromSeconds(0.25)
			});
		}
		private bool CanHideControls()
		{
			// Hiding requires no incoming call, an ACTIVE active call, both menus closed, high
			// contrast off and no shared text; any one failing keeps the controls up.
			return CallServicesModel.IncomingCall == null && (CallServicesModel.ActiveCall != null &&
									CallServicesModel.ActiveCall.State.In(CallState.ACTIVE) &&
				!CallOptionsButton.IsMenuOpen && !ShareTextDropDownButton.IsMenuOpen && !App.Current.HighContrast && !IsSharedTextDisplayed);
		}

		private static void UpdateCallControlsVisibility(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is VideoCallWindow window)
			{
				// Hiding is never immediate here; it only starts the countdown, and the tick
				// re-checks the conditions before fading.
				if (window.CanHideControls())
				{
					if (window.hideControlsTimer != null)
					{
						window.hideControlsTimer.Start();
					}
				}
				else if (!window.AreControlsShown())
				{
					window.ShowControls();
				}
			}
		}

		private void _buttonVideoPrivacy_Click(object sender, RoutedEventArgs e)
		{
			// The stored preference is flipped rather than the live value, so a forced-private
			// state from minimizing does not invert the user's choice.
			_originalPrivacySetting = !_originalPrivacySetting;
			TelemetryManager.Instance.InCallUsage($"Video privacy changed", _originalPrivacySetting.ToString());
			CallServicesModel.SetLocalVideoPrivacy(_originalPrivacySetting);
		}

		private void _buttonRepositionSelfView_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.ChangeSelfViewPositionCmd.Execute(null);
		}

		private void _buttonShowHideSelfView_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.ToggleSelfViewCmd.Execute(null);
		}

		private void _buttonDuoMode_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.SideBySideViewCmd.Execute(null);
		}

		private void _buttonStandardMode_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.StandardViewCmd.Execute(null);
		}

        private void FullViewButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.FullViewCmd.Execute(null);
        }

        private void EnterFullScreen(object sender, RoutedEventArgs e)
		{
			TelemetryManager.Instance.InCallUsage($"Full screen mode", "on");
			IsFullScreen = true;
		}

		private void EscapeFullScreen(object sender, RoutedEventArgs e)
		{
			TelemetryManager.Instance.InCallUsage($"Full screen mode", "off");
			IsFullScreen = false;
		}

		private void ToggleFullScreen(object sender, RoutedEventArgs e)
		{
			TelemetryManager.Instance.InCallUsage($"Full screen mode", "toggled");
			IsFullScreen = !IsFullScreen;
		}

		private void VideoMouseDown(object sender, MouseButtonEventArgs e)
		{
			// A double click delivers a first event with ClickCount 1, so the controls toggle once
			// before full screen toggles.
			if (e.ClickCount == 1)
			{
				ToggleHide_Click(sender, e);
			}
			else if (e.ClickCount > 1)
			{
				ToggleFullScreen(sender, e);
			}
		}

		private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			UpdateVideoPrivacyMode();
		}

		private void Window_StateChanged(object sender, EventArgs e)
		{
			UpdateVideoPrivacyMode();

			// Only when restoring after the main window was minimized is the remembered maximized
			// state re-applied. Every other change just records whether the window is now
			// maximized or normal; Minimized leaves the record as it was.
			if (base.WindowState == WindowState.Normal && NavigationPresenter.MainWindowWasMinimized)
			{
				NavigationPresenter.MainWindowWasMinimized = false;
				if (windowWasMaximized)
				{
					base.WindowState = WindowState.Maximized;
				}
			}
			else
			{
				switch (base.WindowState)
				{
					case WindowState.Maximized:
						windowWasMaximized = true;
						break;
					case WindowState.Normal:
						windowWasMaximized = false;
						break;
				}
			}
		}

		private void UpdateVideoPrivacyMode()
		{
			// Skipped when privacy changes are locked, after an external termination, or once the
			// window is closed.
			if (!DoNotAllowVideoPrivacyChanges && !_closedExternally && !IsClosed)
			{
				if (Visibility == Visibility.Hidden || WindowState == WindowState.Minimized)
				{
					CallServicesModel.SetLocalVideoPrivacy(true);
				}
				else if (_originalPrivacySetting != CallServicesModel.VideoPrivacy)
				{
					// The user's preference is written back only when it differs from the current
					// value, to avoid re-announcing an unchanged setting.
					CallServicesModel.SetLocalVideoPrivacy(_originalPrivacySetting);
				}
			}
		}

		private void closeCallWaitingAlert()
		{
			// Undoes the collapse done by displayCallWaitingAlert and removes the ringer, so
			// ring-count updates no longer reach a visible control.
			_gridCallControls.Visibility = Visibility.Visible;
			InCallOptionsGrid.Visibility = Visibility.Visible;
			_buttonCallWaitingAnswerWithHold.Visibility = Visibility.Visible;
			_buttonCallWaitingAnswerWithHangUp.Visibility = Visibility.Visible;
			_gridIncomingCallBar.Visibility = Visibility.Collapsed;
			_gridCallWaitingButtonBar.Visibility = Visibility.Collapsed;
			_gridFlashRinger.Children.Remove(callWaitingRinger);
		}

		private void _buttonCallWaitingAnswerWithHold_Click(object sender, RoutedEventArgs e)
		{
			TelemetryManager.Instance.InCallUsage($"Answer incoming call", $"With hold");
			CallServicesModel.AnswerWithHold();
			closeCallWaitingAlert();
		}

		private void _buttonCallWaitingAnswerWithHangUp_Click(object sender, RoutedEventArgs e)
		{
			TelemetryManager.Instance.InCallUsage($"Answer incoming call", $"With hang up");
			CallServicesModel.AnswerWithHangUp();
			closeCallWaitingAlert();
		}

		private void _buttonCallWaitingDecline_Click(object sender, RoutedEventArgs e)
		{
			TelemetryManager.Instance.InCallUsage($"Decline incoming call", "");
			CallServicesModel.DeclineIncomingCall();
			closeCallWaitingAlert();
		}

		private void _buttonHangUp_Click(object sender, RoutedEventArgs e)
		{
			TelemetryManager.Instance.InCallUsage($"Hang up", "");
			if (ViewModel.ActiveCall != null)
			{
				ViewModel.ActiveCall.HangUp();
				ViewModel.IsJoining = false;
			}
		}

		private void HideControlsTimerTick(object sender, EventArgs e)
		{
			if (CanHideControls())
			{
				// The timer stops only when it actually hides the controls; otherwise it keeps
				// ticking every interval and re-checks.
				hideControlsTimer.Stop();
				HideControls();
			}
		}

		public void displayCallWaitingAlert(Call call)
		{
			ViewModel.CallWaitingCallerID = new CallerIDButtonVM(call);
			_preCallWaitingCallControlsVisibility = _gridCallControlsExpander.Visibility;
			// Passing null clears the running animations, because animated values override local
			// values and the settings below would otherwise have no effect.
			_gridCallControlsExpander.BeginAnimation(OpacityProperty, null);
			_gridCallControlsExpander.BeginAnimation(HeightProperty, null);

			_gridCallControlsExpander.Opacity = 1;
			_gridCallControlsExpander.Height = 112;
			_gridIncomingCallBar.Visibility = Visibility.Visible;
			_gridCallWaitingButtonBar.Visibility = Visibility.Visible;
			_gridCallControls.Visibility = Visibility.Collapsed;
			InCallOptionsGrid.Visibility = Visibility.Collapsed;

			callWaitingRinger = new FlashRinger();
			callWaitingRinger.CallDirection = CallDirection.INBOUND;
			callWaitingRinger.RingCount = 1;
			_gridFlashRinger.Children.Insert(0, callWaitingRinger);

			// Focus goes to answer-with-hold when the active call can be held; otherwise that
			// button is collapsed and answer-with-hang-up gets focus.
			if (CallServicesModel.ActiveCall.IsHoldable)
			{
				_buttonCallWaitingAnswerWithHold.Visibility = Visibility.Visible;
				_buttonCallWaitingAnswerWithHold.Focus();
			}
			else
			{
				_buttonCallWaitingAnswerWithHold.Visibility = Visibility.Collapsed;
				_buttonCallWaitingAnswerWithHangUp.Focus();
			}
		}

		private void ConferenceManager_LocalRingCountChanged(int ringCount)
		{
			// Updates only while a ringer exists; calls from other threads re-post themselves to
			// the dispatcher.
			if (base.Dispatcher.CheckAccess())
			{
				if (callWaitingRinger != null)
				{
					callWaitingRinger.RingCount = ringCount;
				}
			}
			else
			{
				base.Dispatcher.BeginInvoke(new Action<int>(ConferenceManager_LocalRingCountChanged), ringCount);
			}
		}

		protected override void SaveWindowSizes()
		{
			base.SaveWindowSizes();
			PropertyManager.SetPropertyValue("VideoCallWindowShowSelfView", !ViewModel.IsSelfViewHidden ? 1 : 0);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			// A call already in CLOSE is cleared first, so the hang-up below is not sent to it.
			if (CallServicesModel.ActiveCall?.State == CallState.CLOSE)
			{
				CallServicesModel.ActiveCall = null;
			}

			// The comparison with false is not true when ActiveCall is null, so this never
			// dereferences a null call, and calls with IsSignMailInitiated set are left running.
			if (CallServicesModel.ActiveCall?.IsSignMailInitiated == false)
			{
				CallServicesModel.ActiveCall.HangUp();
			}

			CallServicesModel.OutGoingCall?.HangUp();
			CallServicesModel.CallOnHold?.HangUp();
			CallServicesModel.AnsweredCall?.HangUp();

			// Every handler subscribed in the constructor is removed here, except the one on the
			// call's DhviStateChanged.
			IsVisibleChanged -= VideoCallWindow_IsVisibleChanged;
			NavigationPresenter.CloseSelectContactWindow();
			ViewModel.Dispose();
			sharedContactPresenter.Dispose();
			hideControlsTimer.Stop();
			hideControlsTimer = null;
			NavigationPresenter.AnnounceCallTerminated -= NavigationPresenter_AnnounceCallTerminated;
			NavigationPresenter.AnnounceCallEnded -= NavigationPresenter_AnnounceCallEnded;
			CallServicesModel.AnnounceLocalVideoPrivacy -= NavigationPresenter_AnnounceLocalVideoPrivacy;
			ConferenceManager.LocalLightRingFlash -= ConferenceManager_LocalLightRingFlash;
			ConferenceManager.LocalRingCountChanged -= ConferenceManager_LocalRingCountChanged;

			// Capture stops unless the main window is shown and visible; in that case it keeps
			// running and the main window is brought forward.
			if (MainWindowPresenter.Shown && MainWindowPresenter.MainWindow != null)
			{
				if (MainWindowPresenter.MainWindow.Visibility != Visibility.Visible)
				{
					VideoCaptureManager.Instance.AllowVideoCapture = false;
					VideoCaptureManager.Instance.StopVideoCapture();
				}

				MainWindowPresenter.MainWindow.BringToFrontAfterCall();
			}
			else
			{
				VideoCaptureManager.Instance.AllowVideoCapture = false;
				VideoCaptureManager.Instance.StopVideoCapture();
			}
		}

		/// <summary>
		/// When true, UpdateVideoPrivacyMode leaves privacy untouched, whatever the window state.
		/// </summary>
		public bool DoNotAllowVideoPrivacyChanges { get; set; }

		/// <summary>
		/// Where a click last hid the controls; it is (0,0) until the first such click.
		/// </summary>
		private Point clickToHideLocation;

		private void ToggleHide_Click(object sender, MouseButtonEventArgs e)
		{
			// A click hides the controls only if they are fully shown and hiding is allowed, and
			// it records the point for the mouse-move threshold; otherwise it shows them.
			if (AreControlsShown())
			{
				if (CanHideControls())
				{
					HideControls();
					clickToHideLocation = e.GetPosition(this);
				}
			}
			else
			{
				ShowControls();
			}
		}

		private void OnDhviStateChanged(DhviCallState state)
		{
			Dispatcher.InvokeAsync(() =>
			{
				// Only the states before connection force the controls visible; any other state
				// leaves them as they are.
				switch (state)
				{
					case DhviCallState.NEW:
					case DhviCallState.WILL_PLACE:
					case DhviCallState.IN_QUEUE:
					case DhviCallState.CONNECTING:
						ShowControls();
						break;
				}
			});
		}

        private void ControlsExpander_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the press handled so handlers further along the route do not also treat it as
            // a click.
            e.Handled = true;
        }

		internal Task WaitForClose()
		{
			// Closed sets the event, and the task waits on a thread-pool thread rather than
			// blocking the UI thread that must raise Closed.
			AutoResetEvent evt = new AutoResetEvent(false);

			Closed += (s, a) => evt.Set();

			return Task.Run(()=> evt.WaitOne());
		}
	}
}
