/*
 * A WPF dialog asks the user to enter or confirm an emergency location address, using an
 * EmergencyLocationSettingsVM as its data context. The closeWithoutAction flag decides what
 * closing means: OnClosed runs a SignOutCommand unless a successful save, the verification layout
 * or CloseQuietly set the flag first. The two Layout methods swap the instruction text, and the
 * verification one also swaps the Submit button for OK.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Localization;

namespace gardaLia
{
    /// <summary>
    /// Interaction logic for ValidateAddressDialog.xaml
    /// </summary>
    public partial class ValidateAddressDialog : Window
    {
        #region Properties

        public EmergencyLocationSettingsVM ViewModel
        {
            get => DataContext as EmergencyLocationSettingsVM;
            // Setting null clears the DataContext and skips the layout flag.
            set
            {
                DataContext = value;
                if (ViewModel != null)
                {
                    ViewModel.UseWindowLayout = true;
                }
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Even when we can't submit, do still let the dialog close when the user obviously 
        /// knows and wants out.
        /// </summary>
        private bool closeWithoutAction;

        #endregion

        #region Constructor

        public ValidateAddressDialog()
        {
            InitializeComponent();
            ViewModel = new EmergencyLocationSettingsVM();
        }

        #endregion

        #region Methods

        public void LayoutForUnsubmitted()
        {
            _textBlockInstruction.Text = Localize.GetString(LocalizationNames.gEnterVrsAddress);
        }

        public void LayoutForVerification()
        {
            _textBlockInstruction.Text = Localize.GetString(LocalizationNames.gValidateYourAddress);
            // Set here so that any later close, even through the close button, neither prompts nor
            // signs out.
            closeWithoutAction = true;
            _buttonSubmitAddress.Visibility = Visibility.Collapsed;
            _buttonOk.Visibility = Visibility.Visible;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // The flag is read after the base handler runs, so every close that did not set it
            // ends in sign-out.
            if (closeWithoutAction)
            {
                return;
            }

            // Any action/closing that does not already specifically take action instead should sign out.
            var signOutCommand = new SignOutCommand();
            signOutCommand.Execute(null);
        }

        #endregion

        #region Event Handlers

        private void _buttonSubmitAddress_Click(object sender, RoutedEventArgs e)
        {
            // When Save returns false the dialog stays open and the flag stays clear.
            if (ViewModel.Save())
            {
                // The flag must be set before Close, because OnClosed reads it during the Close
                // call.
                closeWithoutAction = true;
                this.Close();
                MainWindowPresenter.UnhideMainWindow();
            }
        }

        private async void _buttonClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes without prompt if we're closing due to other valid actions.
            if (closeWithoutAction)
            {
                Close();
            }
            else
            {
                string saySorry = Localize.GetString(LocalizationNames.gLocationValidateSaySorry);
                string infoMessage = Localize.GetString(LocalizationNames.gLocationValidateMessage);
                string signOut = Localize.GetString(LocalizationNames.gLocationValidateSignOut);
                string title = Localize.GetString(LocalizationNames.gLocationValidateCloseConfirmTitle);

                StringBuilder message = new StringBuilder();
                message.AppendLine(saySorry);
                message.AppendLine(infoMessage);
                message.AppendLine("");
                message.AppendLine(signOut);
                
                // If the user declines, the dialog stays open. If the user confirms, it closes
                // with the flag still clear, so OnClosed signs out.
                bool closeConfirm = await MessageBoxEx.ShowConfirmation(message.ToString(), title);
                if (closeConfirm)
                {
                    this.Close();
                }
            }
        }

        private void _buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // This works like the Submit handler but leaves the main window hidden.
            if (ViewModel.Save())
            {
                closeWithoutAction = true;
                Close();
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Closes the dialog without prompting.
        /// This may be used when the caller knows we don't want to prompt and wants us to close.
        /// </summary>
        public void CloseQuietly()
        {
            // Set before Close so that OnClosed skips the sign-out.
            closeWithoutAction = true;
            Close();
        }
        #endregion
    }
}
