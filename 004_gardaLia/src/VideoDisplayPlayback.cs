/*
 * Displays the received remote video, and swaps its size and background between the live video
 * brush, black, an on-hold brush, a privacy brush and joining or resuming status frames. Loaded
 * takes a reference on the shared D3D image from VideoReceiveFrameManager and subscribes to the
 * image, frame-size and please-wait events. Unloaded releases that reference and removes the same
 * handlers, so each load is paired with one unload. UpdateDisplay is the property-changed callback
 * for CallState, IsJoining and PrivacyEnabled, and it chooses the background from all four state
 * properties. Size and frame-rate updates are marshalled through NavigationPresenter before the
 * control is touched.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using gardaLia.Controls;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.Views.Localization;
using gardaLia.Views.UserControls;

namespace gardaLia
{
    public class VideoDisplayPlayback : global::gardaLia.Views.CustomControls.VideoDisplay
    {
        /// <summary>
        /// Built in Loaded from the manager's D3D image and null before that. ImageSourceChanged
        /// ignores events while it is null.
        /// </summary>
        private ImageBrush videoBrush;

        /// <summary>
        /// Make this dependency property available to bind to in PC code for all children controls.
        /// </summary>
        public static readonly DependencyProperty PrivacyEnabledProperty = DependencyProperty.Register("PrivacyEnabled", typeof(Boolean), typeof(VideoDisplayPlayback), new PropertyMetadata(false, new PropertyChangedCallback(UpdateDisplay)));

        /// <summary>
        /// Get the Privacy Enabled status.
        /// </summary>
        public bool PrivacyEnabled
        {
            get { return (Boolean)GetValue(PrivacyEnabledProperty); }
            set { SetValue(PrivacyEnabledProperty, value); }
        }
        /// <summary>
        /// Make this dependency property available to bind to in PC code for all children controls.
        /// </summary>
        public static readonly DependencyProperty IsJoiningProperty = DependencyProperty.Register("IsJoining", typeof(Boolean), typeof(VideoDisplayPlayback), new PropertyMetadata(false, new PropertyChangedCallback(UpdateDisplay)));

        /// <summary>
        /// Get privacy conference "Joining" status.
        /// </summary>
        public bool IsJoining
        {
            get { return (Boolean)GetValue(IsJoiningProperty); }
            set { SetValue(IsJoiningProperty, value); }
        }

        public VideoDisplayPlayback()
        {
            SnapsToDevicePixels = true;

            // Starting size comes from the manager until a frame-size event or UpdateDisplay
            // replaces it.
            VideoSize size = VideoReceiveFrameManager.Instance.GetSize();
            Width = size.Width;
            Height = size.Height;

            this.Loaded += VideoDisplayPlayback_Loaded;
            this.Unloaded += VideoDisplayPlayback_Unloaded;

            // SetResourceReference because we don't know that it's black at this point in time when the app is starting up
            this.SetResourceReference(FrameBackgroundProperty, "ThemeRemoteFrameBackground");
        }

        private void VideoDisplayPlayback_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this) == false)
            {
                // The frame manager is cleared before a reference to its D3D image is taken, and
                // the brush wraps that image's source.
                VideoReceiveFrameManager.Instance.Clear();
                videoBrush = new ImageBrush(VideoReceiveFrameManager.Instance.AddRefD3DImage().ImageSource);
                // Empty event args are enough because UpdateDisplay reads only the current
                // property values, so this applies the present state now that videoBrush exists.
                UpdateDisplay(this, new DependencyPropertyChangedEventArgs());

                // Unloaded removes each of these handlers, so they are attached only while the
                // control is loaded.
                VideoReceiveFrameManager.Instance.ImageSourceChanged += VideoReceiveFrameManager_ImageSourceChanged;
                VideoReceiveFrameManager.Instance.FrameSizeChange += SizeChange;

                ConferenceManager.PleaseWaitMessageReceived += OnPleaseWaitMessageReceived;
            }
        }

        private void VideoDisplayPlayback_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this) == false)
            {
                // Important to release this right away
                // Prevents a crash when the user rapidly turns on and off the Settings view.
                VideoReceiveFrameManager.Instance.RemoveRefD3DImage();
                VideoReceiveFrameManager.Instance.ImageSourceChanged -= VideoReceiveFrameManager_ImageSourceChanged;
                VideoReceiveFrameManager.Instance.FrameSizeChange -= SizeChange;
                ConferenceManager.PleaseWaitMessageReceived -= OnPleaseWaitMessageReceived;
            }
        }

        /// <summary>
        /// Replacing the brush's source in place keeps Background pointing at the same brush, so
        /// the live video view updates without going through UpdateDisplay.
        /// </summary>
        private void VideoReceiveFrameManager_ImageSourceChanged(DirectXImagePlayback D3DImage)
        {
            if (videoBrush != null)
            {
                if (D3DImage != null)
                    videoBrush.ImageSource = D3DImage.ImageSource;
                else
                    videoBrush.ImageSource = null;
            }
        }

        private void SizeChange(int Width, int Height)
        {
            // Calls itself again through NavigationPresenter with the same arguments so that the
            // else branch sets Width and Height from there.
            if (NavigationPresenter.IsInvokeRequired)
            {
                NavigationPresenter.Invoke(new Action<int, int>(SizeChange), Width, Height);
            }
            else
            {
                this.Width = Width;
                this.Height = Height;
            }
        }

        /// <summary>
        /// Make this depedency property available to bind to in PC code for all children controls.
        /// </summary>
        public static readonly DependencyProperty CallStateProperty = DependencyProperty.Register("CallState", typeof(CallState), typeof(VideoDisplayPlayback), new PropertyMetadata(global::gardaLia.Engine.CallState.Idle, new PropertyChangedCallback(UpdateDisplay)));

        public CallState CallState
        {
            get { return (CallState)GetValue(CallStateProperty); }
            set { SetValue(CallStateProperty, value); }
        }

        /// <summary>
        /// Make this dependency property available to bind to in PC code for all children controls.
        /// </summary>
        public static readonly DependencyProperty DhviStateProperty = DependencyProperty.Register("DhviState", typeof(DhviCallState), typeof(VideoDisplayPlayback), new PropertyMetadata(global::gardaLia.Engine.DhviCallState.Disabled));

        public DhviCallState DhviState
        {
            get { return (DhviCallState)GetValue(DhviStateProperty); }
            set { SetValue(DhviStateProperty, value); }
        }

        /// <summary>
        /// Example: CallState OnHold with DhviState Disabled gives 960 by 720 and the on-hold
        /// brush. With DhviState Enabled the control keeps its previous size and background. With
        /// Idle, IsJoining false and PrivacyEnabled true it shows 960 by 720 with the privacy
        /// brush.
        /// </summary>
        private static void UpdateDisplay(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var display = sender as VideoDisplayPlayback;

            if (display != null)
            {
                CallState cs = display.CallState;

                switch (cs)
                {
                    case Engine.CallState.Finished:
                    case Engine.CallState.Terminated:
                        {
                            // Only the background changes here, so the width and height from the
                            // previous state stay as they were.
                            display.Background = Brushes.Black;
                            break;
                        }
                    case Engine.CallState.OnHold:
                    case Engine.CallState.RemoteOnHold:
                    case Engine.CallState.LocalAndRemoteOnHold:
                        {
                            if (display.DhviState == DhviCallState.Enabled)
                            {
                                // Leaves size and background untouched, so whatever was last shown
                                // stays on screen.
                                break;
                            }

                            // Set width & height defauls: 960 x 720
                            display.Width = 960;
                            display.Height = 720;

                            display.Background = display.CallIsOnHoldBrush;
                            break;
                        }
                    default:
                        {
                            if (display.IsJoining)
                            {
                                display.Width = 960;
                                display.Height = 720;

                                string joiningText = Localize.GetString(LocalizationNames.CIR_EntryQueue_Conference_Connecting);
                                // The status frame is rendered through GetVisualBrush, so the text
                                // comes from localization at the time of this call.
                                display.Background = display.GetVisualBrush(new StatusFrameUC() { Text = joiningText });
                            }
                            else if (display.PrivacyEnabled)
                            {
                                display.Width = 960;
                                display.Height = 720;

                                display.Background = display.VideoPrivacyEnabledBrush;
                            }
                            else
                            {
                                // Resets the manager before reading its size, so the control
                                // returns to the manager's current frame size and the live brush.
                                VideoReceiveFrameManager.Instance.Clear();
                                VideoSize size = VideoReceiveFrameManager.Instance.GetSize();

                                display.Width = size.Width;
                                display.Height = size.Height;
                                display.Background = display.videoBrush;
                            }

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Sets size and background directly, not through UpdateDisplay, so the next change to
        /// CallState, IsJoining or PrivacyEnabled replaces this message.
        /// </summary>
        private void ShowResumingMessage()
        {
            // Set width & height defauls: 960 x 720
            Width = 960;
            Height = 720;

            string connectingText = Localize.GetString(LocalizationNames.CIR_EntryQueue_Conference_Resuming);
            Background = GetVisualBrush(new StatusFrameUC() { Text = connectingText, Icon = Views.Enumerations.IconTypes.pause_large });
        }

        private void OnPleaseWaitMessageReceived()
        {
            // BeginInvoke queues the update on the control's dispatcher, and the event handler
            // returns without waiting for it.
            Dispatcher.BeginInvoke(new Action(ShowResumingMessage));
        }

        protected override void FrameRateUpdate(object state)
        {
            if (NavigationPresenter.IsInvokeRequired)
            {
                // Uses BeginInvoke rather than Invoke, so the caller does not wait for the frame
                // rate to be copied.
                NavigationPresenter.BeginInvoke(new Action<object>(FrameRateUpdate), state);
            }
            else
            {
                FrameRate = VideoReceiveFrameManager.Instance.FrameRate;
            }
        }
    }
}
