/*
 * Draws a ring of dots on a canvas and animates it with a DispatcherTimer, either by rotating the
 * canvas or by cycling the dots' opacities. The Loaded handler builds the dots and starts the
 * timer; the Unloaded handler stops it. Changing the circle count, the circle size or the
 * control's size rebuilds the dots, while changing the update interval restarts the timer. Start,
 * Stop and the tick handler share the timer field, and the marching mode keeps a running offset in
 * opacityIndex.
 */
using gardaLia.Views.Enumerations;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace gardaLia.Views.UserControls
{
    public partial class CircularProgressBar : UserControl
    {
        /// <summary>
        /// Read on every tick, so switching modes takes effect at the next tick without a restart.
        /// </summary>
        public static readonly DependencyProperty AnimationMethodProperty =
            DependencyProperty.Register(
                nameof(AnimationMethod),
                typeof(CircularProgressBarAnimationMethods),
                typeof(CircularProgressBar),
                new PropertyMetadata(CircularProgressBarAnimationMethods.Spinning));

        public CircularProgressBarAnimationMethods AnimationMethod
        {
            get { return (CircularProgressBarAnimationMethods)GetValue(AnimationMethodProperty); }
            set { SetValue(AnimationMethodProperty, value); }
        }

        /// <summary>
        /// Defaults to 8 dots; any change rebuilds the canvas children.
        /// </summary>
        public static readonly DependencyProperty CircleCountProperty =
            DependencyProperty.Register(
                nameof(CircleCount),
                typeof(int),
                typeof(CircularProgressBar),
                new PropertyMetadata(8, OnCirclesChanged));

        public int CircleCount
        {
            get { return (int)GetValue(CircleCountProperty); }
            set { SetValue(CircleCountProperty, value); }
        }

        public static readonly DependencyProperty CircleSizeProperty =
            DependencyProperty.Register(
                nameof(CircleSize),
                typeof(float),
                typeof(CircularProgressBar),
                new PropertyMetadata(20f, OnCirclesChanged));

        public float CircleSize
        {
            get { return (float)GetValue(CircleSizeProperty); }
            set { SetValue(CircleSizeProperty, value); }
        }

        /// <summary>
        /// Milliseconds between ticks; the default of 100 gives ten ticks a second. The timer
        /// copies this value only when it is created, which is why a change restarts it.
        /// </summary>
        public static readonly DependencyProperty UpdateIntervalProperty =
            DependencyProperty.Register(
                nameof(UpdateInterval),
                typeof(int),
                typeof(CircularProgressBar),
                new PropertyMetadata(100, OnUpdateIntervalChanged));

        public int UpdateInterval
        {
            get { return (int)GetValue(UpdateIntervalProperty); }
            set { SetValue(UpdateIntervalProperty, value); }
        }

        /// <summary>
        /// Degrees added to the canvas rotation per spinning tick; at 1 degree every 100 ms, one
        /// full turn takes 36 seconds.
        /// </summary>
        public static readonly DependencyProperty AngleDeltaProperty =
            DependencyProperty.Register(
                nameof(AngleDelta),
                typeof(double),
                typeof(CircularProgressBar),
                new PropertyMetadata(1.0));

        public double AngleDelta
        {
            get { return (double)GetValue(AngleDeltaProperty); }
            set { SetValue(AngleDeltaProperty, value); }
        }

        /// <summary>
        /// Null whenever the animation is stopped; Start checks it so that only one timer runs.
        /// </summary>
        private DispatcherTimer animationTimer;

        /// <summary>
        /// Grows by one on each marching tick; only its remainder modulo CircleCount affects the
        /// pattern.
        /// </summary>
        private int opacityIndex;

        public CircularProgressBar()
        {
            InitializeComponent();
        }

        private static void OnUpdateIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var theCircularProgressBar = d as CircularProgressBar;

            theCircularProgressBar?.Restart();
        }

        private static void OnCirclesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var theCircularProgressBar = d as CircularProgressBar;

            theCircularProgressBar?.SetupCircles();
        }

        /// <summary>
        /// The dots' positions depend on ActualWidth and ActualHeight, so a resize must rebuild
        /// them.
        /// </summary>
        private void TheCircularProgressBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetupCircles();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetupCircles();
            Start();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        /// <summary>
        /// Rebuilds every dot from scratch. Each dot's centre lies on an ellipse with radii of half
        /// the control's width and height, so the dots overhang the edge by half a dot. The first
        /// dot sits at angle PI: sin gives 0 and cos gives -1, which puts it at the top centre.
        /// Opacity falls linearly; with 8 dots, dot 0 is 1, dot 1 is 0.875, and dot 7 is 0.125. The
        /// fill copies Foreground at build time, so later changes to Foreground show only after the
        /// next rebuild.
        /// </summary>
        private void SetupCircles()
        {
            CircularProgressBarCanvas.Children.Clear();

            var deltaAngle = 2 * Math.PI / CircleCount;

            for (var i = 0; i < CircleCount; i++)
            {
                var anEllipse = new Ellipse();

                anEllipse.Fill = Foreground;
                anEllipse.Height = CircleSize;
                anEllipse.Width = CircleSize;

                anEllipse.Opacity = 1 - (float)i / CircleCount;

                anEllipse.SetValue(
					Canvas.LeftProperty,
                    ActualWidth / 2 +
                    Math.Sin(Math.PI + i * deltaAngle) * ActualWidth / 2 - CircleSize / 2);
                anEllipse.SetValue(
					Canvas.TopProperty,
                    ActualHeight / 2 +
                    Math.Cos(Math.PI + i * deltaAngle) * ActualHeight / 2 - CircleSize / 2);

                CircularProgressBarCanvas.Children.Add(anEllipse);
            }
        }

        private void OnAnimationTick(object sender, EventArgs e)
        {
            switch (AnimationMethod)
            {
                case CircularProgressBarAnimationMethods.Spinning:
                default:
                    // The modulo keeps the stored angle below 360 degrees in magnitude.
                    CanvasRotation.Angle = (CanvasRotation.Angle + AngleDelta) % 360;
                    break;

                case CircularProgressBarAnimationMethods.Marching:
                    IncrementOpacities();
                    break;
			}
        }

        /// <summary>
        /// Shifts the opacity pattern by one position per tick. With 8 dots, after the first tick
        /// dot 7 gets index 0 and so opacity 1, while dot 0 drops to 0.875. The brightest dot
        /// therefore steps backwards through the children, which relies on the children matching
        /// CircleCount.
        /// </summary>
        private void IncrementOpacities()
        {
            opacityIndex++;

            for (var i = 0; i < CircleCount; i++)
            {
                var index = (i + opacityIndex) % CircleCount;

                CircularProgressBarCanvas.Children[i].Opacity = 1 - (float)index / CircleCount;
            }
        }

        private void Start()
        {
            if (animationTimer != null)
            {
                return;
            }

            // The timer is bound to this control's Dispatcher, so Tick runs on the UI thread and
            // can change the canvas directly.
            animationTimer = new DispatcherTimer(
                DispatcherPriority.Normal,
                Dispatcher)
            {
                Interval = new TimeSpan(0, 0, 0, 0, UpdateInterval)
            };

            animationTimer.Tick += OnAnimationTick;
            animationTimer.Start();
        }

        private void Stop()
        {
            if (animationTimer != null)
            {
                animationTimer.Stop();
                // Detaching the handler and clearing the field lets a later Start build a fresh
                // timer without doubling the ticks.
                animationTimer.Tick -= OnAnimationTick;
                animationTimer = null;
            }
        }

        private void Restart()
        {
            Stop();
            Start();
        }
    }
}
