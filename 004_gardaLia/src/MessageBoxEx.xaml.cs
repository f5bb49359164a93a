/*
 * Modal message box with static entry points for plain, error, confirmation, call and
 * don't-show-again prompts. Each public overload funnels into the private synchronous Show, mostly
 * via the application dispatcher, which builds a fresh box owned by the topmost modal window, sets
 * its buttons from the flags, blocks in ShowDialog and returns the result stored on that box. The
 * static _newMessageBox and DontShowAgainCheckboxChecked are overwritten by every shown box, so
 * read the checkbox value right after the call that showed it.
 */
using gardaLia.Engine;
using gardaLia.ViewModels.Settings;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using gardaLia.Views;
using gardaLia.Views.ExtensionMethods;
using gardaLia.Views.Localization;

namespace gardaLia
{
    public partial class MessageBoxEx
    {
        /// <summary>
        /// Replaced on every call, so it refers only to the most recently created box.
        /// </summary>
        public static MessageBoxEx _newMessageBox;

        private MessageBoxResult _result = MessageBoxResult.Cancel;

        public MessageBoxEx()
        {
            InitializeComponent();
            // WPF makes the first window created its MainWindow when none is set; clearing it
            // keeps a message box from becoming the main window.
            if (App.Current.MainWindow == this)
            {
                App.Current.MainWindow = null;
            }

            MaxHeight = SystemInformation.WorkingArea.Height + 4;
            MaxWidth = SystemInformation.VirtualScreen.Width + 4;
        }

        public static bool DontShowAgainCheckboxChecked { get; set; }

        private static string Yes => Localize.GetString(LocalizationNames.Yes);
        private static string No => Localize.GetString(LocalizationNames.No);
        private static string AppName => Localize.GetString(LocalizationNames.Login_Company_Name);

        #region Confirmations

        public static async Task<bool> ShowConfirmation(string message, string caption)
        {
            return MessageBoxResult.Yes == await Show(message, caption, true, false, false);
        }

        public static async Task<bool> ShowConfirmation(string message, string caption, CancellationToken cancellationToken)
        {
            // Shown via the UI dispatcher so callers on any thread can use it; a cancelled token
            // closes the box, which yields Cancel and so false.
            var result = await App.Current.Dispatcher.InvokeAsync(() => Show(message, caption, true, false, false, false, Yes, No, cancellationToken));

            return MessageBoxResult.Yes == result;
        }

        public static bool ShowConfirmationSync(string message, string caption)
        {
            // No dispatcher hop: the box is built and shown on the calling thread, which blocks
            // until it closes.
            return MessageBoxResult.Yes == Show(message, caption, true, false, false, false, Yes, No, null);
        }

        #endregion

        public static async Task<bool> ShowCall(string message, string caption)
        {
            return MessageBoxResult.Yes == await Show(message, caption, false, false, true);
        }

        public static async Task<MessageBoxResult> ShowError(string message, string caption)
        {
            return await Show(message, caption, false, true, false);
        }

        public static async Task<MessageBoxResult> Show(string message, string caption)
        {
            return await Show(message, caption, false, false, false);
        }

        public static async Task<MessageBoxResult> ShowWithCheckbox(string message)
        {
            // Reset first so a value from an earlier box can't leak through; if notifications are
            // suppressed nothing is shown and it stays false.
            DontShowAgainCheckboxChecked = false;
            return await Show(message, AppName, false, false, false, true);
        }

        public static async Task<MessageBoxResult> Show(string message)
        {
			return await Show(message, AppName);
        }

        private static async Task<MessageBoxResult> Show(string message, string caption, bool isYesNo, bool isError, bool isCall)
        {
            return await Show(message, caption, isYesNo, isError, isCall, false);
        }

        private static async Task<MessageBoxResult> Show(string message, string caption, bool isYesNo, bool isError, bool isCall, bool showCheckbox)
        {
            return await App.Current.Dispatcher.InvokeAsync(() => Show(message, caption, isYesNo, isError, isCall, showCheckbox, Yes, No, null));
        }

        private static MessageBoxResult Show(string message, string caption, bool isYesNo, bool isError, bool isCall, bool showCheckbox, string yesText, string noText, CancellationToken? cancellationToken)
        {
            // Suppressed boxes report OK, so a confirmation asked in this state returns false,
            // since OK is not Yes.
            if (CoreService.LoggedIn && !EnabledUserSettingsVM.Instance.InterfaceModeAllowsNotifications)
            {
                return MessageBoxResult.OK;
            }

            _newMessageBox = new MessageBoxEx();
            _newMessageBox.SetOwner(App.Current.MainWindow.FindTopModalWindow());

            if (_newMessageBox.Owner != null)
                _newMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            else
                _newMessageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            _newMessageBox.Title = caption;
            _newMessageBox._textBlockMessage.Text = message;
			_newMessageBox._checkBoxDontShowAgain.Visibility = showCheckbox ? Visibility.Visible : Visibility.Hidden;

			_newMessageBox.YesButtonContent.Text = yesText;
            // Custom button text drops the default icon; the localized Yes keeps it.
            if (yesText != Yes)
            {
                _newMessageBox.YesButtonContent.IconType = Views.Enumerations.IconTypes.None;
            }

            _newMessageBox.NoButtonContent.Text = noText;

            // Flags are tried as yes/no, then call, then error, so only the first true one
            // applies; with none set, the buttons keep their default setup.
            if (isYesNo)
            {
                _newMessageBox._buttonYes.Visibility = Visibility.Visible;
                _newMessageBox._buttonNo.Visibility = Visibility.Visible;
                _newMessageBox._buttonOk.Visibility = Visibility.Collapsed;
                _newMessageBox._buttonOk.IsDefault = false;

                _newMessageBox._buttonYes.IsDefault = true;
            }
            else if (isCall)
            {
                _newMessageBox._buttonYes.Visibility = Visibility.Collapsed;
                _newMessageBox._buttonNo.Visibility = Visibility.Collapsed;
                _newMessageBox._buttonOk.Visibility = Visibility.Collapsed;

                _newMessageBox._buttonCall.Visibility = Visibility.Visible;
                _newMessageBox._buttonCancel.Visibility = Visibility.Visible;
                _newMessageBox._buttonCancel.Style = (Style)_newMessageBox.FindResource("ThemePanelButtonStyle");

                _newMessageBox._buttonOk.IsDefault = false;
                // Enter triggers Cancel in call mode.
                _newMessageBox._buttonCancel.IsDefault = true;
            }
            else if (isError)
            {
                _newMessageBox._imageError.Opacity = 1;
                _newMessageBox._buttonOk.IsDefault = true;
                _newMessageBox._textBlockMessage.Margin = new Thickness(48, 8, 8, 8);
            }

            // A local keeps the cancellation callback bound to this box even after a later call
            // replaces _newMessageBox.
            var box = _newMessageBox;
            if (cancellationToken != null)
            {
                // The token can fire on any thread, so the close is marshalled to the box's
                // dispatcher and skipped once the box has a dialog result.
                cancellationToken.Value.Register(() =>
                {
                    box.Dispatcher.InvokeAsync(() =>
                    {
                        if (!box.DialogResult.HasValue)
                        {
                            box.Close();
                        }
                    });
                });
            }
            box.ShowDialog();
		    // Runs after every shown box, not only checkbox ones; an unset checkbox state counts
		    // as false.
		    DontShowAgainCheckboxChecked = box._checkBoxDontShowAgain.IsChecked.GetValueOrDefault();
            
			// Per-box result: it starts at Cancel, so the title-bar close or a token close
			// reports Cancel.
			return box._result;
        }
        
        private void _buttonYes_Click(object sender, RoutedEventArgs e)
        {
            // Yes and OK record their result before closing, and Show returns it once ShowDialog
            // ends.
            _result = MessageBoxResult.Yes;
            this.Close();
        }

        private void _buttonOk_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.OK;
            this.Close();
        }
        
        private void _buttonClose_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.Cancel;
            this.Close();
        }
    }
}
