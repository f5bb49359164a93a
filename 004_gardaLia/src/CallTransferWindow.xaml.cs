using System.Windows;

namespace gardaLia
{
	/// <summary>
	/// The transfer dialog over the call window; NavigationPresenter.ShowCallTransfer gives it a
	/// CallTransferWindowVM.
	/// </summary>
	public partial class CallTransferWindow : Window
	{
		public CallTransferWindow()
		{
			InitializeComponent();
			Loaded += (s, e) => _textBoxDialString.Focus();
		}
	}
}
