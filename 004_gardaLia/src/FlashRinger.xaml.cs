/*
 * Shows a ring count in the middle of the control and flashes an overlay each time RingCount
 * changes to a positive number while CallDirection is INBOUND. Both values are dependency
 * properties, so a binding drives the control. The flash is an opacity animation on _flash from 1
 * to 0 over 0.6 seconds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using gardaLia.Engine;

namespace gardaLia
{
	/// <summary>
	/// The on-screen ring flasher: each new ring of an incoming call flashes it once, and the ring
	/// count is shown in its middle.
	/// </summary>
	public partial class FlashRinger : UserControl
	{
		public static readonly DependencyProperty CallDirectionProperty =
			DependencyProperty.Register(nameof(CallDirection), typeof(CallDirection), typeof(FlashRinger),
				new PropertyMetadata(CallDirection.INBOUND));

		public static readonly DependencyProperty RingCountProperty =
			DependencyProperty.Register(nameof(RingCount), typeof(int), typeof(FlashRinger),
				new PropertyMetadata(0, OnRingCountChanged));

		public FlashRinger()
		{
			InitializeComponent();
		}

		public CallDirection CallDirection
		{
			get => (CallDirection)GetValue(CallDirectionProperty);
			set => SetValue(CallDirectionProperty, value);
		}

		public int RingCount
		{
			get => (int)GetValue(RingCountProperty);
			set => SetValue(RingCountProperty, value);
		}

		private static void OnRingCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FlashRinger ringer = (FlashRinger)d;
			int ringCount = (int)e.NewValue;
			// Zero or a negative count clears the text instead of showing "0", so a reset after
			// the call blanks the middle.
			ringer._ringCountText.Text = ringCount > 0 ? ringCount.ToString() : string.Empty;

			// The callback runs only when the value actually changes, so setting the same count
			// again does not flash, and an outbound call updates the text but never flashes.
			if (ringCount > 0 && ringer.CallDirection == CallDirection.INBOUND)
			{
				ringer._flash.BeginAnimation(OpacityProperty, new DoubleAnimation(1.0, 0.0, TimeSpan.FromSeconds(0.6)));
			}
		}
	}
}
