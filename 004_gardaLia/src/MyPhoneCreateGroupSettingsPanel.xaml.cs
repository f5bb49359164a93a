/*
 * Checks the description and the new PIN entered twice. On an error it shows a message box, then
 * marks the first failing field with a red border and focus. Only when both checks pass does it
 * record telemetry and hand the trimmed description and the PIN to
 * NavigationPresenter.MyPhoneGroupCreate. Each load of the control restores the original borders
 * and empties both PIN boxes, so no PIN is left filled in when the page is shown again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using gardaLia.Engine;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Localization;

namespace gardaLia
{
    /// <summary>
    /// The myPhone page for a user not in a group: a description of this phone and the group PIN
    /// create the group; the wait dialog and the outcome come through NavigationPresenter.
    /// </summary>
    public partial class MyPhoneCreateGroupSettingsPanel : UserControl
    {
        Brush defaultBorderBrush;

        public MyPhoneCreateGroupSettingsPanel()
        {
            InitializeComponent();
            // The description box's starting brush is saved so that a red error border can be
            // undone on all three fields.
            defaultBorderBrush = _textBoxDescription.BorderBrush;
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _textBoxDescription.BorderBrush = defaultBorderBrush;
            _passwordBoxPin.BorderBrush = defaultBorderBrush;
            _passwordBoxPinConfirm.BorderBrush = defaultBorderBrush;
            _passwordBoxPin.Password = "";
            _passwordBoxPinConfirm.Password = "";
        }

        async void _buttonCreate_Click(object sender, RoutedEventArgs e)
        {
            _textBoxDescription.BorderBrush = defaultBorderBrush;
            // Borders are reset on each attempt. The confirm box is never turned red, since PIN
            // errors mark the first box.
            _passwordBoxPin.BorderBrush = defaultBorderBrush;

            if (string.IsNullOrWhiteSpace(_textBoxDescription.Text))
            {
                await MessageBoxEx.Show(Localize.GetString(LocalizationNames.MyPhoneInfoEmptyDescription), Localize.GetString(LocalizationNames.FriendlyName_Name_Error_Title));
                _textBoxDescription.BorderBrush = Brushes.Red;
                _textBoxDescription.Focus();
                return;
            }

            // The check takes both entries and the account's phone number. A non-null result is
            // the localization name of the message to show.
            var error = ChangePasswordVM.CheckNewPin(_passwordBoxPin.Password, _passwordBoxPinConfirm.Password, CoreService.PhoneNumber);
            if (error != null)
            {
                await MessageBoxEx.Show(Localize.GetString(error.Value), Localize.GetString(LocalizationNames.MyPhonePinCode));
                _passwordBoxPin.BorderBrush = Brushes.Red;
                _passwordBoxPin.Focus();
                return;
            }

            gardaLia.Managers.TelemetryManager.Instance.SettingItemClicked("Create myPhone Group");
            NavigationPresenter.MyPhoneGroupCreate(_textBoxDescription.Text.Trim(), _passwordBoxPin.Password);
        }
    }
}
