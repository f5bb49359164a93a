/*
 * Adds a phone or edits an existing phone's description. A non-null RingGroupInfo switches the
 * window to edit mode: the number input is hidden, the formatted local number (and toll-free
 * number, if any) is shown, and the description is prefilled. The description box shows
 * placeholder hint text, recognised by comparing its Foreground with a brush captured at load. OK
 * validates, then sends an add request through NavigationPresenter or an edit through
 * CoreServicesModel, and closes.
 */
using gardaLia.Engine;
using gardaLia.Views.Localization;
using gardaLia.Views.UserControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace gardaLia
{
    public partial class MyPhonePhoneInfoWindow : Window
    {
        Brush defaultBorderBrush;
        Brush hintForegroundBrush;
        Brush textBoxForegroundBrush;
        /// <summary>
        /// Null means add mode; it is set only when the constructor receives info.
        /// </summary>
        RingGroupInfo _editInfo;

        public MyPhonePhoneInfoWindow(RingGroupInfo editInfo)
        {
            InitializeComponent();
            MaxHeight = System.Windows.Forms.SystemInformation.WorkingArea.Height + 4;
            MaxWidth = System.Windows.Forms.SystemInformation.VirtualScreen.Width + 4;

            if (editInfo != null)
            {
                _editInfo = editInfo;
                Title = Localize.GetString(LocalizationNames.AddPhoneWindowTitleEdit_Text);
                _textBoxPhoneNumber.Visibility = Visibility.Hidden;
                _textBlockPhoneNumberLabel.Text = Localize.GetString(LocalizationNames.AddPhoneWindowPhoneNumberEdit_Label);
                _textBlockPhoneNumberLocal.Text = editInfo.LocalNumber.FormatDialString();
                _textBlockPhoneNumberLocal.Visibility = Visibility.Visible;
                if (!string.IsNullOrEmpty(editInfo.TollFreeNumber))
                {
                    string tollfree = Localize.GetString(LocalizationNames.PhoneUsesTFN_Text);
                    _textBlockPhoneNumberTollFree.Text = editInfo.TollFreeNumber.FormatDialString() + " " + tollfree;
                    _textBlockPhoneNumberTollFree.Visibility = Visibility.Visible;
                }
                _textBoxPhoneDescription.Text = editInfo.Description;
                _buttonAddOk.Content = Localize.GetString(LocalizationNames.SaveChanges_Text);
            }
        }

        void UserControlEx_Loaded(object sender, RoutedEventArgs e)
        {
            // The description box's foreground at load is taken as the hint brush, and the number
            // box's foreground as the normal text brush.
            defaultBorderBrush = _textBoxPhoneDescription.BorderBrush;
            hintForegroundBrush = _textBoxPhoneDescription.Foreground;
            textBoxForegroundBrush = _textBoxPhoneNumber.Foreground;

            _textBoxPhoneDescription.GotKeyboardFocus += textBoxPhoneDescription_GotKeyboardFocus;
            _textBoxPhoneDescription.LostKeyboardFocus += textBoxPhoneDescription_LostKeyboardFocus;

            // Add mode leaves focus in the number box; edit mode hides that box and moves focus to
            // the description.
            _textBoxPhoneNumber.Focus();
            if(_editInfo != null)
            {
                // In edit mode the box holds a real description, so it gets the normal brush;
                // otherwise focusing it would erase the description as if it were the hint.
                _textBoxPhoneDescription.Foreground = textBoxForegroundBrush;
                _textBoxPhoneDescription.Focus();
            }
        }

        void UserControlEx_Unloaded(object sender, RoutedEventArgs e)
        {
            _textBoxPhoneDescription.GotKeyboardFocus -= textBoxPhoneDescription_GotKeyboardFocus;
            _textBoxPhoneDescription.LostKeyboardFocus -= textBoxPhoneDescription_LostKeyboardFocus;
        }

        void textBoxPhoneDescription_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Clears the text only while it shows the hint brush, so text the user typed is kept
            // when focus returns.
            if (sender is TextBox && ((TextBox)sender).Foreground == hintForegroundBrush)
            {
                ((TextBox)sender).Text = "";
                ((TextBox)sender).Foreground = textBoxForegroundBrush;
            }
        }

        void textBoxPhoneDescription_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Empty or whitespace-only text puts the hint back and marks it with the hint brush.
            if (sender is TextBox && ((TextBox)sender).Text.Trim().Equals(""))
            {
                ((TextBox)sender).Foreground = hintForegroundBrush;
                ((TextBox)sender).Text = Localize.GetString(LocalizationNames.AddPhoneWindowPhoneDescriptionHint_Label);
            }
        }

        async void _buttonAddOk_Click(object sender, RoutedEventArgs e)
        {
            var errorTitle = Localize.GetString(LocalizationNames.FriendlyName_Phone_Details_Error_Title);
            var errorMessageEnterPhoneDetails = Localize.GetString(LocalizationNames.FriendlyName_Phone_Details_Empty_Error_Message);

            if (_editInfo != null)
            {
                _textBoxPhoneDescription.BorderBrush = defaultBorderBrush;
                // A description still showing the hint counts as empty.
                if (string.IsNullOrEmpty(_textBoxPhoneDescription.Text) || _textBoxPhoneDescription.Foreground == hintForegroundBrush)
                {
                    await MessageBoxEx.Show(errorMessageEnterPhoneDetails, errorTitle);
                    _textBoxPhoneDescription.BorderBrush = Brushes.Red;
                    _textBoxPhoneDescription.Focus();
                    return;
                }
                // The edit is keyed by the local number stored from the info passed in, not by any
                // user input.
                CoreServicesModel.RingGroupItemEdit(_editInfo.LocalNumber, _textBoxPhoneDescription.Text);
            }
            else
            {
                _textBoxPhoneNumber.BorderBrush = defaultBorderBrush;
                _textBoxPhoneDescription.BorderBrush = defaultBorderBrush;
                // In add mode the phone number is checked first, then the description; only the
                // first failure is reported.
                if (string.IsNullOrEmpty(_textBoxPhoneNumber.Text))
                {
                    await MessageBoxEx.Show(Localize.GetString(LocalizationNames.FriendlyName_Phone_Number_Error_Message), errorTitle);
                    _textBoxPhoneNumber.BorderBrush = Brushes.Red;
                    _textBoxPhoneNumber.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(_textBoxPhoneDescription.Text) || _textBoxPhoneDescription.Foreground == hintForegroundBrush)
                {
                    await MessageBoxEx.Show(errorMessageEnterPhoneDetails, errorTitle);
                    _textBoxPhoneDescription.BorderBrush = Brushes.Red;
                    _textBoxPhoneDescription.Focus();
                    return;
                }

                // The number is passed through CleanDialString before sending; the description is
                // sent as typed.
                NavigationPresenter.MyPhoneGroupSendAddPhoneRequest(_textBoxPhoneNumber.Text.CleanDialString(), _textBoxPhoneDescription.Text);
            }
            Close();
        }

        void _buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void _textBoxPhoneNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = (TextBox)sender;
            // Text starting with "1" may be up to 14 characters long, any other text up to 12.
            if (textbox.Text.StartsWith("1"))
            {
                _textBoxPhoneNumber.MaxLength = 14;
            }
            else
            {
                _textBoxPhoneNumber.MaxLength = 12;
            }

            textbox.FixAndRefreshDialString(e);
        }
    }
}
