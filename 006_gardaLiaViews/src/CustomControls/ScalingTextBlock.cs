using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace gardaLia.Views.CustomControls
{
    /// <summary>
    /// This class derives from TextBlock and adds functionality for dynamically
    /// re-sizing the font size based on the containing control being re-sized.
    /// This allows a user to control the layout size of the text block
    /// and have the text block automatically allocate and draw the
    /// text with an appropriately sized font such that all content is
    /// always visible and the text block doesn't change layout positions/size.
    /// </summary>
    public class ScalingTextBlock : TextBlock
    {
        public static readonly DependencyProperty ContainerHeightProperty = DependencyProperty.Register("ContainerHeight", typeof(double), typeof(ScalingTextBlock),
            new PropertyMetadata((double)1, ContainerHeightPropertyChanged));

        /// <summary>
        /// Kept so TextBlock's own Text handling still runs after the override in the static
        /// constructor replaces its callback.
        /// </summary>
        private static PropertyChangedCallback BaseTextPropertyChanged;

        /// <summary>
        /// Font is sized so one line of text is 8% of ContainerHeight.
        /// </summary>
        private const double Percentage = 0.08;

        /// <summary>
        /// Static constructor.
        /// </summary>
        static ScalingTextBlock()
        {
            PropertyMetadata originalMetadata = TextBlock.TextProperty.GetMetadata(typeof(TextBlock));
            BaseTextPropertyChanged = originalMetadata.PropertyChangedCallback;

            // Re-registers Text with TextBlock's defaults but routes changes through
            // TextPropertyChanged so the font is resized whenever the text changes.
            TextBlock.TextProperty.OverrideMetadata(typeof(ScalingTextBlock), new FrameworkPropertyMetadata(string.Empty, 
                                                                                                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
                                                                                                            TextPropertyChanged,
                                                                                                            originalMetadata.CoerceValueCallback,
                                                                                                            true,
                                                                                                            UpdateSourceTrigger.PropertyChanged));
        }

        public ScalingTextBlock()
        {
            
        }

        /// <summary>
        /// Gets or sets the containing height of the text block for the 
        /// purposes of determining the proper size of the text based on
        /// the size of the text block.
        /// </summary>
        public double ContainerHeight
        {
            get
            {
                return (double)GetValue(ContainerHeightProperty);
            }

            set
            {
                SetValue(ContainerHeightProperty, value);
            }
        }

        /// <summary>
        /// Checks the container size and displayed text, and adjusts
        /// the font size appropriately.
        /// </summary>
        private void UpdateFontSize()
        {
            if (this.Text != null)
            {
                double ScreenDpi = 96;
                PresentationSource source = PresentationSource.FromVisual(this);
                if (source != null)
                {
                    // Scales the 96 DPI base by the device transform so the measured height
                    // matches the pixels actually drawn.
                    ScreenDpi = ScreenDpi * source.CompositionTarget.TransformToDevice.M11;
                }

                FormattedText formattedText = new FormattedText(this.Text,
                                                                System.Globalization.CultureInfo.CurrentUICulture,
                                                                this.FlowDirection,
                                                                new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch),
                                                                10, Foreground, ScreenDpi);

                // Measures at size 10 and scales linearly; e.g. ContainerHeight 500 gives a target
                // of 40, and a measured height of 13.3 gives FontSize about 30.
                double calc = (ContainerHeight * Percentage) / formattedText.Height;

                // Zero, infinite or NaN ratios, from a zero height or zero container, leave the
                // previous FontSize in place.
                if (!Double.IsInfinity(calc) && !Double.IsNaN(calc) && calc > 0)
                {
                    this.FontSize = 10 * calc;
                }
            }
        }

        /// <summary>
        /// Static callback that detects a container size change.
        /// </summary>
        private static void ContainerHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScalingTextBlock tb = d as ScalingTextBlock;
            if (tb != null)
            {
                tb.SetCurrentValue(ContainerHeightProperty, e.NewValue);
                tb.UpdateFontSize();  
            }
        }

        /// <summary>
        /// Static callback that detects text blocking content changes.
        /// </summary>
        static void TextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (BaseTextPropertyChanged != null)
            {
                BaseTextPropertyChanged(d, e);
            }
            ScalingTextBlock tb = d as ScalingTextBlock;
            if (tb != null)
            {
                tb.SetCurrentValue(TextBlock.TextProperty, e.NewValue);
                tb.UpdateFontSize();
            }
        }
    }
}
