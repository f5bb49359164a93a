/*
 * A full-screen-capable window that hosts a video player control and lets callers configure
 * playback on the window itself. Every property, the event and Pause forward straight to
 * VideoPlayer, so the window keeps no state of its own except ViewID. Full-screen state lives in
 * the base window's IsFullScreen. Toggling flips that state and then tells the player which action
 * its button should offer next. The window's settings entry is taken from the shared
 * TordelorSettings object.
 */
using System;
using System.Windows;
using Common.Settings;
using static Common.Settings.TordelorSettings;
using gardaLia.Views.UserControls;

namespace gardaLia.Views.Windows
{
    public partial class VideoPlayerWindow : FullScreenWindow
    {
        public VideoPlayerWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Once the base has restored the saved sizes, a window that opens full screen sets the
        /// player's button to the Windowed command, so pressing it returns to a normal window
        /// instead of asking for full screen again.
        /// </summary>
        protected override void LoadWindowSizes()
        {
            base.LoadWindowSizes();

            if (IsFullScreen)
            {
                VideoPlayer.FullScreenCommandType = VideoPlayerUC.FullScreenCommandTypes.Windowed;
            }
        }

        /// <summary>
        /// Handlers attach directly to the player's MediaFailed, so the window never raises this
        /// event itself.
        /// </summary>
        public event RoutedEventHandler MediaFailed
        {
            add { VideoPlayer.MediaFailed += value; }
            remove { VideoPlayer.MediaFailed -= value; }
        }

        #region DependencyProperties

        public bool IsVideoDisplayed
        {
            get { return VideoPlayer.IsVideoDisplayed; }
            set { VideoPlayer.IsVideoDisplayed = value; }
        }

        public bool AreControlsDisplayed
        {
            get { return VideoPlayer.AreControlsDisplayed; }
            set { VideoPlayer.AreControlsDisplayed = value; }
        }

        public string Text
        {
            get { return VideoPlayer.Text; }
            set { VideoPlayer.Text = value; }
        }

        public double TextFontSize
        {
            get { return VideoPlayer.TextFontSize; }
            set { VideoPlayer.TextFontSize = value; }
        }

        public Uri VideoSourceUri
        {
            get { return VideoPlayer.VideoSourceUri; }
            set { VideoPlayer.VideoSourceUri = value; }
        }

        public bool StartsPaused
        {
            get { return VideoPlayer.StartsPaused; }
            set { VideoPlayer.StartsPaused = value; }
        }

        // How the full screen toggle button (in the main window) should behave: full screen or normal window
        public VideoPlayerUC.FullScreenCommandTypes FullScreenCommandType
        {
            get { return VideoPlayer.FullScreenCommandType; }
            set { VideoPlayer.FullScreenCommandType = value; }
        }
        #endregion

        #region public methods
        // Pause video playing.
        public void Pause() => VideoPlayer?.MediaElement?.Pause();
        #endregion

        public object VideoInformation
        {
            get { return VideoPlayer.VideoInformation; }
            set { VideoPlayer.VideoInformation = value; }
        }

        /// <summary>
        /// Duration is kept as the slider's maximum in milliseconds. Setting 90 seconds gives
        /// SliderMaximum 90000 and TotalTime 0:01:30, and the getter turns 90000 back into 90
        /// seconds. The setter writes both values so the slider range and the total-time display
        /// agree.
        /// </summary>
        public TimeSpan Duration
        {
            get { return TimeSpan.FromMilliseconds(VideoPlayer.SliderMaximum); }
            set
            {
                VideoPlayer.SliderMaximum = value.TotalMilliseconds;
                VideoPlayer.TotalTime = value;
            }
        }

        /// <summary>
        /// The getter and setter differ. Setting writes the start position, so a value set before
        /// playback is where it begins. Reading returns the live playback position, not the value
        /// that was set.
        /// </summary>
        public TimeSpan PausePoint
        {
            get { return VideoPlayer.MediaElement.Position;  }
            set { VideoPlayer.MediaElement.StartPosition = value; }
        }

        public bool AutoHideControls
        {
            get { return VideoPlayer.AutoHideControls; }
            set { VideoPlayer.AutoHideControls = value; }
        }

        // display media failed errors in the video window or in the gardaLia window?
        public bool DisplayErrorsLocally
        {
            get { return VideoPlayer.DisplayErrorsLocally; }
            set { VideoPlayer.DisplayErrorsLocally = value; }
        }

        public string MediaFailedErrorMessage
        {
            get { return VideoPlayer.MediaFailedErrorMessage; }
            set { VideoPlayer.MediaFailedErrorMessage = value; }
        }

        public override WindowSettings GetWindowSettings()
        {
            return TordelorSettings.Settings.VideoPlayerWindow;
        }

        /// <summary>
        /// IsFullScreen is flipped first, so the player receives the new state and its button
        /// offers the opposite action.
        /// </summary>
        private void ExecuteToggleFullScreen(object sender, RoutedEventArgs e)
        {
            IsFullScreen = !IsFullScreen;
            VideoPlayer.SetFullScreenToggleCommand(IsFullScreen);
        }

        /// <summary>
        /// The command type is forced to Windowed before the command runs, so Escape always returns
        /// to a normal window, whatever action the button was set to.
        /// </summary>
        private void _EscapeFullScreen_Press(object sender, RoutedEventArgs e)
        {
            VideoPlayer.FullScreenCommandType = VideoPlayerUC.FullScreenCommandTypes.Windowed;
            VideoPlayer.FullScreenCommand.Execute(null);
        }

        /// <summary>
        /// ViewID is used to keep track of who's calling the video.
        /// </summary>
        public int ViewID { get; set; }

        /// <summary>
        /// This is read-only, because whether playback reached the end is tracked by the player.
        /// </summary>
        public bool PlayedToEnd => VideoPlayer.PlayedToEnd;
    }
}
