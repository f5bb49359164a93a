/*
 * A modal question window. The question, the button captions and the button icons are dependency
 * properties, so the XAML can bind to them and callers set them before ShowDialog. Each click
 * handler only sets DialogResult, and WPF then closes the window and returns that value from
 * ShowDialog.
 */
using System.Windows;
using gardaLia.Views.Enumerations;

namespace gardaLia
{
	/// <summary>
	/// A question with an accept and a decline button. ShowDialog returns true on accept, false on
	/// decline, and null when the window is closed otherwise.
	/// </summary>
	public partial class PromptWindow : Window
	{
		/// <summary>
		/// Registered under the names of the CLR wrappers below, which the XAML bindings use. The
		/// captions default to an empty string.
		/// </summary>
		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register(nameof(Text), typeof(string), typeof(PromptWindow), new PropertyMetadata(string.Empty));

		public static readonly DependencyProperty AcceptTextProperty =
			DependencyProperty.Register(nameof(AcceptText), typeof(string), typeof(PromptWindow), new PropertyMetadata(string.Empty));

		public static readonly DependencyProperty DeclineTextProperty =
			DependencyProperty.Register(nameof(DeclineText), typeof(string), typeof(PromptWindow), new PropertyMetadata(string.Empty));

		/// <summary>
		/// Both icons default to default(IconTypes), the enum's zero value.
		/// </summary>
		public static readonly DependencyProperty AcceptIconProperty =
			DependencyProperty.Register(nameof(AcceptIcon), typeof(IconTypes), typeof(PromptWindow), new PropertyMetadata(default(IconTypes)));

		public static readonly DependencyProperty DeclineIconProperty =
			DependencyProperty.Register(nameof(DeclineIcon), typeof(IconTypes), typeof(PromptWindow), new PropertyMetadata(default(IconTypes)));

		public PromptWindow()
		{
			InitializeComponent();
		}

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public string AcceptText
		{
			get => (string)GetValue(AcceptTextProperty);
			set => SetValue(AcceptTextProperty, value);
		}

		public string DeclineText
		{
			get => (string)GetValue(DeclineTextProperty);
			set => SetValue(DeclineTextProperty, value);
		}

		public IconTypes AcceptIcon
		{
			get => (IconTypes)GetValue(AcceptIconProperty);
			set => SetValue(AcceptIconProperty, value);
		}

		public IconTypes DeclineIcon
		{
			get => (IconTypes)GetValue(DeclineIconProperty);
			set => SetValue(DeclineIconProperty, value);
		}

		private void Accept_Click(object sender, RoutedEventArgs e)
		{
			// DialogResult can be set only on a window opened with ShowDialog. On a window opened
			// with Show, WPF throws InvalidOperationException.
			DialogResult = true;
		}

		private void Decline_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}
	}
}
