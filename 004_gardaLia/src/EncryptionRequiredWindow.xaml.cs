using System.Windows;

namespace gardaLia
{
	/// <summary>
	/// Offered when a call ended because the other end requires encryption; EncryptionRequiredPresenter
	/// gives it an EncryptionRequiredVM.
	/// </summary>
	public partial class EncryptionRequiredWindow : Window
	{
		public EncryptionRequiredWindow()
		{
			InitializeComponent();
		}
	}
}
