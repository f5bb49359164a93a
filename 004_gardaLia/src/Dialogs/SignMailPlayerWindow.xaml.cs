/*
 * Wraps a video player for one SignMail message. Setting MessageListItem builds a fresh
 * SignMailInformationVM as the DataContext, disposes the previous one, and wires its pause
 * requests to IsPlaying. Callers drive playback through Duration, PausePoint and IsPlaying, which
 * pass straight to the player's slider and media element, and can listen to MediaFailed. The last
 * view model is disposed when the window closes.
 */
using System;
using System.Windows;
using Common.Settings;
using gardaLia.Engine;
using gardaLia.ViewModels.Phonebook;
using gardaLia.ViewModels.SignMail;
using gardaLia.Views.Windows;

namespace gardaLia.Dialogs
{
    /// <summary>
    /// Plays one SignMail message, resuming at its pause point, with call back and reply.
    /// </summary>
    public partial class SignMailPlayerWindow : FullScreenWindow
    {
        private MessageListItemVM messageListItem;

        public SignMailPlayerWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The message shown; its call and reply commands pause playback before they run.
        /// </summary>
        public MessageListItemVM MessageListItem
        {
            get { return messageListItem; }
            set
            {
                // The old view model is disposed before the new one replaces it; setting null
                // clears the DataContext and leaves nothing to dispose on close.
                messageListItem = value;
                (DataContext as SignMailInformationVM)?.Dispose();
                SignMailInformationVM information = value != null ? new SignMailInformationVM(value) : null;
                // The handler goes through IsPlaying, so the stored flag and the media element
                // stay in step.
                if (information != null)
                    information.PauseRequested += () => IsPlaying = false;
                DataContext = information;
            }
        }

        public MessageUrl MessageUrl { get; set; }

        public event RoutedEventHandler MediaFailed
        {
            add { VideoPlayer.MediaFailed += value; }
            remove { VideoPlayer.MediaFailed -= value; }
        }

        public TimeSpan Duration
        {
            // The slider maximum holds milliseconds: a 90-second message sets it to 90000, which
            // reads back as 00:01:30.
            get { return TimeSpan.FromMilliseconds(VideoPlayer.SliderMaximum); }
            set
            {
                VideoPlayer.SliderMaximum = value.TotalMilliseconds;
                VideoPlayer.TotalTime = value;
            }
        }

        /// <summary>
        /// Reads the playing position; writing sets where playback starts.
        /// </summary>
        public TimeSpan PausePoint
        {
            get { return VideoPlayer.MediaElement.Position; }
            set { VideoPlayer.MediaElement.StartPosition = value; }
        }

        /// <summary>
        /// Starts true without calling Play; only the setter touches the media element, and it does
        /// not compare with the old value.
        /// </summary>
        private bool isPlaying = true;
        public bool IsPlaying
        {
            get { return isPlaying; }
            set
            {
                isPlaying = value;
                if (value)
                    VideoPlayer.MediaElement.Play();
                else
                    VideoPlayer.MediaElement.Pause();
            }
        }

        public override TordelorSettings.WindowSettings GetWindowSettings()
        {
            return TordelorSettings.Settings.SignMailPlayerWindow;
        }

        /// <summary>
        /// Disposes the view model that MessageListItem created; the window made it, so the window
        /// ends it.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            (DataContext as SignMailInformationVM)?.Dispose();
            base.OnClosed(e);
        }
    }
}
