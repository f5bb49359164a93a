/*
 * Acts as the view model behind the main window. It builds the navigation panels around one shared
 * camera preview panel, exposes them and the user, audio and video models for binding, and tracks
 * which panel is selected. It also derives an error banner, its tooltip and the window title. The
 * constructor subscribes to static network, call, settings and property events, and Dispose
 * removes those same handlers before disposing the child models. Other windows move between panels
 * by calling its internal methods, which select a panel and then set or clear that panel's details
 * view.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Windows.Input;
using Common.ViewModels;

using gardaLia.Dialogs;
using gardaLia.DataModels;
using gardaLia.Managers;
using gardaLia.Views.Localization;
using gardaLia.Engine;
using gardaLia.ViewModels.MainWindow;
using gardaLia.ViewModels.Phonebook;
using gardaLia.ViewModels.VideoCenter;
using gardaLia.Logic;
using gardaLia.Logic.CallInformation;
using gardaLia.ViewModels.DebugVM;
using gardaLia.ViewModels.Settings;
using gardaLia.Trace;
using System.Windows;
using Common;
using System.Runtime.CompilerServices;

namespace gardaLia.ViewModels
{
    /// <summary>
    /// Keeps one instance of each panel for its lifetime. Adding or removing panels from Panels
    /// only changes the navigation list; the objects themselves are never rebuilt.
    /// </summary>
    public class MainWindowVM : ViewModelBase
    {
        #region Private Fields

        private UserVM _user;
        private AudioVM _audio;
        private VideoVM _video;
        private HomePanelVM _homePanel;
        private CallHistoryPanelVM _callHistoryPanel;
        private SignMailPanelVM _signMailPanel;
        private PhoneBookPanelVM _phonebookPanel;
        private VideoCenterPanelVM _videoCenterPanel;
        /// <summary>
        /// Usually one of the panel fields below. In the interpreter interface modes it holds a
        /// panel built on the spot, which is not in Panels.
        /// </summary>
        private PanelVM _selectedPanel;
        private MyCameraPanelVM _myCameraPanel;
        private ChangeProfilePhotoVM _profilePhoto;
        private bool _isInMyPhoneGroup;
        private bool _isInDebugMode;
        /// <summary>
        /// Holds Home, Call History, Sign Mail, Phonebook and Video Center in that order. The Sign
        /// Mail and Video Center entries are present only while video messages are enabled.
        /// </summary>
        private ViewModelCollection<PanelVM> _panels;
        /// <summary>
        /// A null value means there is no error to show. Network loss is checked first, so it wins
        /// over blocked incoming calls.
        /// </summary>
        private MainWindowErrorStates? _errorState;
        private bool _displayPhoneNumber;
        private string _windowTitle;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Every panel receives the same MyCameraPanel, so it has to be created before them. Panels
        /// must exist before SetupPanels and before the mode handler runs, because both read or
        /// select them.
        /// </summary>
        public MainWindowVM(string userName)
        {
            LoggedInUser = userName;

            // XAML files are parsed during handling of this constructor and
            // need to have access to the member variables. Therefore, create
            // and assign all the necessary pieces before any of the XAML code
            // has a chance to follow up on the Binding that gets established.
            if (App.Current != null)
                User = App.Current.AppVM.User;

            Audio = new AudioVM();
            Video = new VideoVM();
            MyCameraPanel = new MyCameraPanelVM();
            HomePanel = new HomePanelVM(MyCameraPanel);
            CallHistoryPanel = new CallHistoryPanelVM(MyCameraPanel) { AllowHistoryDeletion = true };
            SignMailPanel = new SignMailPanelVM(MyCameraPanel) { AutomationID = "NavSignmail" };
            PhonebookPanel = new PhoneBookPanelVM(MyCameraPanel);
            VideoCenterPanel = new VideoCenterPanelVM(MyCameraPanel);

            // Setup panels
            SetupPanels();

            // Setup commands
            ShowTestWindowCmd = new ShowTestWindowCommand();
            ShowQASettingsCmd = new ShowQASettingsCommand();
            ShowDebugWindowCmd = new RelayCommand(ShowDebugWindow);
            ShowPropertyEditorCmd = new RelayCommand(ShowRuntimePropertyEditor);
            SettingsCommand = new SettingsCommand();
            LogoutCommand = new SignOutCommand();
            HeartbeatCommand = new RequestHeartbeatCommand();

            // Setup Events
            ConferenceManager.NetworkConnectionStateChanged += NetworkConnectionStateChanged;
            // Each handler added here is removed again in Dispose. The sources are static or
            // singletons, so a handler left attached would keep this instance alive and keep it
            // reacting after the window is gone.
            RejectIncomingCallsLogic.RejectAllIncomingCallsChanged += OnRejectAllIncomingCallsChanged;
            CallServicesModel.AnnounceCallTerminated += CallServicesModel_AnnounceCallTerminated;
            Call.CallConnecting += OnConferencing;
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
            EnabledUserSettingsVM.Instance.VideoMessageEnabledChanged += OnVideoMessageEnabledChanged;
            EnabledUserSettingsVM.Instance.UserInterfaceModeChanged += OnUserInterfaceModeChanged;
            ConferenceManager.ServiceOutageMessageTextChanged += OnServiceOutageMessageTextChanged;
            PropertyManager.SecureCallMode.PropertyChanged += OnSecureCallModeChanged;

            // Set up user settings
            UserSettings = EnabledUserSettingsVM.Instance;

            // Read once at construction. Later changes to PropertyManager.IsDebugMode do not
            // update this flag.
            IsInDebugMode = PropertyManager.IsDebugMode;

            // Sets the initial banner and phone number visibility, because the network and
            // call-blocking events only report later changes.
            UpdateErrorState();
            // Applies the mode that is already stored, since UserInterfaceModeChanged fires only
            // on a later change. This may replace the Home selection that SetupPanels made.
            OnUserInterfaceModeChanged(PropertyManager.UserInterfaceMode.Value);

            string productName = Localize.GetString(LocalizationNames.ProductName);
            string compilation = Localize.GetString(LocalizationNames.UMDOrAgent);

            // In debug mode the title also shows the core service URL. In both branches the fields
            // are separated by the double spaces in the format strings.
            if (PropertyManager.IsDebugMode)
            {
                string urlPrefix = Localize.GetString(LocalizationNames.CoreUrl);

                WindowTitle = String.Format("{0}  -  {1}:  {2}  {3}:  {4}",
                    productName,
                    compilation,
                    UpdateModel.CurrentVersion,
                    urlPrefix,
                    CoreServicesModel.CoreURL);
            }
            else
            {
                WindowTitle = String.Format("{0}  -  {1}:  {2}",
                    productName,
                    compilation,
                    UpdateModel.CurrentVersion);
            }
        }

        /// <summary>
        /// Builds the whole collection before assigning it, so Panels raises one change
        /// notification instead of one per panel.
        /// </summary>
        private void SetupPanels()
        {
            
            var panels = new ViewModelCollection<PanelVM>();
            panels.Add(HomePanel);
            panels.Add(CallHistoryPanel);
            panels.Add(SignMailPanel);
            panels.Add(PhonebookPanel);
            panels.Add(VideoCenterPanel);
            Panels = panels;
            // When video messages are off at startup, both message panels are dropped.
            // OnVideoMessageEnabledChanged puts them back if the setting is turned on later.
            if (!EnabledUserSettingsVM.Instance.VideoMessageEnabled)
            {
                Panels.Remove(SignMailPanel);
                Panels.Remove(VideoCenterPanel);
            }

            // Writes the field directly instead of the SelectedPanel setter, so the default
            // selection sends no tab telemetry and raises no change notification.
            _selectedPanel = HomePanel;
            // Home starts out showing the camera preview as its details view, which is also the
            // view that ClearDetailsPanel restores.
            SelectedPanel.DetailsPanel = MyCameraPanel;
        }

        #endregion

        #region Public Commands

        public ICommand ShowTestWindowCmd { get; private set; }
        public ICommand ShowQASettingsCmd { get; private set; }
        public ICommand ShowDebugWindowCmd { get; private set; }
        public ICommand ShowPropertyEditorCmd { get; private set; }
        public SettingsCommand SettingsCommand { get; private set; }
        public ICommand LogoutCommand { get; private set; }
        public ICommand HeartbeatCommand { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only replaces the stored user name; the title and the panels are left as they are.
        /// </summary>
        public void MyPhoneUserChange(String userName) {
            LoggedInUser = userName;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Declared async void so it can be used both as an event handler and from the constructor.
        /// When the mode is unsupported, the code after the await can run after the caller has
        /// already returned, and the switch still runs once the error handling completes.
        /// </summary>
        private async void OnUserInterfaceModeChanged(InterfaceMode interfaceMode)
        {
            if (MainWindowPresenter.IsInterfaceModeSupported == false)
            {
                await MainWindowPresenter.HandleInterfaceModeError();
            }

            switch (interfaceMode)
            {
                // Both interpreter modes apply the interpreter core settings and show a new
                // interpreter panel. That panel is not added to Panels, so no navigation entry
                // matches it.
                case InterfaceMode.InterpreterMedical:
                case InterfaceMode.InterpreterVRS:

                    CoreService.ApplyInterpreterSettings();
                    SelectedPanel = new InterpreterPanelVM(null);
                    break;
                // All other modes go back to the Home panel.
                default:
                    SelectedPanel = HomePanel;
                    break;
            }
        }

        /// <summary>
        /// Ignores the text it is given. The notification makes bindings read
        /// ServiceOutageMessageText again, and that property reads ConferenceManager.
        /// </summary>
        private void OnServiceOutageMessageTextChanged(string text)
        {
            OnPropertyChanged("ServiceOutageMessageText");
        }

        /// <summary>
        /// When a call starts connecting, the profile photo window is closed if it is open.
        /// </summary>
        private void OnConferencing(Call call)
        {
            if (NavigationPresenter.IsProfilePhotoWindowShowing)
            {
                NavigationPresenter.CloseProfilePhotoWindow();
            }
        }

        /// <summary>
        /// Clears the dial string on the thread that raised the event. Only the window activation
        /// is queued to the UI dispatcher.
        /// </summary>
        private void CallServicesModel_AnnounceCallTerminated()
        {
            // Clear the dial string when the calling is completing.
            ClearDialString();

            // Use BeginInvoke instead of Invoke to avoid unavoidable lag. Delegates may fire on either the UI or the message queue threads.
            App.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                    {
                        // Checked inside the queued action because the window could be hidden
                        // between the event and the moment the action runs.
                        if (MainWindowPresenter.Shown)
                        {
                            MainWindowPresenter.MainWindow.BringToFrontAfterCall();
                            MainWindowPresenter.MainWindow.Focus();
                        }
                    }
                )
            );
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Set by the constructor and by MyPhoneUserChange.
        /// </summary>
        private string LoggedInUser { get; set; }

        public UserVM User
        {
            get
            {
                return _user;
            }
            set
            {
                if (_user != value)
                {
                    _user = value;
                    OnPropertyChanged("User");
                }
            }
        }

        public AudioVM Audio
        {
            get
            {
                return _audio;
            }
            set
            {
                if (_audio != value)
                {
                    _audio = value;
                    OnPropertyChanged("Audio");
                }
            }
        }

        public VideoVM Video
        {
            get
            {
                return _video;
            }
            set
            {
                if (_video != value)
                {
                    _video = value;
                    OnPropertyChanged("Video");
                }
            }
        }

        public EnabledUserSettingsVM UserSettings { get; private set; }

        public HomePanelVM HomePanel
        {
            get
            {
                return _homePanel;
            }
            set
            {
                if (_homePanel != value)
                {
                    _homePanel = value;
                    OnPropertyChanged("HomePanel");
                }
            }
        }

        public CallHistoryPanelVM CallHistoryPanel
        {
            get
            {
                return _callHistoryPanel;
            }
            set
            {
                if (_callHistoryPanel != value)
                {
                    _callHistoryPanel = value;
                    OnPropertyChanged("CallHistoryPanel");
                }
            }
        }

        public SignMailPanelVM SignMailPanel
        {
            get
            {
                return _signMailPanel;
            }
            set
            {
                if (_signMailPanel != value)
                {
                    _signMailPanel = value;
                    OnPropertyChanged("SignMailPanel");
                }
            }
        }

        public PhoneBookPanelVM PhonebookPanel
        {
            get
            {
                return _phonebookPanel;
            }
            set
            {
                if (_phonebookPanel != value)
                {
                    _phonebookPanel = value;
                    OnPropertyChanged("PhonebookPanel");
                }
            }
        }

        public VideoCenterPanelVM VideoCenterPanel
        {
            get
            {
                return _videoCenterPanel;
            }
            set
            {
                if (_videoCenterPanel != value)
                {
                    _videoCenterPanel = value;
                    OnPropertyChanged("VideoCenterPanel");
                }
            }
        }

        /// <summary>
        /// Telemetry and the change notification fire only when the value actually changes, so
        /// selecting the current panel again records nothing.
        /// </summary>
        public PanelVM SelectedPanel
        {
            get
            {
                return _selectedPanel;
            }
            set
            {
                if (_selectedPanel != value)
                {
                    _selectedPanel = value;

                    // Check if _selectedPanel is null because this
                    // set function is called in this code even if
                    // _selectedPanel is null (when the panel setter
                    // function is invoked)
                    if (_selectedPanel != null)
                        TelemetryManager.Instance.MainTabSelected(_selectedPanel.DisplayText);

                    OnPropertyChanged("SelectedPanel");
                }
            }
        }

        public MyCameraPanelVM MyCameraPanel
        {
            get
            {
                return _myCameraPanel;
            }
            set
            {
                if (_myCameraPanel != value)
                {
                    _myCameraPanel = value;
                    OnPropertyChanged("MyCameraPanel");
                }
            }
        }

        public ChangeProfilePhotoVM ProfilePhoto
        {
            get
            {
                return _profilePhoto;
            }
            set
            {
                if (_profilePhoto != value)
                {
                    _profilePhoto = value;
                    OnPropertyChanged("ProfilePhoto");
                }
            }
        }

        /// <summary>
        /// Set by UpdateUser from the account's ring group name.
        /// </summary>
        public bool IsInMyPhoneGroup
        {
            get
            {
                return _isInMyPhoneGroup;
            }
            set
            {
                if (_isInMyPhoneGroup != value)
                {
                    _isInMyPhoneGroup = value;
                    OnPropertyChanged("IsInMyPhoneGroup");
                }
            }
        }

        public bool IsInDebugMode
        {
            get
            {
                return _isInDebugMode;
            }
            set
            {
                if(_isInDebugMode != value)
                {
                    _isInDebugMode = value;
                    OnPropertyChanged("IsInDebugMode");
                }
            }
        }

        public ViewModelCollection<PanelVM> Panels
        {
            get
            {
                return _panels;
            }
            set
            {
                if (_panels != value)
                {
                    _panels = value;
                    OnPropertyChanged("Panels");
                }
            }
        }

        /// <summary>
        /// A change also raises notifications for ErrorText and ErrorToolTip, because both are
        /// computed from this value and have no setters of their own.
        /// </summary>
        public MainWindowErrorStates? ErrorState
        {
            get
            {
                return _errorState;
            }
            set
            {
                if (_errorState != value)
                {
                    _errorState = value;
                    OnPropertyChanged("ErrorState");
                    OnPropertyChanged("ErrorText");
                    OnPropertyChanged("ErrorToolTip");
                }
            }
        }

        /// <summary>
        /// Returns null when there is no error, which bindings can use to hide the banner.
        /// </summary>
        public string ErrorText
        {
            get
            {
                if (ErrorState == MainWindowErrorStates.AllIncomingCallsAreBlocked)
                    return Localize.GetString(LocalizationNames.BlockAllIncomingCalls);
                else if (ErrorState == MainWindowErrorStates.NoNetworkConnection)
                    return Localize.GetString(LocalizationNames.NoNetworkConnection);

                return null;
            }
        }

        /// <summary>
        /// Only the blocked-calls state has a tooltip. For NoNetworkConnection and for no error it
        /// returns null.
        /// </summary>
        public string ErrorToolTip
        {
            get
            {
                if (ErrorState == MainWindowErrorStates.AllIncomingCallsAreBlocked)
                    return Localize.GetString(LocalizationNames.BlockAllIncomingCallsToolTip);

                return null;
            }
        }

        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
            set
            {
                if (_windowTitle != value)
                {
                    _windowTitle = value;
                    OnPropertyChanged("WindowTitle");
                }
            }
        }

        /// <summary>
        /// Follows ConferenceManager.IsNetworkConnected. This is a different source from the
        /// network check that decides ErrorState.
        /// </summary>
        public bool DisplayPhoneNumber
        {
            get
            {
                return _displayPhoneNumber;
            }
            set
            {
                if (_displayPhoneNumber != value)
                {
                    _displayPhoneNumber = value;
                    OnPropertyChanged("DisplayPhoneNumber");
                }
            }
        }

        /// <summary>
        /// Has no backing field. Changes reach bindings through OnServiceOutageMessageTextChanged.
        /// </summary>
        public string ServiceOutageMessageText
        {
            get { return ConferenceManager.ServiceOutageMessageText; }
        }

        #endregion

        #region Private Event Handlers

        /// <summary>
        /// This handler and the two network handlers below all recompute the same derived state.
        /// Each one ignores its event arguments and reads the current values again.
        /// </summary>
        private void OnRejectAllIncomingCallsChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateErrorState();
        }

        /// <summary>
        /// In agent mode secure call mode is pinned to UseAbsolutely. Any other value is
        /// overwritten both in the property store and in ConferenceManager. If writing Value raises
        /// PropertyChanged again, the handler is entered once more, finds UseAbsolutely, and does
        /// nothing.
        /// </summary>
        private void OnSecureCallModeChanged(object sender, PropertyChangedEventArgs e)
        {
            // In agent mode, we do not allow the secure call mode to be changed
            if (EnabledUserSettingsVM.Instance.IsAgentInterfaceMode && 
                PropertyManager.SecureCallMode.Value != SecureCallMode.UseAbsolutely)
            {
                PropertyManager.SecureCallMode.Value = SecureCallMode.UseAbsolutely;
                ConferenceManager.SetSecureCallMode(SecureCallMode.UseAbsolutely);
            }
        }

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            UpdateErrorState();
        }

        private void NetworkConnectionStateChanged(bool isConnected)
        {
            UpdateErrorState();
        }

        /// <summary>
        /// Priority order: no network interface first, then all incoming calls blocked, then no
        /// error. For example, if the network is down while calls are blocked, the banner shows
        /// only the network message.
        /// </summary>
        private void UpdateErrorState()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                ErrorState = MainWindowErrorStates.NoNetworkConnection;
            else if (RejectIncomingCallsLogic.RejectAllIncomingCalls)
                ErrorState = MainWindowErrorStates.AllIncomingCallsAreBlocked;
            else
                ErrorState = null;

            DisplayPhoneNumber = ConferenceManager.IsNetworkConnected;
        }

        /// <summary>
        /// Each change is guarded by Contains, so a repeated notification with the same value never
        /// adds a panel twice or removes one that is missing.
        /// </summary>
        private void OnVideoMessageEnabledChanged(bool value)
        {
            // Resets the selection to Home first if it is one of the two message panels.
            if (value)
            {
                // Deselect the Sign Mail and/or Video Center panel if it is the current, because we want to
                // show the correct element as selected in the left side navigation pane.
                if (SelectedPanel == SignMailPanel || SelectedPanel == VideoCenterPanel)
                {
                    SelectedPanel = HomePanel;
                }

                if (!Panels.Contains(SignMailPanel))
                {
                    // Index 2 puts Sign Mail back after Home and Call History, matching
                    // SetupPanels. For example, [Home, CallHistory, Phonebook] becomes [Home,
                    // CallHistory, SignMail, Phonebook], and Video Center is then added at the
                    // end.
                    Panels.Insert(2, SignMailPanel);
                }

                if (!Panels.Contains(VideoCenterPanel))
                {
                    Panels.Add(VideoCenterPanel);
                }
            }
            else
            {
                if (Panels.Contains(SignMailPanel))
                {
                    // Clears the panel's own IsSelected flag before removing it, so the panel does
                    // not stay marked as selected while it is out of the list.
                    SignMailPanel.IsSelected = false;
                    Panels.Remove(SignMailPanel);
                }

                if (Panels.Contains(VideoCenterPanel))
                {
                    VideoCenterPanel.IsSelected = false;
                    Panels.Remove(VideoCenterPanel);
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// IsInMyPhoneGroup is true only when the ring group name has at least one character that
        /// is not whitespace.
        /// </summary>
        public void UpdateUser(UserAccountInfo userAccountInfo)
        {
            ProfilePhoto = new ChangeProfilePhotoVM(ContactPhotoManager.Instance.GetPhoto(userAccountInfo));
            IsInMyPhoneGroup = string.IsNullOrWhiteSpace(userAccountInfo.RingGroupName) == false;
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Removes the same handlers the constructor added. Removing a newly built delegate for the
        /// same instance method detaches the one that was subscribed earlier.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            ConferenceManager.NetworkConnectionStateChanged -= new Action<bool>(NetworkConnectionStateChanged);
            RejectIncomingCallsLogic.RejectAllIncomingCallsChanged -= new PropertyChangedEventHandler(OnRejectAllIncomingCallsChanged);
            CallServicesModel.AnnounceCallTerminated -= CallServicesModel_AnnounceCallTerminated;
            Call.CallConnecting -= OnConferencing;
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
            EnabledUserSettingsVM.Instance.VideoMessageEnabledChanged -= OnVideoMessageEnabledChanged;
            EnabledUserSettingsVM.Instance.UserInterfaceModeChanged -= OnUserInterfaceModeChanged;
            ConferenceManager.ServiceOutageMessageTextChanged -= OnServiceOutageMessageTextChanged;
            PropertyManager.SecureCallMode.PropertyChanged -= OnSecureCallModeChanged;

            // Each child model is disposed and then set to null through its setter, so bindings
            // are notified and later null-checking code, such as ClearDialString and
            // HasSpeedDialResults, sees that the model is gone.
            Audio.Dispose();
            Audio = null;

            Video.Dispose();
            Video = null;

            HomePanel.Dispose();
            HomePanel = null;

            CallHistoryPanel.Dispose();
            CallHistoryPanel = null;

            SignMailPanel.Dispose();
            SignMailPanel = null;

            PhonebookPanel.Dispose();
            PhonebookPanel = null;

            VideoCenterPanel.Dispose();
            VideoCenterPanel = null;

            MyCameraPanel.Dispose();
            MyCameraPanel = null;

            SettingsCommand.Dispose();

            // Empties the navigation list after the panels inside it have been disposed.
            Panels.Clear();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Selects the Call History panel before asking it to show its selected item.
        /// </summary>
        internal void ShowCallHistory()
        {
            SelectedPanel = CallHistoryPanel;
            CallHistoryPanel.ShowSelectedItem();
        }

        /// <summary>
        /// This overload and the two that follow share one sequence. They reset the list filter to
        /// AllCalls, select the Call History panel, then apply the given filter, so a list filter
        /// chosen earlier does not stay in place.
        /// </summary>
        internal void ApplyCallHistoryFilter(string filter)
        {
            CallHistoryPanel.SelectedListFilter = CallHistoryPanel.AllCalls;
            SelectedPanel = CallHistoryPanel;
            CallHistoryPanel.ApplyFilter(filter);
        }

        internal void ApplyCallHistoryFilter(PhonebookContactVM contact)
        {
            CallHistoryPanel.SelectedListFilter = CallHistoryPanel.AllCalls;
            SelectedPanel = CallHistoryPanel;
            CallHistoryPanel.ApplyFilter(contact);
        }

        internal void ApplyCallHistoryFilter(CallListItemVM callListItem)
        {
            CallHistoryPanel.SelectedListFilter = CallHistoryPanel.AllCalls;
            SelectedPanel = CallHistoryPanel;
            CallHistoryPanel.ApplyFilter(callListItem);
        }

        /// <summary>
        /// Closes and removes every existing trace listener, then installs one new listener that
        /// feeds the new window. Opening a second debug window therefore closes the first window's
        /// listener.
        /// </summary>
        private void ShowDebugWindow(object obj)
        {
            foreach (TraceListener listener in System.Diagnostics.Trace.Listeners)
            {
                listener.Close();
            }

            System.Diagnostics.Trace.Listeners.Clear();

            var traceListener = new CustomTraceListener();
            System.Diagnostics.Trace.Listeners.Add(traceListener);
            new TraceWindow { DataContext = new TraceWindowVM(traceListener) }.Show();
        }

        internal void CallFirstSpeedDialItem()
        {
            HomePanel.CallFirstSpeedDialItem();
        }

        /// <summary>
        /// Puts the camera preview back as the details view of whichever panel is currently
        /// selected.
        /// </summary>
        internal void ClearDetailsPanel()
        {
            SelectedPanel.DetailsPanel = MyCameraPanel;
        }

        /// <summary>
        /// This method and the two that follow share one sequence. With an item, they switch to
        /// Phonebook, replace its details view and highlight the item. A null argument only resets
        /// the details view of the current panel.
        /// </summary>
        internal void ShowBlockedContactDetails(BlockListItemVM item)
        {
            if (item != null)
            {
                SelectedPanel = PhonebookPanel;
                PhonebookPanel.DetailsPanel = new BlockedContactDetailsPanelVM(item);
                PhonebookPanel.SelectBlockedItem(item);
            }
            else
            {
                ClearDetailsPanel();
            }
        }

        internal void ShowContactDetails(ContactVM contact)
        {
            if (contact != null)
            {
                SelectedPanel = PhonebookPanel;
                PhonebookPanel.DetailsPanel = new ContactDetailsVM(contact);
                PhonebookPanel.SelectContactsItem(contact);
            }
            else
            {
                ClearDetailsPanel();
            }
        }

        internal void ShowFavoriteDetails(FavoriteVM favorite)
        {
            if (favorite != null)
            {
                SelectedPanel = PhonebookPanel;
                // A favorite is shown through its representative contact, in the same contact
                // details view that ShowContactDetails uses.
                PhonebookPanel.DetailsPanel = new ContactDetailsVM(favorite.ContactRepresentative);
                PhonebookPanel.SelectFavoriteItem(favorite);
            }
            else
            {
                ClearDetailsPanel();
            }
        }

        /// <summary>
        /// Does not change the selected panel; only the Phonebook details view is replaced.
        /// </summary>
        internal void EditContact(CallListItem item)
        {
            if (item != null)
            {
                // Blocked entries get the blocked-contact editor and stop here, without looking
                // them up in the contact list.
                if (item.Type == CallListType.BlockedVP)
                {
                    PhonebookPanel.DetailsPanel = new EditBlockedContactDetailsPanelVM(item, PhonebookPanel);
                    return;
                }

                // The lookup result is cast with as. If it is not a PhonebookContactVM, the method
                // leaves the details view unchanged.
                PhonebookContactVM phonebookContactVM = CallListManager.Instance.ContactList.GetCallListItem(item) as PhonebookContactVM;

                if (phonebookContactVM != null)
                    PhonebookPanel.DetailsPanel = new EditContactDetailsPanelVM(phonebookContactVM, PhonebookPanel);
            }
            else
            {
                ClearDetailsPanel();
            }
        }

        internal void ClearDialString()
        {
            // HomePanel is null after Dispose, so a call-ended event that arrives late does
            // nothing.
            if (HomePanel != null)
                HomePanel.ClearDialString();
        }

        /// <summary>
        /// A null item does nothing. Otherwise it subscribes for the URL reply and then requests
        /// it, so the handler is in place before any reply can arrive.
        /// </summary>
        public void ShowVideoCenterViewer(MessageListItem item)
        {
            if (item != null)
            {
                TelemetryManager.Instance.VideoCenterUsage("Playing", item.ItemId.ToString());
                MessageService.MessageURLReceived += OnVideoCenterMessageUrlReceived;
                MessageServicesModel.RetrieveMessageURL(item);
            }
        }

        private void OnVideoCenterMessageUrlReceived(MessageListItem messageListItem, MessageUrl messageUrl)
        {
            // Unsubscribes first so each request opens exactly one player. It then marks the
            // message as viewed and opens the player window at position 0.
            MessageService.MessageURLReceived -= OnVideoCenterMessageUrlReceived;
            MessageService.MarkMessageAsViewed(messageListItem);

            NavigationPresenter.ShowVideoPlayerWindow(messageUrl.Url, 0, messageListItem, messageUrl);
        }

        public bool HasSpeedDialResults
        {
            get
            {
                // Reports false when HomePanel is null, such as after Dispose.
                return HomePanel?.HasSpeedDialResults ?? false;
            }
        }

        /// <summary>
        /// The editor's view model is disposed when its window closes, because nothing else keeps a
        /// reference to it.
        /// </summary>
        public void ShowRuntimePropertyEditor(object d)
        {
            var dumbassVM = new CorePropertyEditorVM();
            var gui = new DebugCorePropertyEditor() { DataContext = dumbassVM };
            gui.Closed += (sender, e) => dumbassVM.Dispose();

            gui.Show();
        }

        #endregion
    }
}
