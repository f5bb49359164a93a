/*
 * An abstract Border base that ties its frame colours and border thickness to theme resources and
 * binds its own border to them. Loading starts a thread-pool timer that drives the derived
 * FrameRateUpdate and keeps AspectRatio in step with the rendered size; unloading stops both. Each
 * protected brush property builds a fresh status frame whose colours follow this control's
 * FrameBackground and FrameForeground.
 */
using gardaLia.Views.Enumerations;
using gardaLia.Views.Localization;
using gardaLia.Views.UserControls;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace gardaLia.Views.CustomControls
{
    public abstract class VideoDisplay : Border
    {
        #region Dependency Properties

        public static readonly DependencyProperty AspectRatioProperty =
            DependencyProperty.Register("AspectRatio", typeof(double), typeof(VideoDisplay), new PropertyMetadata((double)0));

        public static readonly DependencyProperty FrameRateProperty =
            DependencyProperty.Register("FrameRate", typeof(int), typeof(VideoDisplay), new PropertyMetadata(StartingFrameRate));

        public static readonly DependencyProperty FrameForegroundProperty =
            DependencyProperty.Register("FrameForeground", typeof(Brush), typeof(VideoDisplay), new PropertyMetadata(Brushes.White));

        public static readonly DependencyProperty FrameBackgroundProperty =
            DependencyProperty.Register("FrameBackground", typeof(Brush), typeof(VideoDisplay), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty FrameBorderThicknessProperty =
            DependencyProperty.Register("FrameBorderThickness", typeof(Thickness), typeof(VideoDisplay), new PropertyMetadata(new Thickness(0)));

        #endregion Dependency Properties

        private Timer frameRateUpdateTimer;
        private const int StartingFrameRate = 33;

        public VideoDisplay()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;

            // These are resource references rather than plain values, so a theme swap at run time
            // updates the properties. FrameBackground is not bound to Background here and reaches
            // only the status frames.
            this.SetResourceReference(FrameForegroundProperty, "ThemeStatusFrameForeground");
            this.SetResourceReference(FrameBackgroundProperty, "ThemeRemoteFrameBackground");
            this.SetResourceReference(FrameBorderThicknessProperty, "ThemeStatusFrameBorderThickness");

            // Binding to the control's own properties makes the border follow any later change,
            // whether it comes from the theme reference or a local set.
            this.SetBinding(Border.BorderBrushProperty, new Binding("FrameForeground") { Source = this });
            this.SetBinding(Border.BorderThicknessProperty, new Binding("FrameBorderThickness") { Source = this });
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // System.Threading.Timer fires on thread-pool threads, first after 5 seconds and then
            // every 500 ms. FrameRateUpdate overrides therefore run off the UI thread and must go
            // through the Dispatcher before touching a dependency property. The state argument is
            // always null.
            frameRateUpdateTimer = new Timer(FrameRateUpdate, null, 5000, 500);
            // Every load resets FrameRate to 33, which is also its registered default.
            FrameRate = StartingFrameRate;

            SizeChanged += VideoDisplay_SizeChanged;
            // The handler is called once directly so that AspectRatio is set without waiting for
            // the next resize. The handler ignores both arguments, so passing nulls is harmless.
            VideoDisplay_SizeChanged(null, null);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Loaded and Unloaded can each occur more than once for the same control. Each load
            // creates a new timer, and each unload disposes the current one and clears the field.
            frameRateUpdateTimer.Dispose();
            frameRateUpdateTimer = null;

            SizeChanged -= VideoDisplay_SizeChanged;
        }

        /// <summary>
        /// When ActualHeight is 0, the division gives infinity, or NaN when the width is 0 as well.
        /// </summary>
        private void VideoDisplay_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Uses the rendered size, so it holds whether or not Width and Height are set.
            AspectRatio = ActualWidth / ActualHeight;
        }

        #region Properties

        public double AspectRatio
        {
            get { return (double)GetValue(AspectRatioProperty); }
            set { SetValue(AspectRatioProperty, value); }
        }

        public int FrameRate
        {
            get { return (int)GetValue(FrameRateProperty); }
            set { SetValue(FrameRateProperty, value); }
        }

        public Brush FrameForeground
        {
            get { return (Brush)GetValue(FrameForegroundProperty); }
            set { SetValue(FrameForegroundProperty, value); }
        }

        public Brush FrameBackground
        {
            get { return (Brush)GetValue(FrameBackgroundProperty); }
            set { SetValue(FrameBackgroundProperty, value); }
        }

        public Thickness FrameBorderThickness
        {
            get { return (Thickness)GetValue(FrameBorderThicknessProperty); }
            set { SetValue(FrameBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Every read builds a new StatusFrameUC and VisualBrush, so each caller gets a separate
        /// brush rather than a shared instance. Only this brush and CallIsOnHoldBrush carry an
        /// icon; the others show text alone.
        /// </summary>
        protected Brush VideoPrivacyEnabledBrush
        {
            get
            {
                return GetVisualBrush(new StatusFrameUC()
                {
                    Text = Localize.GetString(LocalizationNames.VideoDisplayBrushVideoPrivacyEnabled),
                    Icon = IconTypes.CameraOff
                });
            }
        }

        protected Brush CallIsOnHoldBrush
        {
            get
            {
                return GetVisualBrush(new StatusFrameUC()
                {
                    Text = Localize.GetString(LocalizationNames.VideoDisplayBrushCallIsOnHold),
                    Icon = IconTypes.PhoneAndClock
                });
            }
        }

        protected Brush WaitingForVideoBrush
        {
            get
            {
                return GetVisualBrush(new StatusFrameUC()
                {
                    Text = Localize.GetString(LocalizationNames.VideoDisplayBrushWaitingForVideo)
                });
            }
        }

        protected Brush NoCameraVideoBrush
        {
            get
            {
                return GetVisualBrush(new StatusFrameUC()
                {
                    Text = Localize.GetString(LocalizationNames.VideoDisplayBrushNoCameraVideo)
                });
            }
        }

        protected Brush CameraInUseBrush
        {
            get
            {
                string msg = Localize.GetString(LocalizationNames.CameraDebugCameraInUse);
                return GetVisualBrush(new StatusFrameUC()
                {
                    Text = msg
                });
            }
        }

        protected Brush NoCameraFoundBrush
        {
            get
            {
                string msg = Localize.GetString(LocalizationNames.CameraDebugNoCameraFound);
                return GetVisualBrush(new StatusFrameUC()
                {
                    Text = msg
                });
            }
        }

        protected Brush InitializingCameraBrush
        {
            get
            {
                string msg = Localize.GetString(LocalizationNames.CameraDebugInitializingCamera);
                return GetVisualBrush(new StatusFrameUC()
                {
                    Text = msg
                });
            }
        }

        /// <summary>
        /// The brush visual is a 1 by 1 black rectangle, which the brush's default Fill stretch
        /// scales over the whole painted area.
        /// </summary>
        protected Brush BlackBrush
        {
            get
            {
                return new VisualBrush()
                {
                    Visual = new Rectangle()
                    {
                        Width = 1,
                        Height = 1,
                        Fill = Brushes.Black
                    }
                };
            }
        }

        /// <summary>
        /// Binding the colours, rather than copying them, keeps brushes already handed out in step
        /// with later theme changes. UniformToFill keeps the frame's proportions and crops whatever
        /// spills past the target area.
        /// </summary>
        protected VisualBrush GetVisualBrush(StatusFrameUC frame)
        {
            frame.SetBinding(Control.BackgroundProperty, new Binding("FrameBackground") { Source = this });
            frame.SetBinding(Control.ForegroundProperty, new Binding("FrameForeground") { Source = this });

            return new VisualBrush(frame)
            {
                Stretch = Stretch.UniformToFill
            };
        }

        /// <summary>
        /// Derived classes supply the work done on each timer tick; this base class calls it
        /// nowhere else.
        /// </summary>
        protected abstract void FrameRateUpdate(object state);

        #endregion Properties
    }
}
