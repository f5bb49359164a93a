/*
 * Account settings page covering contact image display, caller ID number choice, profile photo
 * sharing, and commands for password, account info and logout. UpdateSettings loads current values
 * from the core services model and PropertyManager straight into backing fields, so no
 * setting-change events fire, and then raises PropertyChanged for the bound properties. User edits
 * go through setters that call OnSettingChanged. Save writes the values back to PropertyManager
 * and sends only some of them. Phone group membership changes arrive from EnabledUserSettingsVM
 * and rebuild the phone number list on the UI thread.
 */
using System;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Views;
using Localization = gardaLia.Views.Localization;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Settings
{
    public class UserAccountSettingsVM : SettingsCategory
    {
            #region Properties

            #region Personal Settings

            private bool _displayContactImages;
            public bool DisplayContactImages
            {
                get
                {
                    return _displayContactImages;
                }
                set
                {
                    // Only a real change reaches OnSettingChanged, so loading this value through
                    // the field in UpdateSettings reports nothing.
                    if (_displayContactImages != value)
                    {
                        _displayContactImages = value;
                        OnSettingChanged(value.ToString(), nameof(DisplayContactImages), nameof(DisplayContactImages));
                    }
                }
            }

            private ChangeProfilePhotoVM profilePicture;
            public ChangeProfilePhotoVM ProfilePicture
            {
                get { return this.profilePicture; }
                // Notifies on every assignment, even when the same instance is set again.
                set
                {
                    this.profilePicture = value;
                    this.OnPropertyChanged("ProfilePicture");
                }
            }

            private ViewModelCollection<string> shareProfilePhotoChoices = new ViewModelCollection<string>();
            public Common.ViewModels.ViewModelCollection<string> ShareProfilePhotoChoices
            {
                get { return this.shareProfilePhotoChoices; }
                set
                {
                    this.shareProfilePhotoChoices = value;
                    this.OnPropertyChanged("ShareProfilePhotoChoices");
                }
            }

            /// <summary>
            /// This is an index into ShareProfilePhotoChoices: 0 is the show-photo label and 1 the
            /// don't-show label. It is loaded from and saved to ProfileImagePrivacyLevel unchanged.
            /// </summary>
            private int _selectedShareProfilePhotoIndex;
            public int SelectedShareProfilePhotoIndex
            {
                get
                {
                    return _selectedShareProfilePhotoIndex;
                }
                set
                {
                    if (_selectedShareProfilePhotoIndex != value)
                    {
                        _selectedShareProfilePhotoIndex = value;
                        OnSettingChanged(value.ToString(), PropertyManager.ProfileImagePrivacyLevel, nameof(SelectedShareProfilePhotoIndex));
                    }
                }
            }

            private void SetupShareProfilePhotoChoices()
            {
                // Cleared first so a repeat call does not duplicate entries. Insertion order fixes
                // the stored privacy values: show is 0 and don't show is 1.
                ShareProfilePhotoChoices.Clear();

                string show = Localization.Localize.GetString(LocalizationNames.Label_Show_Photo);
                ShareProfilePhotoChoices.Add(show);

                string dontShow = Localization.Localize.GetString(LocalizationNames.Label_Dont_Show_Photo);
                ShareProfilePhotoChoices.Add(dontShow);
            }

            /// <summary>
            /// Shared singleton instance. This page subscribes to its IsInMyPhoneGroupChanged event
            /// in the constructor and detaches in Dispose.
            /// </summary>
            public EnabledUserSettingsVM UserSettings
            {
                get
                {
                    return EnabledUserSettingsVM.Instance;
                }
            }
            #endregion

        #region User Account Settings Logic

            public UserVM User
        {
            get { return App.Current.AppVM.User; }
        }

            /// <summary>
            /// Set to true when the user has a non-empty formatted toll-free number. It decides
            /// whether the phone number list is filled and how Save writes the caller ID
            /// preference.
            /// </summary>
            private bool isTollFreeNumberVisible;
            public bool IsTollFreeNumberVisible
            {
                get { return this.isTollFreeNumberVisible; }
                set
                {
                    this.isTollFreeNumberVisible = value;
                    this.OnPropertyChanged("IsTollFreeNumberVisible");
                }
            }

            /// <summary>
            /// Chooses the first caller ID label in SetupPhoneNumbersList. It is set both on load
            /// and from the singleton's change event.
            /// </summary>
            private bool isInMyPhoneGroup;
            public bool IsInMyPhoneGroup
            {
                get { return this.isInMyPhoneGroup; }
                set
                {
                    this.isInMyPhoneGroup = value;
                    this.OnPropertyChanged("IsInMyPhoneGroup");
                }
            }

            private string callerIDNumber;
            public string CallerIDNumber
            {
                get { return this.callerIDNumber; }
                set
                {
                    this.callerIDNumber = value;
                    this.OnPropertyChanged("CallerIDNumber");
                }
            }

            private ViewModelCollection<string> phoneNumbers = new ViewModelCollection<string>();
            public ViewModelCollection<string> PhoneNumbers
            {
                get { return this.phoneNumbers; }
                set
                {
                    this.phoneNumbers = value;
                    this.OnPropertyChanged("PhoneNumbers");
                }
            }

            /// <summary>
            /// This is an index into PhoneNumbers: 0 is the local or non-programmable entry and 1
            /// the toll-free entry. Save stores 0 as UseLocalNumberForCallerID true and any other
            /// index as false.
            /// </summary>
            private int _selectedPhoneNumberIndex;
            public int SelectedPhoneNumberIndex
            {
                get { return _selectedPhoneNumberIndex; }
                set
                {
                    if (_selectedPhoneNumberIndex != value)
                    {
                        _selectedPhoneNumberIndex = value;

                        // Only indexes 0 and 1 have labels; any other index reports an empty
                        // string.
                        string str = "";

                        switch (value)
                        {
                            case 0:
                                str = "Local";
                                break;
                            case 1:
                                str = "Toll-Free";
                                break;
                        }

                        OnSettingChanged(str.ToString(), nameof(SelectedPhoneNumberIndex), "Caller ID Number Display Changed");
                    }
                }
            }

            private bool _isShowingBothPhoneNumbers = false;
            public bool IsShowingBothPhoneNumbers
            {
                get { return _isShowingBothPhoneNumbers; }
                set
                {
                    if (_isShowingBothPhoneNumbers != value)
                    {
                        _isShowingBothPhoneNumbers = value;
                        OnSettingChanged(value.ToString(), nameof(IsShowingBothPhoneNumbers), "Display both numbers");
                    }
                }
            }

            public ICommand ChangePasswordCommand { get; set; }

            void ChangePassword(object param)
            {
                //Open Change Password Page

                gardaLia.Managers.TelemetryManager.Instance.SettingItemClicked("Change Password");

                NavigationPresenter.ShowChangePassword();
            }

            public ICommand ChangeAccountInformationCommand { get; set; }

            void ChangeAccountInformation(object param)
            {
                //Open Account Change Account Info Page

                gardaLia.Managers.TelemetryManager.Instance.SettingItemClicked("View Account Info");

                NavigationPresenter.ShowAccountInformationChangePassword();

            }

            /// <summary>
            /// A new SignOutCommand is created on each logout and run with a null parameter, after
            /// the click is logged.
            /// </summary>
            void Logout()
            {
                gardaLia.Managers.TelemetryManager.Instance.SettingItemClicked("Logout");
                SignOutCommand command = new SignOutCommand();
                command.Execute(null);
            }

            public ICommand LogoutCommand { get; set; }

            public UserAccountSettingsVM()
        {
            // Detached in Dispose; the handler may run off the UI thread and marshals itself back.
            UserSettings.IsInMyPhoneGroupChanged += IsInMyPhoneGroupChanged;

            ChangeAccountInformationCommand = new RelayCommand(ChangeAccountInformation);
            ChangePasswordCommand = new RelayCommand(ChangePassword);
            LogoutCommand = new BasicCommand(Logout);

            // The choices are built before UpdateSettings, so the loaded photo index points into a
            // filled list.
            SetupShareProfilePhotoChoices();

            UpdateSettings();
        }

        /// <summary>
        /// Values are written to the fields, not through the setters, so loading triggers no
        /// OnSettingChanged. The notifications at the end refresh the bindings instead. This method
        /// can be called again to reload from stored properties.
        /// </summary>
        public void UpdateSettings()
        {
            UserAccountInfo user = CoreServicesModel.UserAccountInfo;

            // Group membership is read before SetupPhoneNumbersList, which picks its first label
            // from it.
            IsInMyPhoneGroup = CoreServicesModel.IsUserAccountInMyPhoneGroup();

            if (user != null)
            {
                string tollFreeNumber = TextUtilities.FormatDialString(CoreServicesModel.GetTollFreeNumber(user));

                IsTollFreeNumberVisible = !string.IsNullOrEmpty(tollFreeNumber);

                // Without a toll-free number, the phone index, the both-numbers flag and the list
                // keep whatever values they held before.
                if (IsTollFreeNumberVisible)
                {
                    // Example: UseLocalNumberForCallerID true gives index 0 (local), and false
                    // gives 1 (toll-free).
                    _selectedPhoneNumberIndex = PropertyManager.UseLocalNumberForCallerID.Value ? 0 : 1;

                    _isShowingBothPhoneNumbers = PropertyManager.DisplayBothPhoneNumbers.Value;

                    SetupPhoneNumbersList();
                }


            }

            // This runs even when user is null, in which case the photo lookup receives null.
            ProfilePicture = new ChangeProfilePhotoVM(Managers.ContactPhotoManager.Instance.GetPhoto(user));


            _selectedShareProfilePhotoIndex = PropertyManager.ProfileImagePrivacyLevel.Value;

            _displayContactImages = PropertyManager.DisplayContactImages.Value;


            // Raised whether or not the toll-free branch ran, so the bindings re-read all four
            // values.
            OnPropertyChanged(nameof(SelectedPhoneNumberIndex));
            OnPropertyChanged(nameof(IsShowingBothPhoneNumbers));

            OnPropertyChanged(nameof(SelectedShareProfilePhotoIndex));
            OnPropertyChanged(nameof(DisplayContactImages));
        }

        /// <summary>
        /// The second entry is always the toll-free label. The first depends on group membership,
        /// so index 0 means a local number only inside the group.
        /// </summary>
        private void SetupPhoneNumbersList()
        {
            PhoneNumbers.Clear();

            string localCallerID = Localization.Localize.GetString(LocalizationNames.Label_Local_Number);
            string tollFreeCallerID = Localization.Localize.GetString(LocalizationNames.Label_Toll_Free_Number);
            string nonProgrammableCallerID = Localization.Localize.GetString(LocalizationNames.Label_Non_Programmable_Number);

            if(IsInMyPhoneGroup)
            {
                PhoneNumbers.Add(localCallerID);
                PhoneNumbers.Add(tollFreeCallerID);
            }
            else
            {
                PhoneNumbers.Add(nonProgrammableCallerID);
                PhoneNumbers.Add(tollFreeCallerID);
            }
            
        }

        public override void Dispose()
        {
            base.Dispose();

            // Detaching the handler means the singleton's event no longer keeps a reference to
            // this page.
            UserSettings.IsInMyPhoneGroupChanged -= IsInMyPhoneGroupChanged;
        }

            /// <summary>
            /// Returns true on every path. Without a toll-free number, caller ID falls back to the
            /// local number. Contact image display is written and sent only when contact images are
            /// enabled. The privacy level is written and sent. The both-numbers flag is written but
            /// not sent.
            /// </summary>
            public bool Save()
            {
                if (IsTollFreeNumberVisible)
                {
                    PropertyManager.UseLocalNumberForCallerID.Value = SelectedPhoneNumberIndex == 0;
                }
                else
                {
                    PropertyManager.UseLocalNumberForCallerID.Value = true;
                }


                if (PropertyManager.ContactImagesEnabled.Value)
                {
                    PropertyManager.DisplayContactImages.Value = DisplayContactImages;
                    PropertyManager.DisplayContactImages.Send();
                }

                PropertyManager.ProfileImagePrivacyLevel.Value = SelectedShareProfilePhotoIndex;
                PropertyManager.ProfileImagePrivacyLevel.Send();

                PropertyManager.DisplayBothPhoneNumbers.Value = IsShowingBothPhoneNumbers;

                return true;
            }


            /// <summary>
            /// When the event arrives off the UI thread, the handler re-posts itself to the
            /// dispatcher asynchronously and returns. This way IsInMyPhoneGroup and the bound
            /// PhoneNumbers list change only on the UI thread.
            /// </summary>
            private void IsInMyPhoneGroupChanged(bool value)
        {
                if (Views.ExtensionMethods.DispatcherEM.IsInvokeRequired(App.Current.Dispatcher))
                {
                    App.Current.Dispatcher.BeginInvoke(new Action<bool>(IsInMyPhoneGroupChanged), value);
                    return;
                }

                IsInMyPhoneGroup = value;

                SetupPhoneNumbersList();
        }
        #endregion

        #endregion
        }
}
