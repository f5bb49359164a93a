/*
 * Backs a settings page for SignMail notifications, the number of rings before the greeting, and
 * auto-rejection of all incoming calls. The constructor loads current values from
 * CoreServicesModel, the account info and RejectIncomingCallsLogic. It then listens for later
 * account-info and ring-count updates until Dispose detaches those handlers. Each editable
 * property reports changes through OnSettingChanged. The three names in ValidatedPropertyNames go
 * to the base constructor and are checked by IsPropertyValid and GetErrorMessage.
 * OnValidationSucceeded writes the values back to the services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Logic.CallInformation;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels
{
    public class SignMailInfoSettingsVM : SettingsCategory
    {
        /// <summary>
        /// IsPropertyValid and GetErrorMessage compare against these strings to choose the rule for
        /// each property; they are also passed as the property name to OnSettingChanged.
        /// </summary>
        private const string IS_SIGNMAIL_NOTIFICATION = "IsSignMailNotification";
        private const string EMAIL_NOTIFICATION = "EMailNotification";
        private const string SECONDARY_EMAIL_NOTIFICATION = "SecondaryEMailNotification";

        /// <summary>
        /// Given to the base constructor. Only these three names have rules below; any other name
        /// is valid and has no message.
        /// </summary>
        private static readonly IEnumerable<string> ValidatedPropertyNames = new string[] {
            IS_SIGNMAIL_NOTIFICATION,
            EMAIL_NOTIFICATION,
            SECONDARY_EMAIL_NOTIFICATION
        };

        /// <summary>
        /// The ring-count choices; the constructor fills the list with the values 1 through 15.
        /// </summary>
        private ViewModelCollection<int> _maxRingCounts;
        public ViewModelCollection<int> MaxRingCounts
        {
            get { return _maxRingCounts; }
            set
            {
                if (_maxRingCounts != value)
                {
                    _maxRingCounts = value;
                    OnPropertyChanged("MaxRingCounts");
                }
            }
        }

        /// <summary>
        /// The constructor writes this field directly, and OnRingsBeforeGreetingChanged sets it
        /// through the property. OnValidationSucceeded copies it to
        /// CoreServicesModel.RingsBeforeGreeting.
        /// </summary>
        private int _selectedMaxRingCount;
        public int SelectedMaxRingCount
        {
            get { return _selectedMaxRingCount; }
            set
            {
                // Only a real change reaches OnSettingChanged. If a ring-count event echoes the
                // value already held, nothing happens.
                if (_selectedMaxRingCount != value)
                {
                    _selectedMaxRingCount = value;
                    this.OnSettingChanged(value.ToString(),"SelectedMaxRingCount", "RingsBeforeGreeting", false);
                }
            }
        }


        private bool _isSignMailNotification;
        public bool IsSignMailNotification
        {
            get { return _isSignMailNotification; }
            set
            {
                if (_isSignMailNotification != value)
                {   
                    _isSignMailNotification = value;
                    // While this is on, IsPropertyValid requires at least one non-blank address.
                    OnSettingChanged(value.ToString(), IS_SIGNMAIL_NOTIFICATION, "SignMail Notifications Enabled", false);
                }
            }
        }
        private string eMailNotification;
        public string EMailNotification
        {
            get { return this.eMailNotification; }
            set
            {
                if (this.eMailNotification != value)
                {        
                    this.eMailNotification = value;
                    // A blank address is accepted here. GetErrorMessage checks only non-blank
                    // addresses, and the need for at least one address is tied to
                    // IsSignMailNotification.
                    this.OnSettingChanged(value, EMAIL_NOTIFICATION, "Primary Notification Email", true);
                }
            }
        }


        private string _secondaryEMailNotification;
        public string SecondaryEMailNotification
        {
            get { return _secondaryEMailNotification; }
            set
            {
                if (_secondaryEMailNotification != value)
                {
                    _secondaryEMailNotification = value;
                    OnSettingChanged(value, SECONDARY_EMAIL_NOTIFICATION, "Secondary Notification Email", true);
                }
            }
        }

        /// <summary>
        /// Fixed at 255; nothing in this class checks an address against it.
        /// </summary>
        public int MaxEmailLength
        {
            get { return 255; }
        }

        private bool _isRejectAllIncomingCalls;
        public bool IsRejectAllIncomingCalls
        {
            get { return _isRejectAllIncomingCalls; }
            set
            {
                if (_isRejectAllIncomingCalls != value)
                {
                    this._isRejectAllIncomingCalls = value;
                    this.OnSettingChanged(value.ToString(), "IsRejectAllIncomingCalls", "cmCallAutoReject", false);
                }
            }
        }

        public ViewModelCollection<ViewModelBase> Settings { get; set; }

        /// <summary>
        /// Loads the current values before subscribing to events, so any update that arrives later
        /// overwrites them through the same property setters.
        /// </summary>
        public SignMailInfoSettingsVM()
            : base(ValidatedPropertyNames)
        {
            MaxRingCounts = new ViewModelCollection<int>(Enumerable.Range(1, 15));
            // Assigned to the field rather than the property, so the initial count does not pass
            // through OnSettingChanged.
            this._selectedMaxRingCount = CoreServicesModel.RingsBeforeGreeting;

            UserAccountInfo userAccountInfo = CoreServicesModel.UserAccountInfo;
            // Without account info, the SignMail flag and both addresses keep their defaults until
            // UserAccountInfoReceived fires.
            if (userAccountInfo != null)
            {
                // Only the exact string "True" turns notifications on; "true" or null leaves them
                // off. OnUserAccountInfoReceived repeats this assignment, and the equality guard
                // makes the repeat a no-op.
                this.IsSignMailNotification = userAccountInfo.SignMailEnabled == "True";
                OnUserAccountInfoReceived(userAccountInfo);
            }

            IsRejectAllIncomingCalls = RejectIncomingCallsLogic.RejectAllIncomingCalls;

            // Both handlers stay attached until Dispose removes them.
            CoreService.UserAccountInfoReceived += OnUserAccountInfoReceived;
            PropertyManager.RingsBeforeGreetingChanged += OnRingsBeforeGreetingChanged;
        }

        protected override void OnValidationSucceeded()
        {
            // A negative count is replaced with 8. For example, -1 saves 8 and 5 saves 5.
            CoreServicesModel.RingsBeforeGreeting = SelectedMaxRingCount >= 0 ? SelectedMaxRingCount : 8;

            // The flag becomes true when notifications are on but the stored account state is not
            // "True", or when a non-blank primary address differs from the stored one. For
            // example, stored "False" with the box checked gives true; stored "True" with the same
            // primary address gives false.
            bool shouldSetSignMailEmail = false;
            string enabled = IsSignMailNotification ? "True" : "False";
            if ((CoreService.AccountInfo.SignMailEnabled != enabled) && IsSignMailNotification)
            {
                shouldSetSignMailEmail = true;
            }

            if (!string.IsNullOrWhiteSpace(EMailNotification) &&
                (CoreService.AccountInfo.EmailMain != EMailNotification))
            {
                shouldSetSignMailEmail = true;
            }

            // The secondary address is always passed, but it never sets the flag by itself.
            CoreService.SetSignMailEmailPreferences(IsSignMailNotification, EMailNotification, SecondaryEMailNotification, shouldSetSignMailEmail);

            RejectIncomingCallsLogic.RejectAllIncomingCalls = IsRejectAllIncomingCalls;
        }

        // Saves all the settings and returns whether they are valid
        public bool Save()
        {
            this.SaveCommand.Execute(null);
            return ValidateAll();
        }

        /// <summary>
        /// The parameter holds a property name. For the SignMail flag, validation fails only when
        /// notifications are on and both addresses are blank. For either address, it passes exactly
        /// when GetErrorMessage returns nothing.
        /// </summary>
        protected override bool IsPropertyValid(string propertyValue)
        {
            if (propertyValue == IS_SIGNMAIL_NOTIFICATION)
            {
                if (IsSignMailNotification && string.IsNullOrWhiteSpace(EMailNotification) && string.IsNullOrWhiteSpace(SecondaryEMailNotification))
                {
                    return false;
                }
            }
            else if (propertyValue == EMAIL_NOTIFICATION || propertyValue == SECONDARY_EMAIL_NOTIFICATION)
            {
                return string.IsNullOrWhiteSpace(GetErrorMessage(propertyValue));
            }
            
            return true;
        }

        /// <summary>
        /// Blank addresses get no message, so neither address is required on its own. The SignMail
        /// message is returned whatever the current state; IsPropertyValid decides whether that
        /// property is actually in error.
        /// </summary>
        protected override string GetErrorMessage(string propertyName)
        {
            if (propertyName == EMAIL_NOTIFICATION)
            {
                if (string.IsNullOrWhiteSpace(EMailNotification))
                {
                    return null;
                }
                return GetEmailErrorMessage(EMailNotification, SecondaryEMailNotification);
            }
            else if (propertyName == SECONDARY_EMAIL_NOTIFICATION)
            {
                if (string.IsNullOrWhiteSpace(SecondaryEMailNotification))
                {
                    return null;
                }
                return GetEmailErrorMessage(SecondaryEMailNotification, EMailNotification);
            }
            else if(propertyName == IS_SIGNMAIL_NOTIFICATION)
            {
                return Localize.GetString(LocalizationNames.Error_MUST_ENTER_EMAIL_ADDRESS);
            }
            else
            {
                return null;
            }
        }

        private string GetEmailErrorMessage(string email, string otherEmail)
        {
            if (!string.IsNullOrWhiteSpace(otherEmail) &&
                (email.ToLower() == otherEmail.ToLower()))
            {
                return Localize.GetString(LocalizationNames.Error_SECONDARY_EMAIL_DONT_MATCH);
            }

            if (IsValidEmailAddressAsPerRFC(email))
            {
                return null;
            }

            // Chooses the message from the state of the other address: the "primary" message when
            // it is well-formed or blank, the "both" message when it is also malformed.
            if (IsValidEmailAddressAsPerRFC(otherEmail))
            { 
                return Localize.GetString(LocalizationNames.Error_MUST_ENTER_PRIMARY_EMAIL_ADDRESS); 
            } 

            return Localize.GetString(LocalizationNames.Error_MUST_ENTER_BOTH_EMAIL_ADDRESSES_IN_VALID_FORMAT);
        }

        /// <summary>
        /// Null or empty counts as valid, so a missing other address selects the primary message
        /// rather than the "both" one. Whitespace-only text is not empty and goes to
        /// Validator.ValidateEmail.
        /// </summary>
        private bool IsValidEmailAddressAsPerRFC(string email)
        {
            return string.IsNullOrEmpty(email) || Validator.ValidateEmail(email);
        }

        protected override string GetErrorCaption()
        {
            return Localize.GetString(LocalizationNames.Error_SIGNMAIL_NOTIFICATION_EMAIL);
        }

        /// <summary>
        /// Detaches the two handlers the constructor attached, so a disposed page stops receiving
        /// updates.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            CoreService.UserAccountInfoReceived -= OnUserAccountInfoReceived;
            PropertyManager.RingsBeforeGreetingChanged -= OnRingsBeforeGreetingChanged;
        }

        /// <summary>
        /// Maps EmailMain to the primary address and EmailPager to the secondary; each setter skips
        /// a value it already holds.
        /// </summary>
        private void OnUserAccountInfoReceived(UserAccountInfo userAccountInfo)
        {
            IsSignMailNotification = userAccountInfo.SignMailEnabled == "True";
            this.EMailNotification = userAccountInfo.EmailMain;
            this.SecondaryEMailNotification = userAccountInfo.EmailPager;
        }

        /// <summary>
        /// Uses the property rather than the field, so an outside ring-count change that differs
        /// reaches OnSettingChanged.
        /// </summary>
        private void OnRingsBeforeGreetingChanged(int ringCount)
        {
            this.SelectedMaxRingCount = ringCount;
        }

        /// <summary>
        /// Returns the localized short title instead of the type name.
        /// </summary>
        public override string ToString()
        {
            return Localize.GetString(LocalizationNames.SETTINGS_SIGNMAIL_SHORT_TITLE);
        }
    }
}
