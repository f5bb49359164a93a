using Common;
using gardaLia.Engine;
using gardaLia.Models;
using gardaLia.ViewModels.Phonebook;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Localization;
using System.Windows.Input;

namespace gardaLia.ViewModels.MainWindow
{
    /// <summary>
    /// The view model for the panel displayed on the home tab page.
    /// </summary>
    public class HomePanelVM : PanelVM
    {
        #region Fields
        FastSearchResultPanelVM _fastSearchPanel;
        DialPadVM _dialPad;
        public FavoriteContactsVM _favorites;
        string _headerText = Localize.GetString(LocalizationNames.Home);
        /// <summary>
        /// "ES" turns on the Spanish features; any other value, including empty, leaves them off.
        /// </summary>
        bool _isSpanishFeaturesEnabled = PropertyManager.SpanishFeatures.Value == "ES";
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the favorites VM.
        /// </summary>
        public FavoriteContactsVM Favorites
        {
            get { return _favorites; }
            set
            {
                if (_favorites != value)
                {
                    _favorites = value;
                    OnPropertyChanged("Favorites");
                }
            }
        }
        /// <summary>
        /// Gets the toggle Language command.
        /// </summary>
        public ICommand ToggleLanguageCmd { get; private set; }
        /// <summary>
        /// Gets the place call command.
        /// </summary>
        public ICommand CallCommand { get; private set; }


        /// <summary>
        /// Gets or sets the <see cref="FastSearchResultPanelVM"/> associated with the dialpad string.
        /// </summary>
        public FastSearchResultPanelVM FastSearchPanel
        {
            get { return _fastSearchPanel; }
            set
            {
                if (_fastSearchPanel != value)
                {
                    _fastSearchPanel = value;
                    OnPropertyChanged("FastSearchPanel");
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="DialPadVM"/>.
        /// </summary>
        public DialPadVM DialPad
        {
            get { return _dialPad; }
            set
            {
                if (_dialPad != value)
                {
                    _dialPad = value;
                    OnPropertyChanged("DialPad");
                }
            }
        }

        /// <summary>
        /// Gets or sets the header for the panel.
        /// </summary>
        public string HeaderText
        {
            get { return _headerText; }
            set
            {
                if (_headerText != value)
                {
                    _headerText = value;
                    OnPropertyChanged("HeaderText");
                }
            }
        }
        /// <summary>
        /// Gets the current language user has selected.
        /// </summary>
        public string RelayLanguage
        {
            get
            {
                return TextUtilities.LanguageLookup(ConferenceManager.RelayLanguagePreference);
            }
        }
        /// <summary>
        /// Gets the tool tip for selecting a relay language.
        /// </summary>
        public string RelayLanguageToolTip
        {
            get
            {
                string _currentLanguage = ConferenceManager.RelayLanguagePreference;
                // Only "English" and "Spanish" get a tooltip; any other preference yields an empty
                // string.
                switch (_currentLanguage)
                {
                    case "English":
                        return Localize.GetString(LocalizationNames.SelectSpanishRelay);
                    case "Spanish":
                        return Localize.GetString(LocalizationNames.SelectEnglishRelay);
                }

                return "";
            }
        }
        
        #endregion


        /// <summary>
        /// Instantiates a new instance of the <see cref="HomePanelVM"/> class.
        /// </summary>
        /// <param name="defaultDetailsPanel">The default panel to display in the details panel.</param>
        public HomePanelVM(DetailsPanelVM defaultDetailsPanel)
            : base(defaultDetailsPanel)
        {
            Icon = Views.Enumerations.IconTypes.HomePhoneNumber;
            DisplayText = Localize.GetString(LocalizationNames.HomeButton);
            AutomationID = "NavHome";

            FastSearchPanel = new FastSearchResultPanelVM();

            DialPad = new DialPadVM() { EnableButtonsAlways = true };
            Favorites = new FavoriteContactsVM();
            DialPad.PropertyChanged += DialPad_PropertyChanged;
            // Called once by hand so the initial dial string is evaluated under the current mode
            // before any mode change event fires.
            OnUserInterfaceModeChanged(EnabledUserSettings.UserInterfaceMode);

            ToggleLanguageCmd = new RelayCommand(ToggleRelayLanguage);
            CallCommand = new RelayCommand(PlaceCall);
            // Static sources hold these handlers, so Dispose must unhook them or this panel stays
            // alive.
            PropertyManager.SpanishFeatures.PropertyChanged += SpanishFeatures_PropertyChanged;
            SpanishFeatures_PropertyChanged(null, null);

            EnabledUserSettings.UserInterfaceModeChanged += OnUserInterfaceModeChanged;
        }

        #region Methods


        /// <summary>
        /// Updates whether spanish features are enabled when the setting changes.
        /// </summary>
        private void SpanishFeatures_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            IsSpanishFeaturesEnabled = PropertyManager.SpanishFeatures.Value == "ES";
        }

        /// <summary>
        /// Update search results when user interface mode changes
        /// </summary>
        private void OnUserInterfaceModeChanged(InterfaceMode interfaceMode)
        {
            UpdateSearchString(DialPad.DialString);
        }

        /// <summary>
        /// Gets any changes to the value of spanish feature.
        /// </summary>
        public bool IsSpanishFeaturesEnabled
        {
            get { return _isSpanishFeaturesEnabled; }
            set
            {
                if (_isSpanishFeaturesEnabled != value)
                {
                    _isSpanishFeaturesEnabled = value;
                    OnPropertyChanged("IsSpanishFeaturesEnabled");
                }
            }
        }

        public EnabledUserSettingsVM EnabledUserSettings => EnabledUserSettingsVM.Instance;

        /// <summary>
        /// Toggles the relay language between English and Spanish.
        /// </summary>
        private void ToggleRelayLanguage(object obj)
        {
            // Anything other than "English", including an unset value, toggles to "English".
            CallServicesModel.RelayLanguagePreference = CallServicesModel.RelayLanguagePreference == "English" ? "Spanish" : "English";
            // The preference is not observable, so both dependent properties are raised by hand.
            OnPropertyChanged("RelayLanguage");
            OnPropertyChanged("RelayLanguageToolTip");
        }

        /// <summary>
        /// Dials the first speed dial contact in the list, if available.
        /// </summary>
        internal void CallFirstSpeedDialItem()
        {
            FastSearchPanel.DialFirstItem();
        }

        /// <summary>
        /// Updates the search string for the fast search panel.
        /// </summary>
        /// <param name="searchString">The latest string typed into the dial string.</param>
        internal void UpdateSearchString(string searchString)
        {
            // Blank input or a mode without a details view hides the results panel instead of
            // searching.
            if (string.IsNullOrWhiteSpace(searchString) || !EnabledUserSettings.InterfaceModeAllowsDetailsView)
            {
                DetailsPanel = null;
                return;
            }

            DetailsPanel = FastSearchPanel;
            FastSearchPanel.UpdateSearchString(searchString);
        }

        /// <summary>
        /// Clears the current dial string.
        /// </summary>
        internal void ClearDialString()
        {
            DialPad.DialString = string.Empty;
        }
       
        public void PlaceCall(object obj)
        {
            
            // A recognised dial code is handled in place of a call; the dial string is cleared
            // either way.
            if (!DialCodes.ProcessDialCode(DialPad.DialString))
            {
                CallServicesModel.StartCall(TextUtilities.FormatDialStringForCore(DialPad.DialString), DialSource.DialPad, "");
            }
            if (DialPad != null)
            {
                DialPad.DialString = string.Empty;
            }
        }
        /// <summary>
        /// Event handler that is registered for DialStringChanged event. Updates the search string when the dial
        /// string changes.
        /// </summary>
        private void DialPad_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ((e.PropertyName == "DialString") && (DialPad != null))
            {
                UpdateSearchString(DialPad.DialString);
            }
        }


        public bool HasSpeedDialResults
        {
            get
            {
                // Stale results from an earlier search are ignored once the dial string is blank.
                if (!string.IsNullOrWhiteSpace(DialPad?.DialString))
                {
                    return FastSearchPanel?.HasSpeedDialResults ?? false;
                }
                return false;
            }
        }

        /// <summary>
        /// Disposes all open resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Unhooked before DialPad is disposed and set to null, so no late DialString change
            // reaches UpdateSearchString.
            DialPad.PropertyChanged -= DialPad_PropertyChanged;
            PropertyManager.SpanishFeatures.PropertyChanged -= SpanishFeatures_PropertyChanged;
            EnabledUserSettings.UserInterfaceModeChanged -= OnUserInterfaceModeChanged;

            DialPad.Dispose();
            DialPad = null;

            if (FastSearchPanel != null)
            {
                FastSearchPanel.Dispose();
                FastSearchPanel = null;
            }
        }
        #endregion
    }
}
