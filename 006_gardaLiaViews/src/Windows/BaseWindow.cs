/*
 * Remembers and restores a window's size, position, state and full-screen flag through a settings
 * object, resets all open instances to their default sizes on request, and switches a borderless
 * full-screen mode through native window calls. OnInitialized captures the size and placement the
 * window starts with as defaults, loads saved settings and then subscribes to a shared static
 * reset event; OnClosed unsubscribes and saves. Full screen follows the IsFullScreen dependency
 * property, whose change callback either strips the frame to cover the monitor or restores styles,
 * bounds and state. Mouse overrides filter raw events into virtual hooks for subclasses.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.ComponentModel;
using static Common.Settings.TordelorSettings;
using System.Runtime.InteropServices;
using gardaLia.Views.ExtensionMethods;

namespace gardaLia.Views.Windows
{
	public class BaseWindow : Window
	{
		/// <summary>
		/// Fixed style values written back when leaving full screen, in place of the styles that
		/// were read before entering it.
		/// </summary>
		private const int WINDOW_STYLE = 382664704;
		private const int WINDOW_EX_STYLE = 262912;

		/// <summary>
		/// Static so that RestoreDefaultWindowSizes reaches every open instance; each window
		/// subscribes in OnInitialized and unsubscribes in OnClosed.
		/// </summary>
		private static event Action SetToDefaultSize;
		private double _defaultWidth, _defaultHeight;
		private double defaultLeft, defaultTop;
		private WindowState defaultWindowState;
		private Point lastMousePosition;
		private bool mouseActuallyEntered;
		/// <summary>
		/// Normal-state bounds used by RestoreFromFullScreen; seeded at load and refreshed by
		/// GetWindowRect only when full screen is entered from Normal state.
		/// </summary>
		private NativeMethods.RECT windowRect;
		private WindowState savedWindowState;
		/// <summary>
		/// Falls back to a new WindowSettings when GetWindowSettings returns null, so loading and
		/// saving never work on null.
		/// </summary>
		private readonly WindowSettings windowSettings;
		private IntPtr hWnd;

		public BaseWindow()
		{
			var settings = GetWindowSettings();
			if(settings != null)
				windowSettings = settings;
			else
				windowSettings = new WindowSettings();
		}

		/// <summary>
		/// Clamped on write and again on read, so the default never exceeds the current work area
		/// even if it shrank later; for example, a stored 2000 on a 1920-wide work area reads as
		/// 1920.
		/// </summary>
		protected double DefaultWidth
		{
			get
			{
				return Math.Min(_defaultWidth, SystemParameters.WorkArea.Width);
			}
            set
            {
                _defaultWidth = System.Math.Min(value, System.Windows.SystemParameters.WorkArea.Width);
            }
		}

		protected double DefaultHeight
		{
			get
			{
				return Math.Min(_defaultHeight, SystemParameters.WorkArea.Height);
			}
            set
            {
                _defaultHeight = System.Math.Min(value, System.Windows.SystemParameters.WorkArea.Height);
            }
		}

		public bool IsClosed
		{
			get;
			private set;
		}

		/// <summary>
		/// Raises the shared event so every subscribed window returns to its defaults, then
		/// activates each window that WindowEM.IsModal reports as modal.
		/// </summary>
		public static void RestoreDefaultWindowSizes()
		{
			SetToDefaultSize?.Invoke();

			foreach (Window window in Application.Current.Windows)
			{
				if (WindowEM.IsModal(window))
				{
					window.Activate();
				}
			}
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			var windowInteropHelper = new WindowInteropHelper(this);
			// Creating the native window now, before it is shown, gives the full-screen calls that
			// LoadWindowSizes may trigger a valid hWnd.
			windowInteropHelper.EnsureHandle(); // we need the handle to exist 
			hWnd = windowInteropHelper.Handle; // and hold on to it

			// These are the values the window starts with, captured before LoadWindowSizes
			// replaces them with saved settings.
			defaultTop = Top;
			defaultLeft = Left;

			DefaultWidth = Width;
			DefaultHeight = Height;
			defaultWindowState = WindowState;


			LoadWindowSizes();
			SetToDefaultSize += RestoreDefaultSizes;
		}

        protected override void OnClosed(EventArgs e)
        {
            IsClosed = true;

            SetToDefaultSize -= RestoreDefaultSizes;

            base.OnClosed(e);

            SaveWindowSizes();
        }

        private void RestoreDefaultSizes()
		{
			OnRestoreDefaultSizes();
			// Full screen is left first, because leaving it restores windowRect and
			// savedWindowState; the defaults set below then replace them.
			IsFullScreen = false;
			WindowState = defaultWindowState;
						
			//Here we apply the window state again because the SettingsWindow erroniously changes the WindowState back...
			WindowState = defaultWindowState;

			switch (WindowStartupLocation)
			{
				case WindowStartupLocation.Manual:
					// A top and left of zero both count as no explicit position, so the window
					// falls through to centering.
					if (defaultTop != 0 || defaultLeft != 0)
					{
						Top = defaultTop;
						Left = defaultLeft;
						break;
					}

					goto case WindowStartupLocation.CenterScreen;

				case WindowStartupLocation.CenterScreen:
				case WindowStartupLocation.CenterOwner:
					// Centers within the work area using the clamped defaults; for example, a
					// 1040-high work area and an 800 default height give Top 120.
					Top = (SystemParameters.WorkArea.Height - DefaultHeight) / 2;
					Left = (SystemParameters.WorkArea.Width - DefaultWidth) / 2;
					break;
			}

			Width = DefaultWidth;
			Height = DefaultHeight;
		}

		protected virtual void OnRestoreDefaultSizes()
		{
		}

		public virtual WindowSettings GetWindowSettings()
		{
			return Settings.MainWindow;
		}

		protected virtual void LoadWindowSizes()
		{
			// Nothing is loaded in the designer.
			if (DesignerProperties.GetIsInDesignMode(this)) return;
		
			// Saved bounds are applied only when both sizes are positive and the window was saved
			// in Normal state; otherwise the starting size is kept.
			if (windowSettings.Width > 0 && windowSettings.Height > 0 && windowSettings.WindowState == WindowState.Normal)
			{
				Width = windowSettings.Width;
				Height = windowSettings.Height;
				Top = windowSettings.Top;
				Left = windowSettings.Left;
			}
            Width = System.Math.Min(Width, System.Windows.SystemParameters.WorkArea.Width);
            Height = System.Math.Min(Height, System.Windows.SystemParameters.WorkArea.Height);

			// Seeds the restore rectangle so leaving full screen works even when the window starts
			// in full screen and was never Normal.
			windowRect = new NativeMethods.RECT(Left, Top, Left + Width, Top + Height);
			//If the person closed whilst it's minimized then the windowState when loading will be minimized which if we force that onto this form would break it.
			WindowState = windowSettings.WindowState == WindowState.Minimized ? defaultWindowState : windowSettings.WindowState;
			savedWindowState = WindowState;
            // Assigning true fires OnIsFullScreenChanged and enters full screen at once.
            IsFullScreen = windowSettings.IsFullScreen;
        }

		protected virtual void SaveWindowSizes()
		{
			if (DesignerProperties.GetIsInDesignMode(this)) return;
			
            // Bounds are stored only from a Normal, non-full-screen window, so saved bounds always
            // describe a restorable window; state and the full-screen flag are stored in every
            // case.
            if (!IsFullScreen && WindowState == WindowState.Normal)
            {
                windowSettings.Top = Top;
                windowSettings.Left = Left;
                windowSettings.Width = ActualWidth;
                windowSettings.Height = ActualHeight;
            }

            windowSettings.WindowState = WindowState;
            windowSettings.IsFullScreen = IsFullScreen;
            SaveSettings();
		}
		#region keeping track of the mouse on this window

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			//Use both methods to improve hit accuracy when the cursor is entering the window
			var currentMousePosition = e.GetPosition(this);

			// Forwards only real position changes, so repeated move events at the same point never
			// reach OnMouseMoved.
			if (currentMousePosition != lastMousePosition)
			{
				lastMousePosition = currentMousePosition;
				OnMouseMoved(e);
			}
		}

        protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);

			var pos = e.GetPosition(this);
			var width = ActualWidth;
			var height = ActualHeight;
			// Enter events whose point lies outside the actual size are ignored, and the flag lets
			// OnMouseHasLeft fire only after a matching OnMouseEntered.
			if (pos.X >= 0 && pos.Y >= 0 && pos.X <= width && pos.Y <= height)
			{
				mouseActuallyEntered = true;
				OnMouseEntered(e);
			}
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);

			if (mouseActuallyEntered)
			{
				mouseActuallyEntered = false;
				OnMouseHasLeft(e);
			}
		}
		#endregion
		#region Events used to track the cursor.

		protected virtual void OnMouseMoved(MouseEventArgs e)
		{
		}

		protected virtual void OnMouseEntered(MouseEventArgs e)
		{
		}

		protected virtual void OnMouseHasLeft(MouseEventArgs e)
		{
		}
		#endregion
		#region FullScreenLogic

		public static readonly DependencyProperty IsFullScreenProperty =
			DependencyProperty.Register("IsFullScreen", typeof(bool), typeof(BaseWindow), new PropertyMetadata(false, OnIsFullScreenChanged));

		public bool IsFullScreen
		{
			get { return (bool)GetValue(IsFullScreenProperty); }
			set { SetValue(IsFullScreenProperty, value); }
		}

		private void SetFullScreen()
		{
			// The state is saved before the styles change, but the rectangle only in Normal state,
			// so a maximized window keeps its earlier normal bounds.
			savedWindowState = WindowState;
			if (WindowState == WindowState.Normal)
				NativeMethods.GetWindowRect(hWnd, out windowRect);

			var style = NativeMethods.GetWindowLongPtr(hWnd, NativeMethods.GWL_STYLE).ToInt32();
			var exStyle = NativeMethods.GetWindowLongPtr(hWnd, NativeMethods.GWL_EXSTYLE).ToInt32();

			// Clearing the caption, thick frame and edge extended styles leaves a borderless
			// window.
			style &= ~((int)NativeMethods.WindowStyles.WS_CAPTION | (int)NativeMethods.WindowStyles.WS_THICKFRAME);
			exStyle &= ~((int)NativeMethods.WindowStyles.WS_EX_DLGMODALFRAME | (int)NativeMethods.WindowStyles.WS_EX_WINDOWEDGE |
				(int)NativeMethods.WindowStyles.WS_EX_CLIENTEDGE | (int)NativeMethods.WindowStyles.WS_EX_STATICEDGE);
	
			NativeMethods.SetWindowLongPtr(hWnd, NativeMethods.GWL_STYLE, new IntPtr(style));
			NativeMethods.SetWindowLongPtr(hWnd, NativeMethods.GWL_EXSTYLE, new IntPtr(exStyle));

			var mi = new NativeMethods.MONITORINFO();
			mi.cbSize = Marshal.SizeOf(mi);
			// Picks the monitor nearest the window and uses its full rectangle rather than the
			// work area, so the window covers the whole screen.
			NativeMethods.GetMonitorInfo(NativeMethods.MonitorFromWindow(hWnd, NativeMethods.MONITOR_DEFAULTTONEAREST), ref mi);

			var fullScreenRect = mi.rcMonitor;
			// SWP_FRAMECHANGED makes the altered styles take effect together with the new position
			// and size.
			NativeMethods.SetWindowPos(hWnd, IntPtr.Zero, fullScreenRect.X, fullScreenRect.Y, fullScreenRect.Width, fullScreenRect.Height,
				NativeMethods.SWP_NOZORDER | NativeMethods.SWP_NOACTIVATE | NativeMethods.SWP_FRAMECHANGED);
		}

		private void RestoreFromFullScreen()
		{
			NativeMethods.SetWindowLongPtr(hWnd, NativeMethods.GWL_STYLE, new IntPtr(WINDOW_STYLE));
			NativeMethods.SetWindowLongPtr(hWnd, NativeMethods.GWL_EXSTYLE, new IntPtr(WINDOW_EX_STYLE));

			// Returns the window to the rectangle saved earlier, then reapplies the state it had
			// before full screen.
			NativeMethods.SetWindowPos(hWnd, IntPtr.Zero, windowRect.Left, windowRect.Top, windowRect.Width, windowRect.Height,
				NativeMethods.SWP_NOZORDER | NativeMethods.SWP_NOACTIVATE | NativeMethods.SWP_FRAMECHANGED);
			WindowState = savedWindowState;
		}

		private static void OnIsFullScreenChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
            // The callback is static; the pattern match recovers the instance whose property
            // changed.
            if (d as BaseWindow is BaseWindow window)
            {
                if (window.IsFullScreen)
                    window.SetFullScreen();
                else
                    window.RestoreFromFullScreen();
            }
		}
		#endregion
	}
}
