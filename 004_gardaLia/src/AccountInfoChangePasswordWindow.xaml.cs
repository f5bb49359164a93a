/*
 * Shows the signed-in account's details and changes its password in two phases linked by events.
 * Save checks the old password by calling CoreServicesModel.UserLoginCheck; the window then waits
 * for the check's success or failure event. On success, SaveContinued validates the new and
 * confirm fields, may call ChangeLocalPin, and closes; on failure the old-password box is marked
 * red. The event handlers attached in the constructor are detached in OnClosed, and the name and
 * local-number rows follow the IsInMyPhoneGroup setting.
 */
using gardaLia.Engine;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Localization;
using gardaLia.Views.UserControls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace gardaLia
{
    public partial class AccountInfoChangePasswordWindow : Window
    {
        UserAccountInfo userAccountInfo;
        /// <summary>
        /// Resolved once when the window is built, so error titles use the language active at that
        /// moment.
        /// </summary>
        string errorTitle = Localize.GetString(LocalizationNames.Error_Text);
        /// <summary>
        /// Holds the password box's original border brush; each Save uses it to clear earlier red
        /// markings.
        /// </summary>
        Brush defaultBorderBrush;

        public AccountInfoChangePasswordWindow()
        {
            InitializeComponent();
            // Caps the window at the working area's height and the virtual screen's width, each
            // plus 4.
            MaxHeight = System.Windows.Forms.SystemInformation.WorkingArea.Height + 4;
            MaxWidth = System.Windows.Forms.SystemInformation.VirtualScreen.Width + 4;

            userAccountInfo = CoreServicesModel.UserAccountInfo;
            populateControls();

            // Both handlers stay attached while the window is open and are removed in OnClosed, so
            // a closed window no longer reacts to later login checks.
            CoreServicesModel.AnnounceUserLoginCheckSuccessful += CoreServicesModel_AnnounceUserLoginCheckSuccessful;
            CoreServicesModel.AnnounceUserLoginCheckFailed += CoreServicesModel_AnnounceUserLoginCheckFailed;

            EnabledUserSettingsVM.Instance.IsInMyPhoneGroupChanged += IsInMyPhoneGroupChanged;
            // Called once directly because the event reports only later changes, so the initial
            // layout must be set here.
            IsInMyPhoneGroupChanged(EnabledUserSettingsVM.Instance.IsInMyPhoneGroup);
        }

        /// <summary>
        /// True shows the name and local-number rows and uses the friendly-name title; false
        /// collapses them, which frees their layout space, and uses the MyPhone title.
        /// </summary>
        void IsInMyPhoneGroupChanged(bool value)
        {
            var friendlyName = Localize.GetString(LocalizationNames.FriendlyName_Text);
            var myPhoneName = Localize.GetString(LocalizationNames.MyPhone_Text);
            var visibility = value ? Visibility.Visible : Visibility.Collapsed;
            Title = value ? friendlyName : myPhoneName;
            textBlockUserNameLabel.Visibility = visibility;
            textBlockLocalNumberLabel.Visibility = visibility;
            _textBlockName.Visibility = visibility;
            _textBlockLocalNumber.Visibility = visibility;
        }

        void CoreServicesModel_AnnounceUserLoginCheckSuccessful()
        {
            SaveContinued();
        }

        /// <summary>
        /// The event may be raised off the UI thread, so the handler re-posts itself to the
        /// dispatcher and only that queued call touches the controls.
        /// </summary>
        async void CoreServicesModel_AnnounceUserLoginCheckFailed()
        {
            if (!Dispatcher.CheckAccess())
            {
                await Dispatcher.BeginInvoke(new Action(CoreServicesModel_AnnounceUserLoginCheckFailed));
                return;
            }
            _passwordBoxOldPassword.BorderBrush = Brushes.Red;
            _passwordBoxOldPassword.Focus();
            await MessageBoxEx.Show(Localize.GetString(LocalizationNames.InvalidPassword_Text), errorTitle);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            CoreServicesModel.AnnounceUserLoginCheckSuccessful -= CoreServicesModel_AnnounceUserLoginCheckSuccessful;
            CoreServicesModel.AnnounceUserLoginCheckFailed -= CoreServicesModel_AnnounceUserLoginCheckFailed;
            EnabledUserSettingsVM.Instance.IsInMyPhoneGroupChanged -= IsInMyPhoneGroupChanged;
        }

        void populateControls()
        {
            // Captured before any validation colours the box, so it holds the brush the box had at
            // start-up.
            defaultBorderBrush = _passwordBoxOldPassword.BorderBrush;
            // With no account info, the text blocks keep whatever the XAML gives them.
            if (userAccountInfo != null)
            {
                _textBlockName.Text = userAccountInfo.Name;
                _textBlockLocalNumber.Text = userAccountInfo.LocalNumber.FormatDialString();
                _textBlockTollFreeNumber.Text = userAccountInfo.TollFreeNumber.FormatDialString();

                // The test runs on the formatted text, so a number that formats to an empty string
                // is also hidden; Hidden keeps the row's space in the layout.
                if (string.IsNullOrEmpty(_textBlockTollFreeNumber.Text))
                {
                    textBlockTollFreeNumberLabel.Visibility = Visibility.Hidden;
                    _textBlockTollFreeNumber.Visibility = Visibility.Hidden;
                }
                else
                {
                    textBlockTollFreeNumberLabel.Visibility = Visibility.Visible;
                    _textBlockTollFreeNumber.Visibility = Visibility.Visible;
                }
            }
        }

        async void _buttonSave_Click(object sender, RoutedEventArgs e)
        {
            // Reads the current account info rather than the copy taken at construction.
            UserAccountInfo userAccountInfo = CoreServicesModel.UserAccountInfo;

            _passwordBoxOldPassword.BorderBrush = defaultBorderBrush;
            _passwordBoxNewPassword.BorderBrush = defaultBorderBrush;
            _passwordBoxPasswordConfirm.BorderBrush = defaultBorderBrush;

            // If all three boxes are empty there is nothing to change, and Save simply closes the
            // window. If only the new password is filled in, the old-password prompt appears. If
            // the old password is "a" and the other boxes are empty, the login check still runs;
            // the empty new password is reported only after that check succeeds.
            if (!string.IsNullOrEmpty(_passwordBoxOldPassword.Password) ||
                !string.IsNullOrEmpty(_passwordBoxNewPassword.Password) ||
                !string.IsNullOrEmpty(_passwordBoxPasswordConfirm.Password))
            {
                if (string.IsNullOrEmpty(_passwordBoxOldPassword.Password))
                {
                    await MessageBoxEx.Show(Localize.GetString(LocalizationNames.EnterOldPassword_Text), errorTitle);
                    _passwordBoxOldPassword.BorderBrush = Brushes.Red;
                    _passwordBoxOldPassword.Focus();
                    return;
                }
            
                // The outcome arrives later through the success or failure event, so the window
                // stays open here.
                CoreServicesModel.UserLoginCheck(userAccountInfo.LocalNumber, _passwordBoxOldPassword.Password);
                return;
            }

            Close();
        }

        /// <summary>
        /// Second phase, run after a successful login check. It checks three things in order: an
        /// empty new password, an empty confirmation, then a mismatch. The first failure marks its
        /// box red and stops, leaving the window open.
        /// </summary>
        async void SaveContinued()
        {
            if (!Dispatcher.CheckAccess())
            {
                await Dispatcher.BeginInvoke(new Action(SaveContinued));
                return;
            }
            UserAccountInfo userAccountInfo = CoreServicesModel.UserAccountInfo;

            if (string.IsNullOrEmpty(_passwordBoxNewPassword.Password))
            {
                await MessageBoxEx.Show(Localize.GetString(LocalizationNames.EnterNewPassword_Text), errorTitle);
                _passwordBoxNewPassword.BorderBrush = Brushes.Red;
                _passwordBoxNewPassword.Focus();
                return;
            }

            if (string.IsNullOrEmpty(_passwordBoxPasswordConfirm.Password))
            {
                await MessageBoxEx.Show(Localize.GetString(LocalizationNames.ReenterNewPassword_Text), errorTitle);
                _passwordBoxPasswordConfirm.BorderBrush = Brushes.Red;
                _passwordBoxPasswordConfirm.Focus();
                return;
            }

            if (_passwordBoxNewPassword.Password != _passwordBoxPasswordConfirm.Password)
            {
                _passwordBoxNewPassword.BorderBrush = Brushes.Red;
                _passwordBoxPasswordConfirm.BorderBrush = Brushes.Red;
                _passwordBoxNewPassword.Focus();
                await MessageBoxEx.Show(Localize.GetString(LocalizationNames.PasswordMismatch_Text), errorTitle);
                return;
            }

            // The pin is changed only when the old-password text equals CoreService.Pin; otherwise
            // the window closes without calling ChangeLocalPin.
            if (_passwordBoxOldPassword.Password == CoreService.Pin)
            {
                CoreServicesModel.ChangeLocalPin(_passwordBoxNewPassword.Password);
            }
            Close();
        }

        void _buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
