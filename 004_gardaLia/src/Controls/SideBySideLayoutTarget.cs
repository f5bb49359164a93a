using System;
using System.Windows;
using System.Windows.Controls;

namespace gardaLia.Controls
{
	/// <summary>
	/// Represents a LayoutTarget that attempts to position and size itself in it's container so that two containers that use this an their OtherLayoutTarget property have equal aspect ratios.
	/// </summary>
	public class SideBySideLayoutTarget : LayoutTarget
	{
		/// <summary>
		/// Represents the the current aspect ratio of the window it occupies
		/// </summary>
		public static readonly DependencyProperty AspectRatioProperty = DependencyProperty.Register("AspectRatio", typeof(double), typeof(SideBySideLayoutTarget), new PropertyMetadata(0.0));

		/// <summary>
		/// Represents the the current aspect ratio of the other window it is grouped with
		/// </summary>
		public static readonly DependencyProperty OtherAspectRatioProperty = DependencyProperty.Register("OtherAspectRatio", typeof(double), typeof(SideBySideLayoutTarget), new PropertyMetadata(0.0));

		/// <summary>
		/// Callback for when the window is updated.  Used to calculate the ratio between the before-mentioned aspect ratios
		/// </summary>
		protected override void LayoutTarget_LayoutUpdated(object sender, EventArgs e)
		{
			double width, height;
			// Placing both panels side by side needs a combined width-to-height ratio equal to the
			// sum of their ratios, for example 16/9 + 4/3 ≈ 3.11.
			double aspectRatioSum = this.AspectRatio + this.OtherAspectRatio;
			double containerAspectRatio = Canvas.ActualWidth / Canvas.ActualHeight;

			// A pair wider than the container is limited by width, so each panel takes the share
			// of width its ratio gives. For example, ratios 1.78 and 1.33 in a 1000-wide container
			// give this panel about 572.
			if (aspectRatioSum > containerAspectRatio)
			{
				double myTargetWidth = (this.AspectRatio / (aspectRatioSum)) * Canvas.ActualWidth;
				width = myTargetWidth - (this.Margin.Left + this.Margin.Right);
				height = (myTargetWidth / this.AspectRatio) - (this.Margin.Top + this.Margin.Bottom);
			}
			else
			{
				// Otherwise the pair fits the full height, and width follows from this panel's own
				// ratio.
				height = Canvas.ActualHeight - (this.Margin.Top + this.Margin.Bottom);
				width = (Canvas.ActualHeight * this.AspectRatio) - (this.Margin.Left + this.Margin.Right);
			}

			// Margins larger than the computed size, or a zero AspectRatio (which gives an
			// infinite or NaN size), leave the previous size in place.
			if (width > 0 && height > 0)
			{
				this.Width = width;
				this.Height = height;
			}

			// The edge offsets are taken from the canvas origin, so Right and Bottom are the gaps
			// left on the far sides.
			if (Canvas != null && (this.ActualHeight != 0 && this.ActualWidth != 0))
			{
				Point relativeCoord = TranslatePoint(new Point(0, 0), Canvas);

				this.Top = relativeCoord.Y;
				this.Left = relativeCoord.X;
				this.Right = this.Canvas.ActualWidth - (this.Left + this.ActualWidth);
				this.Bottom = this.Canvas.ActualHeight - (this.Top + this.ActualHeight);
			}
		}

		/// <summary>
		/// Gets or sets the aspect ratio property
		/// </summary>
		public double AspectRatio
		{
			get
			{
				return (double)GetValue(SideBySideLayoutTarget.AspectRatioProperty);
			}
			set
			{
				SetValue(SideBySideLayoutTarget.AspectRatioProperty, value);
			}
		}
		/// <summary>
		/// Gets or sets the other aspect ratio property
		/// </summary>
		public double OtherAspectRatio
		{
			get
			{
				return (double)GetValue(SideBySideLayoutTarget.OtherAspectRatioProperty);
			}
			set
			{
				SetValue(SideBySideLayoutTarget.OtherAspectRatioProperty, value);
			}
		}
	}
}
