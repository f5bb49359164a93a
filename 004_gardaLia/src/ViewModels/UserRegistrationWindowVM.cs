/*
 * Drives a registration window that collects a birthday and the last four digits of a Social
 * Security number, prefilled with the account name and local number. Submit runs the save command
 * and validation. OnValidationSucceeded sends the data to CoreService, closes the window and
 * unhides the main window. Closing goes through CloseRequested, and the static closeWithoutAction
 * flag tells SignOut whether that close should sign the user out. A successful submit or
 * CloseQuietly sets the flag; a confirmed Cancel leaves it clear.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels
{
    public class UserRegistrationWindowVM : ValidatableVM
    {
        /// <summary>
        /// Reads CoreServicesModel.UserAccountInfo directly. The PhoneNumberVM is created here and
        /// disposed in Dispose.
        /// </summary>
        public UserRegistrationWindowVM()
            : base(ValidatedPropertyNames)
        {
            Name = CoreServicesModel.UserAccountInfo.Name;
            LocalNumber = new PhoneNumberVM();
            LocalNumber.UnformattedPhoneNumber = CoreServicesModel.UserAccountInfo.LocalNumber;

            CancelCmd = new RelayCommand(this.Cancel);
            SubmitCmd = new RelayCommand(this.Submit);
        }

        /// <summary>
        /// Raised by RequestClose; if nothing is subscribed, close requests do nothing.
        /// </summary>
        public event Action CloseRequested;

        public ICommand CancelCmd { get; private set; }
        public ICommand SubmitCmd { get; private set; }

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        private PhoneNumberVM localNumber;
        public PhoneNumberVM LocalNumber
        {
            get { return this.localNumber; }
            set
            {
                this.localNumber = value;
                this.OnPropertyChanged("LocalNumber");
            }
        }

        /// <summary>
        /// Filled as a side effect of IsPropertyValid(BIRTHDAY) and read by OnValidationSucceeded.
        /// The birthday must therefore be validated after its last edit, before the data is sent.
        /// </summary>
        private DateTime birthdayDateTime;
        private const string BIRTHDAY = "Birthday";
        
        private string birthday;
        /// <summary>
        /// Kept as free text; only IsPropertyValid parses it.
        /// </summary>
        public string Birthday
        {
            get { return birthday; }
            set
            {
                if (birthday != value)
                {
                    birthday = value;
                    OnPropertyChanged(BIRTHDAY);
                }
            }
        }

        private const string LAST_FOUR_SOCIAL_SECURITY_NUMBER = "LastFourSocialSecurityNumber";
        
        private string lastFourSocialSecurityNumber;
        public string LastFourSocialSecurityNumber
        {
            get { return lastFourSocialSecurityNumber; }
            set
            {
                if (lastFourSocialSecurityNumber != value)
                {
                    lastFourSocialSecurityNumber = value;
                    OnPropertyChanged(LAST_FOUR_SOCIAL_SECURITY_NUMBER);
                }
            }
        }

        private bool isNoSocialSecurityNumberChecked;
        /// <summary>
        /// Checking the box clears LastFourSocialSecurityNumber to an empty string. Unchecking
        /// leaves it empty for the user to fill in again.
        /// </summary>
        public bool IsNoSocialSecurityNumberChecked
        {
            get { return isNoSocialSecurityNumberChecked; }
            set
            {
                if (isNoSocialSecurityNumberChecked != value)
                {
                    isNoSocialSecurityNumberChecked = value;
                    OnPropertyChanged("IsNoSocialSecurityNumberChecked");
                    if(IsNoSocialSecurityNumberChecked)
                    {
                        LastFourSocialSecurityNumber = "";
                    }
                }
            }
        }


        /// <summary>
        /// The third argument is true when a number was supplied. closeWithoutAction is set before
        /// RequestClose so that SignOut, if it runs for this close, clears the flag instead of
        /// signing out.
        /// </summary>
        protected override void OnValidationSucceeded()
        {
            CoreService.SetUserRegistrationInfo(birthdayDateTime, LastFourSocialSecurityNumber, !this.IsNoSocialSecurityNumberChecked);

            closeWithoutAction = true;
            RequestClose();

            MainWindowPresenter.UnhideMainWindow();
        }

        /// <summary>
        /// Also serves as the handler for SubmitCmd; param is ignored.
        /// </summary>
        public void Submit(object param = null)
        {
            this.SaveCommand.Execute(null);
            this.ValidateAll();
        }

        protected override bool IsPropertyValid(string propertyValue)
        {
            if (propertyValue == BIRTHDAY)
            {
                try
                {
                    // DateTime.Parse follows the current culture. Null or unparsable text throws,
                    // and the catch reports that as invalid.
                    birthdayDateTime = DateTime.Parse(Birthday);
                }
                catch
                {
                    return false;
                }
                // Only dates strictly before today pass, so today's date is rejected.
                return (birthdayDateTime != default(DateTime) && birthdayDateTime < DateTime.Today);
            }
            else if (propertyValue == LAST_FOUR_SOCIAL_SECURITY_NUMBER)
            {
                // When the no-number box is checked, this property is always valid. Otherwise
                // exactly four characters are required; for example, "1234" passes and "123"
                // fails.
                if (!this.IsNoSocialSecurityNumberChecked)
                {
                    if (string.IsNullOrEmpty(LastFourSocialSecurityNumber))
                    {
                        return false;
                    }
                    return LastFourSocialSecurityNumber.Length == 4;
                }
            }
            return true;
        }

        /// <summary>
        /// Each property has one fixed message, whatever the reason it failed.
        /// </summary>
        protected override string GetErrorMessage(string propertyName)
        {
            if (propertyName == BIRTHDAY)
            {
                return Localize.GetString(LocalizationNames.Error_INVALID_BIRTHDAY);
            }
            else if (propertyName == LAST_FOUR_SOCIAL_SECURITY_NUMBER)
            {
                return Localize.GetString(LocalizationNames.Error_INVALID_SECURITY_NUMBER);
            }

            return null;
        }

        protected override string GetErrorCaption()
        {
            return Localize.GetString(LocalizationNames.Error_VALIDATION_CAPTION);
        }

        /// <summary>
        /// Given to the base constructor; these are the only names with rules in IsPropertyValid.
        /// </summary>
        private static readonly IEnumerable<string> ValidatedPropertyNames = new string[] {
            BIRTHDAY,
            LAST_FOUR_SOCIAL_SECURITY_NUMBER
        };

        /// <summary>
        /// Asks for confirmation, and only a confirmed cancel closes the window. closeWithoutAction
        /// stays false, so a later SignOut call runs SignOutCommand.
        /// </summary>
        private async void Cancel(object param = null)
        {
            string WANT_TO_CANCEL = Localize.GetString(LocalizationNames.REGISTRATION_WANT_TO_CANCEL);
            string SIGN_OUT = Localize.GetString(LocalizationNames.REGISTRATION_SIGN_OUT);
            string SIGN_OUT_CONTINUE = Localize.GetString(LocalizationNames.REGISTRATION_SIGN_OUT_CONTINUE);
            string CONFIRM_CANCEL = Localize.GetString(LocalizationNames.REGISTRATION_CONFIRM_CANCEL);

            StringBuilder message = new StringBuilder();
            message.AppendLine(WANT_TO_CANCEL);
            message.AppendLine(SIGN_OUT);
            // The blank line separates the explanation from the closing prompt.
            message.AppendLine("");
            message.AppendLine(SIGN_OUT_CONTINUE);

            if (await MessageBoxEx.ShowConfirmation(message.ToString(), CONFIRM_CANCEL))
            {
                RequestClose();
            }
        }

        /// <summary>
        /// Static, so every instance shares it. SignOut resets it after one use, so the next close
        /// signs out again unless the flag is set anew.
        /// </summary>
        private static bool closeWithoutAction = false;
        public void SignOut()
        {
            if (!closeWithoutAction)
            {
                new SignOutCommand().Execute(null);
            }
            else
            {
                closeWithoutAction = false;
            }
        }

        /// <summary>
        /// Closes the window without the sign-out that SignOut would otherwise run.
        /// </summary>
        public void CloseQuietly()
        {
            closeWithoutAction = true;
            RequestClose();
        }

        private void RequestClose()
        {
            if (CloseRequested != null)
            {
                CloseRequested();
            }
        }

        /// <summary>
        /// Also disposes the PhoneNumberVM that the constructor created.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.LocalNumber.Dispose();
        }
    }
}
