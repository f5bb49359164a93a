using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace gardaLia.Controls
{
	/// <summary>
	/// A content control that reports where it sits inside its container (Canvas): the distances of
	/// its edges from the container's edges, kept up to date on every layout pass, so that other
	/// elements (the self view) can be placed against it. Derived targets also size themselves.
	/// </summary>
	public class LayoutTarget : ContentControl
	{
		public static readonly DependencyProperty CanvasProperty = DependencyProperty.Register("Canvas", typeof(FrameworkElement), typeof(LayoutTarget), new PropertyMetadata(null));
		public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(double), typeof(LayoutTarget), new PropertyMetadata(0.0));
		public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(double), typeof(LayoutTarget), new PropertyMetadata(0.0));
		public static readonly DependencyProperty RightProperty = DependencyProperty.Register("Right", typeof(double), typeof(LayoutTarget), new PropertyMetadata(0.0));
		public static readonly DependencyProperty BottomProperty = DependencyProperty.Register("Bottom", typeof(double), typeof(LayoutTarget), new PropertyMetadata(0.0));

		public LayoutTarget()
		{
			Loaded += LayoutTarget_Loaded;
			LayoutUpdated += OnLayoutUpdated;
		}

		/// <summary>
		/// The container the edges are measured in; the parent element unless set.
		/// </summary>
		public FrameworkElement Canvas
		{
			get { return (FrameworkElement)GetValue(CanvasProperty); }
			set { SetValue(CanvasProperty, value); }
		}

		public double Top
		{
			get { return (double)GetValue(TopProperty); }
			set { SetValue(TopProperty, value); }
		}

		public double Left
		{
			get { return (double)GetValue(LeftProperty); }
			set { SetValue(LeftProperty, value); }
		}

		public double Right
		{
			get { return (double)GetValue(RightProperty); }
			set { SetValue(RightProperty, value); }
		}

		public double Bottom
		{
			get { return (double)GetValue(BottomProperty); }
			set { SetValue(BottomProperty, value); }
		}

		private void LayoutTarget_Loaded(object sender, RoutedEventArgs e)
		{
			if (Canvas == null)
			{
				Canvas = VisualTreeHelper.GetParent(this) as FrameworkElement;
			}
		}

		private void OnLayoutUpdated(object sender, EventArgs e)
		{
			if (Canvas != null && Canvas.ActualWidth > 0 && Canvas.ActualHeight > 0)
			{
				LayoutTarget_LayoutUpdated(sender, e);
			}
		}

		protected virtual void LayoutTarget_LayoutUpdated(object sender, EventArgs e)
		{
			if (ActualHeight != 0 && ActualWidth != 0)
			{
				Point relativeCoord = TranslatePoint(new Point(0, 0), Canvas);

				Top = relativeCoord.Y;
				Left = relativeCoord.X;
				Right = Canvas.ActualWidth - (Left + ActualWidth);
				Bottom = Canvas.ActualHeight - (Top + ActualHeight);
			}
		}
	}
}
