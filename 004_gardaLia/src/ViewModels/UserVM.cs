/*
 * Keeps the signed-in account's display name and phone numbers ready for binding, and picks which
 * number is shown as caller ID. Update is the one place these values are computed. It runs when
 * the core service reports account info. It runs again, from the cached CoreService.AccountInfo,
 * whenever either of the two phone-number settings changes. Each property setter raises
 * PropertyChanged only when the value differs, so updates that repeat the same data cause no UI
 * refresh.
 */
using System.ComponentModel;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Views;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels
{
    public class UserVM : ViewModelBase
    {
        private string _userName;
        private string _callerID;
        private string _otherNumber;
        private string _localNumber;
        private string _tollFreeNumber;

        /// <summary>
        /// Subscribes to three sources that can each trigger Update, but does not call Update
        /// itself, so every property stays null until account info arrives or a setting changes.
        /// </summary>
        public UserVM()
        {
            CoreService.UserAccountInfoReceived += OnUserAccountInfoReceived;
            PropertyManager.DisplayBothPhoneNumbers.PropertyChanged += OnBothNumbersChanged;
            PropertyManager.UseLocalNumberForCallerID.PropertyChanged += OnCallerIDNumberChanged;
        }

        internal void Update(UserAccountInfo model)
        {
            // A non-blank ring group name takes precedence over the account name.
            UserName = string.IsNullOrWhiteSpace(model.RingGroupName) ? model.Name : model.RingGroupName;
            var localNumber = CoreServicesModel.GetLocalNumber(model);
            var tollfree = CoreServicesModel.GetTollFreeNumber(model);
            // With no toll-free number, LocalNumber has no description suffix and TollFreeNumber
            // is cleared. With one, both get a localized " - description" suffix so the two can be
            // told apart in the UI.
            if (string.IsNullOrWhiteSpace(tollfree))
            {
                LocalNumber = TextUtilities.FormatDialString(localNumber);
                TollFreeNumber = string.Empty;
            }
            else
            {
                string localString = " - " + Localize.GetString(LocalizationNames.LocalNumberDescription);
                string tollfreeString = " - " + Localize.GetString(LocalizationNames.TollFreeNumberDescription);
                LocalNumber = TextUtilities.FormatDialString(localNumber) + localString;
                TollFreeNumber = TextUtilities.FormatDialString(tollfree) + tollfreeString;
            }

            // When the interface mode does not allow the details view, caller ID is simply the
            // formatted local number, and the display-both and caller-ID settings are not
            // consulted.
            if (!Settings.EnabledUserSettingsVM.Instance.InterfaceModeAllowsDetailsView)
                CallerID = TextUtilities.FormatDialString(localNumber);
            else
            {
                // Both numbers are shown only when a toll-free number exists, it differs from
                // LocalNumber, and the display-both setting is on. CallerID and OtherNumber then
                // take the suffixed strings, swapped according to the caller-ID setting.
                if (!string.IsNullOrEmpty(TollFreeNumber) && TollFreeNumber != LocalNumber && PropertyManager.DisplayBothPhoneNumbers.Value == true)
                {
                    if (PropertyManager.UseLocalNumberForCallerID.Value == true)
                    {
                        CallerID = LocalNumber;
                        OtherNumber = TollFreeNumber;
                    }
                    else
                    {
                        CallerID = TollFreeNumber;
                        OtherNumber = LocalNumber;
                    }
                }
                else
                {
                    // Here || binds tighter than ?:, so the local number is used when the setting
                    // prefers it or no toll-free number exists. For example, with the setting
                    // false and a toll-free number present, CallerID is the formatted toll-free
                    // number without any suffix.
                    CallerID = TextUtilities.FormatDialString(PropertyManager.UseLocalNumberForCallerID.Value || string.IsNullOrEmpty(tollfree) ? localNumber : tollfree);
                    OtherNumber = string.Empty;

                }
            }
        }

        private void OnUserAccountInfoReceived(UserAccountInfo userAccountInfo)
        {
            Update(userAccountInfo);
        }

        /// <summary>
        /// Both setting handlers recompute from the cached account info and do nothing before any
        /// account info has been received.
        /// </summary>
        private void OnBothNumbersChanged(object sender, PropertyChangedEventArgs e)
        {
            if (CoreService.AccountInfo != null)
                Update(CoreService.AccountInfo);
        }
        private void OnCallerIDNumberChanged(object sender, PropertyChangedEventArgs e)
        {
            if (CoreService.AccountInfo != null)
                Update(CoreService.AccountInfo);
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        public string CallerID
        {
            get { return _callerID; }
            set
            {
                if (_callerID != value)
                {
                    _callerID = value;
                    OnPropertyChanged("CallerID");
                }
            }
        }
        
        public string OtherNumber
        {
            get { return _otherNumber; }
            set
            {
                if (_otherNumber != value)
                {
                    _otherNumber = value;
                    OnPropertyChanged("OtherNumber");
                }
            }
        }

        public string LocalNumber
        {
            get { return _localNumber; }
            set
            {
                if (_localNumber != value)
                {
                    _localNumber = value;
                    OnPropertyChanged("LocalNumber");
                }
            }
        }

        public string TollFreeNumber
        {
            get { return _tollFreeNumber; }
            set
            {
                if (_tollFreeNumber != value)
                {
                    _tollFreeNumber = value;
                    OnPropertyChanged("TollFreeNumber");
                }
            }
        }
    }
}
