using System.Windows;

namespace gardaLia
{
	/// <summary>
	/// Shows a contact received during a call; SharedContactPresenter opens it over the call window.
	/// </summary>
	public partial class SharedContactWindow : Window
	{
		public SharedContactWindow()
		{
			InitializeComponent();
		}
	}
}
