using System.Windows;
using gardaLia.ViewModels.Settings;

namespace gardaLia
{
    /// <summary>
    /// The change-PIN dialog over a ChangePasswordVM. Password boxes do not bind, so their text
    /// is handed to the view model as it changes.
    /// </summary>
    public partial class ChangePasswordWindow : Window
    {
        public ChangePasswordWindow()
        {
            InitializeComponent();
            MaxHeight = System.Windows.Forms.SystemInformation.WorkingArea.Height + 4;
            MaxWidth = System.Windows.Forms.SystemInformation.VirtualScreen.Width + 4;
            Loaded += (s, e) => _passwordBoxOldPassword.Focus();
        }

        void PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is ChangePasswordVM vm)
            {
                vm.OldPassword = _passwordBoxOldPassword.Password;
                vm.NewPassword = _passwordBoxNewPassword.Password;
                vm.ConfirmPassword = _passwordBoxPasswordConfirm.Password;
            }
        }
    }
}
