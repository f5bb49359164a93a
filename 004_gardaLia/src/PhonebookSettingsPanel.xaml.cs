using System.Windows;
using System.Windows.Controls;
using gardaLia.ViewModels.Settings;

namespace gardaLia
{
    /// <summary>
    /// The Phonebook settings page. Password boxes do not bind, so their text is handed to the
    /// view model here.
    /// </summary>
    public partial class PhonebookSettingsPanel : UserControl
    {
        public PhonebookSettingsPanel()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                var vm = DataContext as PhonebookSettingsVM;
                if (vm == null)
                    return;
                _stackPanelLdap.Visibility = vm.IsLdapCredentialsVisible ? Visibility.Visible : Visibility.Collapsed;
                _passwordBoxLdap.Password = vm.LdapPassword ?? "";
                _passwordBoxImport.Password = vm.ImportPassword ?? "";
                // The view model clears the import password after an import; the box follows.
                vm.PropertyChanged += (s2, e2) => { if (e2.PropertyName == nameof(vm.ImportPassword) && _passwordBoxImport.Password != (vm.ImportPassword ?? "")) _passwordBoxImport.Password = vm.ImportPassword ?? ""; };
            };
        }

        void _passwordBoxImport_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is PhonebookSettingsVM vm)
                vm.ImportPassword = _passwordBoxImport.Password;
        }

        void _passwordBoxLdap_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is PhonebookSettingsVM vm)
                vm.LdapPassword = _passwordBoxLdap.Password;
        }
    }
}
