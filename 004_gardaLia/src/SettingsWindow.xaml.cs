/*
 * Shows one settings category at a time: a navigation list selects a category, and its panel is
 * placed in _settingsPanel, bound to a view model that lasts as long as the window. Save_Click
 * saves every view model in turn and closes the window only if all of them succeed; otherwise it
 * leaves a failing category on screen. Events from core services and user settings are subscribed
 * in the constructor and handled on the UI thread through the Dispatcher. They are unsubscribed in
 * Window_Closed, which also disposes the view models. Public navigate methods let other code open
 * a given category directly.
 */
using gardaLia.Controls;
using gardaLia.Engine;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Localization;
using gardaLia.Views.UserControls;
using gardaLia.Views.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace gardaLia
{
    public partial class SettingsWindow : BaseWindow
    {
        /// <summary>
        /// Indicates that a problem has occurred with saving the settings entered by the user.
        /// This results in the appropriate settings panel remaining active so the user
        /// can correct the problem.
        /// </summary>
        bool _saveError;

        /// <summary>
        /// These four panels are created once and reused every time their category is shown, while
        /// the other categories build a new panel on each click. Any state kept in these panel
        /// instances therefore survives switching away and back.
        /// </summary>
        public LocationSettingsPanel _locationSettingsPanel = new LocationSettingsPanel();
        public MyPhoneCreateGroupSettingsPanel _myPhoneCreateGroupSettingsPanel = new MyPhoneCreateGroupSettingsPanel();
        public MyPhoneGroupSettingsPanel _myPhoneGroupSettingsPanel = new MyPhoneGroupSettingsPanel();
        public HelpSettingsPanel _helpSettingsPanel = new HelpSettingsPanel();

        /// <summary>
        /// View models are created with the window and shared by every panel built for them, so
        /// edits survive switching categories until Save_Click or the window closes.
        /// </summary>
        GeneralSettingsVM generalSettings = new GeneralSettingsVM();
        public UserAccountSettingsVM _userAccountSettings = new UserAccountSettingsVM();
        public SignMailSettingsVM _signMailSettings = new SignMailSettingsVM();
        public CallOptionsSettingsVM _callOptionsSettings = new CallOptionsSettingsVM();
        public NetworkSettingsVM _networkSettings = new NetworkSettingsVM();
        DeviceSettingsVM _deviceSettings = new DeviceSettingsVM();
        LocationSettingsVM locationSettings = new LocationSettingsVM();
        /// <summary>
        /// Built from a factory rather than an instance; Save_Click checks IsInitialized before it
        /// touches Content, and PhonebookSettingsButton_Click binds the new panel to Content.
        /// </summary>
        ContentSettingsCategoryVM<PhonebookSettingsVM> phonebookSettings = new ContentSettingsCategoryVM<PhonebookSettingsVM>(() => new PhonebookSettingsVM());

        public SettingsWindow()
        {
            InitializeComponent();

            // Use the MVVM pattern on the LocationSettingsPanel
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Set only once because _locationSettingsPanel is the same instance on every visit.
            _locationSettingsPanel.DataContext = locationSettings;

            // Set the general button to the default during startup
            NavigationList.SelectedItem = GeneralItem;

            //There can be no conferences while settings is open, so close when this becomes false
            ConferenceManager.IsCoreConnectedChanged += OnIsCoreConnectedChanged;

            // Track if myPhone mode is changed since the user is in the Settings panel
            CoreServicesModel.AnnounceMyPhoneDisplayModeChanged += CoreServicesModel_AnnounceMyPhoneDisplayModeChanged;

            // Track emergency location and status
            CoreServicesModel.AnnounceEmergencyAddressReceived += CoreServicesModel_AnnounceEmergencyAddressReceived;
            // Static events hold a reference to this window until Window_Closed detaches the
            // handlers.
            CoreServicesModel.AnnounceEmergencyAddressProvisioningStatusReceived += CoreServicesModel_AnnounceEmergencyAddressProvisioningStatusReceived;

            // Track changes to the interface mode since the user is in the Settings panel
            EnabledUserSettingsVM.Instance.UserInterfaceModeChanged += OnUserInterfaceModeChanged;

            Width = DefaultWidth;
            Height = DefaultHeight;
        }

        #region base window overrides

        /// <summary>
        /// Override that returns the SettingsWindow entry of the stored window settings.
        /// </summary>
        public override Common.Settings.TordelorSettings.WindowSettings GetWindowSettings()
        {
            return Common.Settings.TordelorSettings.Settings.SettingsWindow;
        }

        #endregion


        /// <summary>
        /// Reconnects are ignored and only a disconnect acts. When the event arrives on another
        /// thread, the method queues itself on the Dispatcher with the same false argument, so the
        /// second call passes CheckAccess and closes the window.
        /// </summary>
        void OnIsCoreConnectedChanged(bool isCoreConnected)
        {
            if (isCoreConnected == true)
            {
                return;
            }

            // Close the settings window when the core is disconnected
            if (Dispatcher.CheckAccess() == true)
            {
                Close();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action<bool>(OnIsCoreConnectedChanged), isCoreConnected);
            }
        }

        void CoreServicesModel_AnnounceEmergencyAddressReceived(EmergencyAddress address)
        {
            // The event may be raised on a non-UI thread, so the refresh is queued to the
            // Dispatcher. The address argument is not used: Populate is asked to refresh the
            // emergency settings instead.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
            {
                if (locationSettings != null)
                {
                    locationSettings.EmergencySettings.Populate();
                }
                return null;
            }), null);
        }

        void CoreServicesModel_AnnounceEmergencyAddressProvisioningStatusReceived(EmergencyAddressProvisionStatus emergencyProvisioningStatus)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
            {
                if (locationSettings != null)
                {
                    // The raw provisioning status is turned into display text before it is
                    // assigned to the view model.
                    locationSettings.EmergencySettings.AddressStatus = TextUtilities.EmergencyAddressProvisionStatusText(emergencyProvisioningStatus);
                }
                return null;
            }), null);
        }

        /// <summary>
        /// If the user is currently in the settings window and goes into myPhone mode, we need to lock them out of the other functions
        /// that aren't available through myPhone.  This will dynamically lock and unlock the functions.
        /// </summary>
        private void CoreServicesModel_AnnounceMyPhoneDisplayModeChanged(RingGroupDisplayMode myPhoneDisplayMode)
        {
            // The mode argument is unused; UpdateSettingsButtons reads the current mode values
            // itself once it runs on the UI thread.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
            {
                UpdateSettingsButtons();
                return null;
            }), null);
        }

        /// <summary>
        /// If the user is currently in the settings window, and the interface mode changes,
        /// we need to dynamically update the general settings buttons.
        /// </summary>
        private void OnUserInterfaceModeChanged(InterfaceMode interfaceMode)
        {
            // Same queued refresh as the myPhone handler; the interfaceMode argument is ignored in
            // favour of EnabledUserSettingsVM.Instance.UserInterfaceMode.
            Dispatcher.BeginInvoke(new Action(UpdateSettingsButtons));
        }

        /// <summary>
        /// Either update may switch the view to General if the item it hides is currently selected.
        /// </summary>
        private void UpdateSettingsButtons()
        {
            UpdateLocationButton();
            UpdateMyPhoneButton();
        }

        /// <summary>
        /// Enable or disable the location button based on the interface mode being restricted to my phone
        /// myPhone mode doesn't require nor allow location settings.
        /// </summary>
        private void UpdateLocationButton()
        {
            // Only InterfaceMode.Unrestricted shows the location item; every other mode collapses
            // it.
            bool showButton = false;    // By default hide the button

            if (EnabledUserSettingsVM.Instance.UserInterfaceMode == InterfaceMode.Unrestricted)
            {
                showButton = true;
            }

            // Get back to a working state
            if (showButton == true)
            {
                LocationItem.Visibility = Visibility.Visible;
            }
            else
            {
                // A selected item that is about to be hidden would leave its panel on screen with
                // no visible selection, so the view moves to General first.
                if (LocationItem.IsSelected)
                {
                    _buttonGeneral_Click(GeneralItem, new RoutedEventArgs());
                }
                LocationItem.Visibility = Visibility.Collapsed;
            }
        }

        private void UpdateMyPhoneButton()
        {
            bool showButton = false;    // By default hide the button

            // Both conditions are needed: the mode must be Unrestricted and
            // IsMyPhoneDisplayModeReadOnly must be true. For example, Unrestricted with a false
            // flag hides the item.
            if (EnabledUserSettingsVM.Instance.UserInterfaceMode == InterfaceMode.Unrestricted)
            {
                showButton = CoreServicesModel.IsMyPhoneDisplayModeReadOnly;
            }

            // Get back to a working state
            if (showButton == true)
            {
                myPhoneItem.Visibility = Visibility.Visible;
            }
            else
            {
                if (myPhoneItem.IsSelected)
                {
                    _buttonGeneral_Click(GeneralItem, new RoutedEventArgs());
                }
                myPhoneItem.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The navigate methods pass null event args, which the click handlers never read; each
        /// handler selects the given item and shows its panel.
        /// </summary>
        public void navigateToMyPhoneButton()
        {
            _buttonMyPhone_Click(myPhoneItem, null);
        }

        public void navigateToSignMailButton()
        {
            _buttonSignMail_Click(SignMailItem, null);
        }

        public void navigateToPersonalButton()
        {
            _buttonPersonal_Click(PersonalItem, null);
        }

        public void navigateToChangePhotoButton()
        {
            _buttonPersonal_Click(PersonalItem, null);
            // The personal panel is shown first, then the picture command runs on the same view
            // model that panel is bound to.
            _userAccountSettings.ProfilePicture.ChangePictureCommand.Execute(null);
        }

        internal void NavigateToCallsButton()
        {
            _buttonCalls_Click(CallOptionsItem, null);
        }

        private void _buttonGeneral_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilding the panel is cheap because it wraps the shared generalSettings, so
            // nothing entered earlier is lost.
            SelectButton(sender as ListBoxItem);

            _settingsPanel.Child = new GeneralSettingsPanel(generalSettings);
        }

        private void _buttonPersonal_Click(object sender, RoutedEventArgs e)
        {
            SelectButton(sender as ListBoxItem);

            _settingsPanel.Child = new UserAccountSettingsPanel(_userAccountSettings);
        }

        private void _buttonSignMail_Click(object sender, RoutedEventArgs e)
        {
            SelectButton(sender as ListBoxItem);

            _settingsPanel.Child = new SignMailSettingsPanel()
            {
                DataContext = _signMailSettings
            };
        }

        private void _buttonDevice_Click(object sender, RoutedEventArgs e)
        {
            SelectButton(sender as ListBoxItem);

            _settingsPanel.Child = new DeviceSettingsPanel(_deviceSettings);
        }

        private void _buttonLocation_Click(object sender, RoutedEventArgs e)
        {
            // Don't allow this in myPhone mode
            if (EnabledUserSettingsVM.Instance.UserInterfaceMode != InterfaceMode.MyPhoneApp)
            {
                // This check refuses only MyPhoneApp mode. When it passes, the shared panel is
                // shown and SetFocusAddress is given this window.
                SelectButton(sender as ListBoxItem);
                _settingsPanel.Child = _locationSettingsPanel;
                _locationSettingsPanel.SetFocusAddress(this);
            }
            else
            {
                // The panel and the selection stay unchanged; only a localized restriction error
                // is shown.
                string str = Localize.GetString(LocalizationNames.kMyPhoneRestricted);
                NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.kMyPhoneRestrictedNoAccess), str);
            }
        }

        private void _buttonNetwork_Click(object sender, RoutedEventArgs e)
        {
            SelectButton(sender as ListBoxItem);

            _settingsPanel.Child = new NetworkSettingsPanel(_networkSettings);
        }

        private void _buttonCalls_Click(object sender, RoutedEventArgs e)
        {
            SelectButton(sender as ListBoxItem);

            _settingsPanel.Child = new CallOptionsSettingPanel()
            {
                DataContext = _callOptionsSettings
            };
        }

        private void PhonebookSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            SelectButton(sender as ListBoxItem);

            _settingsPanel.Child = new PhonebookSettingsPanel()
            {
                DataContext = phonebookSettings.Content
            };
        }

        private void _buttonMyPhone_Click(object sender, RoutedEventArgs e)
        {
            SelectButton(sender as ListBoxItem);

            // Users already in a myPhone group get the group panel, refreshed from current account
            // info and ring group items on every visit; everyone else gets the create-group panel.
            if (CoreServicesModel.IsUserAccountInMyPhoneGroup())
            {
                _settingsPanel.Child = _myPhoneGroupSettingsPanel;
                _myPhoneGroupSettingsPanel.updateMyPhoneGroupListItems(CoreServicesModel.UserAccountInfo, CoreServicesModel.RingGroupItemsGet());
            }
            else
            {
                _settingsPanel.Child = _myPhoneCreateGroupSettingsPanel;
            }
        }

        private void _buttonSupport_Click(object sender, RoutedEventArgs e)
        {
            SelectButton(sender as ListBoxItem);

            _settingsPanel.Child = _helpSettingsPanel;
        }

        /// <summary>
        /// Unselect all buttons and make "button" be the only one that is selected.
        /// </summary>
        private void SelectButton(ListBoxItem selectedButton)
        {
            // Telemetry is recorded only when the selection actually changes and the item's
            // content is a ButtonContentUC. Clicking the current item again is not counted, and
            // neither is the initial General view, because SelectedItem is already GeneralItem by
            // then.
            if (NavigationList.SelectedItem != selectedButton)
            {
                if (selectedButton.Content is ButtonContentUC)
                {
                    var buttonContent = selectedButton.Content as ButtonContentUC;
                    Managers.TelemetryManager.Instance.SettingsTabUsage(buttonContent.Text);
                }
            }
            NavigationList.SelectedItem = selectedButton;
        }

        /// <summary>
        /// Every view model is saved in a fixed order, and a failure does not stop the later saves.
        /// Each failure replaces the shown panel, so the last failing category is the one left
        /// visible. For example, if account and network both fail, the network panel remains. The
        /// result of generalSettings.Save is not checked.
        /// </summary>
        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            _saveError = false;

            generalSettings.Save();

            if (_userAccountSettings.Save() == false)
            {
                _saveError = true;
                SelectButton(PersonalItem);
                _settingsPanel.Child = new UserAccountSettingsPanel(_userAccountSettings);
            }

            if (_deviceSettings.Save() == false)
            {
                _saveError = true;
                SelectButton(DeviceItem);
                _settingsPanel.Child = new DeviceSettingsPanel(_deviceSettings);
            }

            if (locationSettings.Save() == false)
            {
                _saveError = true;
                SelectButton(LocationItem);
                _settingsPanel.Child = _locationSettingsPanel;
            }

            if (_networkSettings.Save() == false)
            {
                _saveError = true;
                SelectButton(NetworkItem);
                _settingsPanel.Child = new NetworkSettingsPanel(_networkSettings);
            }

            // The only awaited save; the later saves and the close run after it completes.
            if (await _signMailSettings.Save() == false)
            {
                _saveError = true;
                SelectButton(SignMailItem);
                _settingsPanel.Child = new SignMailSettingsPanel()
                {
                    DataContext = _signMailSettings
                };
            }

            if (_callOptionsSettings.Save() == false)
            {
                _saveError = true;
                SelectButton(CallOptionsItem);
                _settingsPanel.Child = new CallOptionsSettingPanel()
                {
                    DataContext = _callOptionsSettings
                };
            }

            // The phonebook view model is saved only when IsInitialized reports true; otherwise it
            // is skipped.
            if (phonebookSettings.IsInitialized == true)
            {
                if (phonebookSettings.Content.Save() == false)
                {
                    _saveError = true;
                    SelectButton(PhonebookItem);
                    _settingsPanel.Child = new PhonebookSettingsPanel()
                    {
                        DataContext = phonebookSettings.Content
                    };
                }
            }

            if (_saveError == false)
            {
                // Flush the properties now so close the window faster, so the appearance is more responsive
                PropertyManager.FlushProperties();
                // Reached only when no save reported false in this pass, because _saveError is
                // reset at the start.
                Close();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without calling any Save, so edits held in the view models are not applied.
            Close();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Item visibility is set from the current modes before General is selected, so the
            // window does not open on an item that should be hidden.
            UpdateSettingsButtons();
            NavigationList.SelectedItem = GeneralItem;
            // Passing null is fine because the handler ignores its event args; SelectButton sees
            // GeneralItem already selected and records no telemetry.
            _buttonGeneral_Click(GeneralItem, null);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Each of the seven view models is disposed. phonebookSettings is not disposed here.
            generalSettings.Dispose();
            _userAccountSettings.Dispose();
            _signMailSettings.Dispose();
            _callOptionsSettings.Dispose();
            _networkSettings.Dispose();
            _deviceSettings.Dispose();
            locationSettings.Dispose();

            // Detaching from the static events stops handlers from running for a closed window and
            // releases the references those events hold to it.
            ConferenceManager.IsCoreConnectedChanged -= OnIsCoreConnectedChanged;

            CoreServicesModel.AnnounceEmergencyAddressReceived -= CoreServicesModel_AnnounceEmergencyAddressReceived;
            CoreServicesModel.AnnounceEmergencyAddressProvisioningStatusReceived -= CoreServicesModel_AnnounceEmergencyAddressProvisioningStatusReceived;
            CoreServicesModel.AnnounceMyPhoneDisplayModeChanged -= CoreServicesModel_AnnounceMyPhoneDisplayModeChanged;
            EnabledUserSettingsVM.Instance.UserInterfaceModeChanged -= OnUserInterfaceModeChanged;

            // Tells the navigation layer the window is gone, after all cleanup is done.
            NavigationPresenter.OnSettingsWindowClosed();
        }

        internal void UpdateAccountSettingsVM()
        {
            // Updates the shared account view model in place, so any UserAccountSettingsPanel
            // showing it stays bound to the same instance.
            _userAccountSettings.UpdateSettings();
        }
    }
}
