/*
 * Adds a StartPosition dependency property to MediaElement and seeks to it from a MediaOpened
 * handler, so each newly opened source resumes there.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace gardaLia.Views.CustomControls
{
    /// <summary>
    /// A MediaElement that starts at StartPosition each time a source opens (a saved pause point).
    /// </summary>
    public class VideoMediaElement : MediaElement
    {
        public static readonly DependencyProperty StartPositionProperty =
            DependencyProperty.Register(nameof(StartPosition), typeof(TimeSpan), typeof(VideoMediaElement), new PropertyMetadata(TimeSpan.Zero));

        public VideoMediaElement()
        {
            MediaOpened += (s, e) =>
            {
                // A zero start leaves playback at the beginning. A position at or past a known
                // duration is ignored, and an unknown duration accepts any position.
                if (StartPosition > TimeSpan.Zero && (!NaturalDuration.HasTimeSpan || StartPosition < NaturalDuration.TimeSpan))
                    Position = StartPosition;
            };
        }

        public TimeSpan StartPosition
        {
            get { return (TimeSpan)GetValue(StartPositionProperty); }
            set { SetValue(StartPositionProperty, value); }
        }
    }
}
