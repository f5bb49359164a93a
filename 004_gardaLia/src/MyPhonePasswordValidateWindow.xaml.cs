/*
 * Asks for a password for the phone number given to the constructor. OK rejects an empty entry
 * with a message and a red border. Otherwise it passes the number and password to
 * NavigationPresenter.MyPhoneGroupCredentialsValidate and closes at once, without waiting for or
 * showing any outcome.
 */
using gardaLia.Views.Localization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace gardaLia
{
    public partial class MyPhonePasswordValidateWindow : Window
    {
        Brush defaultBorderBrush;
        string _myPhoneNumber;

        public MyPhonePasswordValidateWindow(string myPhoneNumber)
        {
            InitializeComponent();
            MaxHeight = System.Windows.Forms.SystemInformation.WorkingArea.Height + 4;
            MaxWidth = System.Windows.Forms.SystemInformation.VirtualScreen.Width + 4;
            // Taken right after InitializeComponent, before any validation turns the border red.
            defaultBorderBrush = _passwordBoxMyPhonePassword.BorderBrush;
            _myPhoneNumber = myPhoneNumber;
        }

        void UserControlEx_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the normal border and puts the cursor in the password box each time the
            // window loads.
            _passwordBoxMyPhonePassword.BorderBrush = defaultBorderBrush;
            _passwordBoxMyPhonePassword.Focus();
        }

        async void _buttonOk_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_passwordBoxMyPhonePassword.Password))
            {
                var errorTitle = Localize.GetString(LocalizationNames.FriendlyName_Name_Error_Title);
                await MessageBoxEx.Show(Localize.GetString(LocalizationNames.FriendlyName_Validate_Error_Message), errorTitle);
                _passwordBoxMyPhonePassword.BorderBrush = Brushes.Red;
                _passwordBoxMyPhonePassword.Focus();
                return;
            }

            // The password is not checked here beyond being non-empty.
            NavigationPresenter.MyPhoneGroupCredentialsValidate(_myPhoneNumber, _passwordBoxMyPhonePassword.Password);
            Close();
        }

        void _buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
