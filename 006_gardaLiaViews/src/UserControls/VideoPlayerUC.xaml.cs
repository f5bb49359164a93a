using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using gardaLia.Views.Converters;
using gardaLia.Views.CustomControls;
using gardaLia.Views.Windows;

namespace gardaLia.Views.UserControls
{
    /// <summary>
    /// Plays one video with play/pause, a position slider and a full-screen button.
    /// </summary>
    public partial class VideoPlayerUC : UserControl
    {
        /// <summary>
        /// What the full-screen button does: make the window full screen, or return it to a window.
        /// </summary>
        public enum FullScreenCommandTypes
        {
            FullScreen,
            Windowed
        }

        private static event Action PauseRequested;

        /// <summary>
        /// Pauses every player that is shown.
        /// </summary>
        public static void RequestPause() => PauseRequested?.Invoke();

        public static readonly RoutedEvent FullScreenToggleEvent =
            EventManager.RegisterRoutedEvent("FullScreenToggle", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VideoPlayerUC));

        public static readonly DependencyProperty IsVideoDisplayedProperty = Register(nameof(IsVideoDisplayed), typeof(bool), true);
        public static readonly DependencyProperty AreControlsDisplayedProperty = Register(nameof(AreControlsDisplayed), typeof(bool), true);
        public static readonly DependencyProperty TextProperty = Register(nameof(Text), typeof(string), "");
        public static readonly DependencyProperty TextFontSizeProperty = Register(nameof(TextFontSize), typeof(double), 24.0);
        public static readonly DependencyProperty VideoSourceUriProperty = Register(nameof(VideoSourceUri), typeof(Uri), null);
        public static readonly DependencyProperty StartsPausedProperty = Register(nameof(StartsPaused), typeof(bool), false);
        public static readonly DependencyProperty FullScreenCommandTypeProperty = Register(nameof(FullScreenCommandType), typeof(FullScreenCommandTypes), FullScreenCommandTypes.FullScreen);
        public static readonly DependencyProperty VideoInformationProperty = Register(nameof(VideoInformation), typeof(object), null);
        public static readonly DependencyProperty SliderMaximumProperty = Register(nameof(SliderMaximum), typeof(double), 0.0);
        public static readonly DependencyProperty TotalTimeProperty = Register(nameof(TotalTime), typeof(TimeSpan), TimeSpan.Zero);
        public static readonly DependencyProperty AutoHideControlsProperty = Register(nameof(AutoHideControls), typeof(bool), false);
        public static readonly DependencyProperty DisplayErrorsLocallyProperty = Register(nameof(DisplayErrorsLocally), typeof(bool), false);
        public static readonly DependencyProperty MediaFailedErrorMessageProperty = Register(nameof(MediaFailedErrorMessage), typeof(string), "");

        private static DependencyProperty Register(string name, Type type, object defaultValue) =>
            DependencyProperty.Register(name, type, typeof(VideoPlayerUC), new PropertyMetadata(defaultValue, OnPropertyChanged));

        private readonly DispatcherTimer positionTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
        private bool isPlaying;
        private bool updatingSlider;

        public VideoPlayerUC()
        {
            InitializeComponent();
            FullScreenCommand = new ToggleFullScreenCommand(this);
            positionTimer.Tick += (s, e) => ShowPosition();
            UpdateControls();
        }

        public event RoutedEventHandler MediaFailed;

        public event RoutedEventHandler FullScreenToggle
        {
            add { AddHandler(FullScreenToggleEvent, value); }
            remove { RemoveHandler(FullScreenToggleEvent, value); }
        }

        public ICommand FullScreenCommand { get; }

        public VideoMediaElement MediaElement => Media;

        public bool PlayedToEnd { get; private set; }

        public bool IsVideoDisplayed { get => (bool)GetValue(IsVideoDisplayedProperty); set => SetValue(IsVideoDisplayedProperty, value); }
        public bool AreControlsDisplayed { get => (bool)GetValue(AreControlsDisplayedProperty); set => SetValue(AreControlsDisplayedProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public double TextFontSize { get => (double)GetValue(TextFontSizeProperty); set => SetValue(TextFontSizeProperty, value); }
        public Uri VideoSourceUri { get => (Uri)GetValue(VideoSourceUriProperty); set => SetValue(VideoSourceUriProperty, value); }
        public bool StartsPaused { get => (bool)GetValue(StartsPausedProperty); set => SetValue(StartsPausedProperty, value); }
        public FullScreenCommandTypes FullScreenCommandType { get => (FullScreenCommandTypes)GetValue(FullScreenCommandTypeProperty); set => SetValue(FullScreenCommandTypeProperty, value); }
        public object VideoInformation { get => GetValue(VideoInformationProperty); set => SetValue(VideoInformationProperty, value); }
        public double SliderMaximum { get => (double)GetValue(SliderMaximumProperty); set => SetValue(SliderMaximumProperty, value); }
        public TimeSpan TotalTime { get => (TimeSpan)GetValue(TotalTimeProperty); set => SetValue(TotalTimeProperty, value); }
        public bool AutoHideControls { get => (bool)GetValue(AutoHideControlsProperty); set => SetValue(AutoHideControlsProperty, value); }
        public bool DisplayErrorsLocally { get => (bool)GetValue(DisplayErrorsLocallyProperty); set => SetValue(DisplayErrorsLocallyProperty, value); }
        public string MediaFailedErrorMessage { get => (string)GetValue(MediaFailedErrorMessageProperty); set => SetValue(MediaFailedErrorMessageProperty, value); }

        /// <summary>
        /// Called by the window after it changed state: in full screen the button returns to a window.
        /// </summary>
        public void SetFullScreenToggleCommand(bool isFullScreen)
        {
            FullScreenCommandType = isFullScreen ? FullScreenCommandTypes.Windowed : FullScreenCommandTypes.FullScreen;
        }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var player = (VideoPlayerUC)d;
            if (e.Property == VideoSourceUriProperty)
                player.OpenSource();
            else if (e.Property == AreControlsDisplayedProperty || e.Property == AutoHideControlsProperty)
                player.UpdateControls();
            else if (e.Property == TotalTimeProperty)
                player.ShowPosition();
        }

        private void OpenSource()
        {
            PlayedToEnd = false;
            Media.Source = VideoSourceUri;
            if (VideoSourceUri == null)
            {
                SetPlaying(false);
                return;
            }
            IsVideoDisplayed = true;
            if (StartsPaused)
            {
                Media.Pause();
                SetPlaying(false);
            }
            else
            {
                Media.Play();
                SetPlaying(true);
            }
        }

        private void SetPlaying(bool playing)
        {
            isPlaying = playing;
            if (playing)
                positionTimer.Start();
            else
                positionTimer.Stop();
        }

        private void Pause()
        {
            if (!isPlaying)
                return;
            Media.Pause();
            SetPlaying(false);
            ShowPosition();
        }

        private void PlayPauseButton_Click(object sender, RoutedEventArgs e)
        {
            if (isPlaying)
            {
                Pause();
                return;
            }
            if (VideoSourceUri == null)
                return;
            if (PlayedToEnd)
            {
                Media.Position = TimeSpan.Zero;
                PlayedToEnd = false;
            }
            Media.Play();
            SetPlaying(true);
        }

        private void ShowPosition()
        {
            updatingSlider = true;
            PositionSlider.Value = Media.Position.TotalMilliseconds;
            updatingSlider = false;
            TimeText.Text = TimeSpanToStringConverter.Format(Media.Position) + " / " + TimeSpanToStringConverter.Format(TotalTime);
        }

        private void PositionSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!updatingSlider)
            {
                Media.Position = TimeSpan.FromMilliseconds(e.NewValue);
                ShowPosition();
            }
        }

        private void Media_MediaOpened(object sender, RoutedEventArgs e)
        {
            if (Media.NaturalDuration.HasTimeSpan)
            {
                SliderMaximum = Media.NaturalDuration.TimeSpan.TotalMilliseconds;
                TotalTime = Media.NaturalDuration.TimeSpan;
            }
            ShowPosition();
        }

        private void Media_MediaEnded(object sender, RoutedEventArgs e)
        {
            PlayedToEnd = true;
            Media.Pause();
            SetPlaying(false);
            ShowPosition();
        }

        private void Media_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            SetPlaying(false);
            if (DisplayErrorsLocally)
            {
                Text = MediaFailedErrorMessage;
                IsVideoDisplayed = false;
            }
            MediaFailed?.Invoke(this, e);
        }

        private void Player_Loaded(object sender, RoutedEventArgs e) => PauseRequested += Pause;

        private void Player_Unloaded(object sender, RoutedEventArgs e)
        {
            PauseRequested -= Pause;
            SetPlaying(false);
        }

        private void Player_MouseChanged(object sender, MouseEventArgs e) => UpdateControls();

        private void UpdateControls()
        {
            ControlsPanel.Visibility = AreControlsDisplayed && (!AutoHideControls || IsMouseOver) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Asks the window (through FullScreenToggle) to change state, unless it is already in the
        /// state the button stands for.
        /// </summary>
        private class ToggleFullScreenCommand : ICommand
        {
            private readonly VideoPlayerUC player;

            public ToggleFullScreenCommand(VideoPlayerUC player) => this.player = player;

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter)
            {
                bool toFullScreen = player.FullScreenCommandType == FullScreenCommandTypes.FullScreen;
                if (Window.GetWindow(player) is BaseWindow window && window.IsFullScreen == toFullScreen)
                    return;
                player.RaiseEvent(new RoutedEventArgs(FullScreenToggleEvent, player));
            }
        }
    }
}
