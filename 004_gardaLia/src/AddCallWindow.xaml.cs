using System.Windows;

namespace gardaLia
{
	/// <summary>
	/// The add-call dialog over the call window; NavigationPresenter.ShowAddCall gives it an
	/// AddCallWindowVM.
	/// </summary>
	public partial class AddCallWindow : Window
	{
		public AddCallWindow()
		{
			InitializeComponent();
			Loaded += (s, e) => _textBoxDialString.Focus();
		}
	}
}
