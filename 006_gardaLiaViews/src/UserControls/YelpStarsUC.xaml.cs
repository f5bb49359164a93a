/*
 * User control that displays a rating by moving the viewbox of _imageBrush, declared in the XAML,
 * to a band chosen from the Rating value. Both ImageSize and Rating register UpdateYelpImage.
 * Either change sets the control's fixed size and that size's band offset and spacing, computes
 * VerticalPosition, and points the brush at the result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace gardaLia.Views.UserControls
{
    /// <summary>
    /// Interaction logic for YelpStarsUC.xaml
    /// </summary>
    public partial class YelpStarsUC : UserControl
    {
        /// <summary>
        /// These hold the band start and spacing for the current size. The starting values match
        /// the Large case, and the callback overwrites both on every change.
        /// </summary>
        private int VerticalOffset = 0;
        private int VerticalScaler = 19;

        public static readonly DependencyProperty ImageSizeProperty = DependencyProperty.Register("ImageSize", typeof(YelpImageSize), typeof(YelpStarsUC), new PropertyMetadata(YelpImageSize.Large, UpdateYelpImage));
        public YelpImageSize ImageSize
        {
            get { return (YelpImageSize)GetValue(ImageSizeProperty); }
            set { SetValue(ImageSizeProperty, value); }
        }

        public static readonly DependencyProperty RatingProperty = DependencyProperty.Register("Rating", typeof(float), typeof(YelpStarsUC), new PropertyMetadata(0.0f, UpdateYelpImage));
        public float Rating
        {
            get { return (float)GetValue(RatingProperty); }
            set { SetValue(RatingProperty, value); }
        }

        /// <summary>
        /// This property holds the computed band position. Its setter is private, so outside code
        /// can read or bind it but cannot set it through the wrapper.
        /// </summary>
        public static readonly DependencyProperty VerticalPositionProperty = DependencyProperty.Register("VerticalPosition", typeof(int), typeof(YelpStarsUC), new PropertyMetadata(0));
        public int VerticalPosition
        {
            get { return (int)GetValue(VerticalPositionProperty); }
            private set { SetValue(VerticalPositionProperty, value); }
        }
        public YelpStarsUC()
        {
            InitializeComponent();
        }

        public enum YelpImageSize
        {
            Large,
            Small
        }

        private static void UpdateYelpImage(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            YelpStarsUC thisStars = d as YelpStarsUC;
            if (thisStars == null)
                return;

            // The size is applied first because the position calculation below reads the offset
            // and spacing assigned here.
            switch (thisStars.ImageSize)
            {
                case YelpImageSize.Large:
                    thisStars.Height = 16;
                    thisStars.Width = 84;
                    thisStars.VerticalOffset = 0;
                    thisStars.VerticalScaler = 19;
                    break;
                case YelpImageSize.Small:
                    thisStars.Height = 10;
                    thisStars.Width = 50;
                    thisStars.VerticalOffset = 190;
                    thisStars.VerticalScaler = 14;
                    break;
                default:
                    // This is reached only for a value that is neither named member, such as a
                    // cast integer. Nothing has been changed when it throws.
                    throw new NotImplementedException();
            }

            //Round rating down to nearest half integer 
            int StarsInHalves = (int)(thisStars.Rating * 2);
            // Row index is half-stars minus one, clamped at zero. Large 3.5 gives 7*19+0-19 = 114.
            // Small 4.5 gives 9*14+190-14 = 302. A rating below one half star gives the row above
            // the first, which clamps to the size's first row (0 or 190). The cast truncates, so
            // 3.7 counts as 7 halves.
            thisStars.VerticalPosition = Math.Max((StarsInHalves * thisStars.VerticalScaler) + thisStars.VerticalOffset
                                                           - thisStars.VerticalScaler, thisStars.VerticalOffset);
            // The viewbox reuses the Width and Height just assigned, so Large 3.5 gives Rect(0,
            // 114, 84, 16). Ratings have no upper cap: a Large rating of 6 gives 12*19-19 = 209.
            thisStars._imageBrush.Viewbox = new Rect(0, thisStars.VerticalPosition, thisStars.Width, thisStars.Height);
        }
    }
}
