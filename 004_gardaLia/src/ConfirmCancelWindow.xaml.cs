using System.Windows;
using gardaLia.Views.Enumerations;
using gardaLia.Views.Localization;

namespace gardaLia
{
	/// <summary>
	/// A dialog around a view model that implements IConfirmCancel (wrapped in a
	/// ConfirmCancelWindowVM): its content comes from the view model's DataTemplate, or from the
	/// template a caller sets on ConfirmCancelContent, with confirm and cancel buttons below.
	/// </summary>
	public partial class ConfirmCancelWindow : Window
	{
		public static readonly DependencyProperty ConfirmTextProperty =
			DependencyProperty.Register(nameof(ConfirmText), typeof(string), typeof(ConfirmCancelWindow),
				new PropertyMetadata(Localize.GetString(LocalizationNames.ConfirmCancelWindowSave)));

		public static readonly DependencyProperty CancelTextProperty =
			DependencyProperty.Register(nameof(CancelText), typeof(string), typeof(ConfirmCancelWindow),
				new PropertyMetadata(Localize.GetString(LocalizationNames.ConfirmCancelWindowCancel)));

		public static readonly DependencyProperty ConfirmIconProperty =
			DependencyProperty.Register(nameof(ConfirmIcon), typeof(IconTypes), typeof(ConfirmCancelWindow),
				new PropertyMetadata(default(IconTypes)));

		public ConfirmCancelWindow()
		{
			InitializeComponent();
		}

		public string ConfirmText
		{
			get => (string)GetValue(ConfirmTextProperty);
			set => SetValue(ConfirmTextProperty, value);
		}

		public string CancelText
		{
			get => (string)GetValue(CancelTextProperty);
			set => SetValue(CancelTextProperty, value);
		}

		public IconTypes ConfirmIcon
		{
			get => (IconTypes)GetValue(ConfirmIconProperty);
			set => SetValue(ConfirmIconProperty, value);
		}
	}
}
