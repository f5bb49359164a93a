/*
 * Edits an existing phonebook contact or creates a new one, holding a name, a company, home, work
 * and mobile dial strings, a favorite flag for each number and, in Selrazo mode, a relay language.
 * The constructor that takes a contact copies its fields and favorite flags in; the other one only
 * sets up commands and defaults. The validation keys are passed to the base class, and the
 * overrides here answer whether each key is valid and what its error text is.
 * OnValidationSucceeded builds a CallListItem from the fields and saves it through the contact
 * list. CurrentFavoriteCount tracks favorite toggles against the favorite limit, and Cancel
 * returns the details panel to the item selected in the phonebook's current list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Common;
using gardaLia.Engine;
using gardaLia.Managers;
using Common.ViewModels;
using gardaLia.ViewModels.Settings;
using gardaLia.ViewModels.Phonebook;
using gardaLia.Views.Localization;
using Localization = gardaLia.Views.Localization;

namespace gardaLia.ViewModels.MainWindow
{
    public class EditContactDetailsPanelVM : DetailsPanelVM
    {
        /// <summary>
        /// Each constant is both the property-change name raised by a setter and a validation key
        /// handled in IsPropertyValid and GetErrorMessage.
        /// </summary>
        private const string CONTACT_NAME = "ContactName";
        private const string COMPANY_NAME = "CompanyName";
        private const string HOME_NUMBER = "HomeNumber";
        private const string WORK_NUMBER = "WorkNumber";
        private const string MOBILE_NUMBER = "MobileNumber";
        /// <summary>
        /// This key and the next are not properties; they name rules that span several fields and
        /// have only validation and message cases.
        /// </summary>
        private const string AT_LEAST_ONE_NUMBER_IS_REQUIRED = "AtLeastOneNumberIsRequired";
        private const string MAX_FAVORITES_NOT_REACHED = "MaxFavoritesNotReached";

        /// <summary>
        /// Handed to the base constructor; any key here without a case below falls through to the
        /// base implementations.
        /// </summary>
        private static readonly IEnumerable<string> ValidatedProperties = new string[]
        {
            MAX_FAVORITES_NOT_REACHED,
            AT_LEAST_ONE_NUMBER_IS_REQUIRED,
            CONTACT_NAME,
            COMPANY_NAME,
            HOME_NUMBER,
            WORK_NUMBER,
            MOBILE_NUMBER
        };
        
        /// <summary>
        /// Starts from the engine's total favorite count and moves by one whenever a favorite flag
        /// actually flips. For example, with 20 favorites saved, marking a new number makes it 21
        /// and unmarking it returns it to 20.
        /// </summary>
        private int CurrentFavoriteCount;

        private PhoneBookPanelVM PhonebookPanel;

        /// <summary>
        /// Sets up the defaults and commands that the contact-taking constructor relies on, since
        /// it chains to this one before copying fields.
        /// </summary>
        public EditContactDetailsPanelVM(PhoneBookPanelVM phonebookPanel) : base(ValidatedProperties)
        {
            string relayOn = Localization.Localize.GetString(LocalizationNames.defaultRelayOn);
            string relayOff = Localization.Localize.GetString(LocalizationNames.defaultRelayOff);
            // Order matters: LanguageTooltip treats the first entry as English and the second as
            // Spanish.
            RelayLanguages = new ViewModelCollection<string>() { relayOn ,relayOff };
            SelectedRelayLanguage = RelayLanguages.First();
            PhonebookPanel = phonebookPanel;

            EnabledSettings = EnabledUserSettingsVM.Instance;
            CancelCommand = new RelayCommand(Cancel);
            ClearHomeCommand = new RelayCommand(obj =>
            {
                HomeNumber = string.Empty;
            });
            ClearWorkCommand = new RelayCommand(obj =>
            {
                WorkNumber = string.Empty;
            });
            ClearMobileCommand = new RelayCommand(obj =>
            {
                MobileNumber = string.Empty;
            });
            FavoriteHomeCommand = new RelayCommand(FavoriteHome);
            FavoriteWorkCommand = new RelayCommand(FavoriteWork);
            FavoriteMobileCommand = new RelayCommand(FavoriteMobile);
            // Read once here. After this, only the favorite setters change it.
            CurrentFavoriteCount = VideoPhoneEngine.Instance.Favorites.FavoriteCount();

            UseSaveTimer = true;
        }

        /// <summary>
        /// Editing path: this runs after the chained constructor, so the commands, relay list and
        /// favorite count snapshot already exist.
        /// </summary>
        public EditContactDetailsPanelVM(PhonebookContactVM contactListItem, PhoneBookPanelVM phonebookPanel)
            : this(phonebookPanel)
        {
            CallListItem = contactListItem;
            ContactName = CallListItem.ContactName;
            CompanyName = CallListItem.CompanyName;
            // The number setters run while every favorite flag is still false, so they cannot
            // change CurrentFavoriteCount here.
            HomeNumber = CallListItem.Model.PhoneNumberGet(PhoneNumberType.Home);
            WorkNumber = CallListItem.Model.PhoneNumberGet(PhoneNumberType.Work);
            MobileNumber = CallListItem.Model.PhoneNumberGet(PhoneNumberType.Mobile);
            // Favorite flags are written to the backing fields, not the setters, because the
            // engine count taken earlier already includes this contact's saved favorites; going
            // through the setters would count them twice. If a type appears more than once, the
            // last entry wins.
            for (int i = 0; i < CallListItem.Model.ContactPhoneNumbers.Count; i++)
            {
                switch (CallListItem.Model.ContactPhoneNumbers[i].Type)
                {
                    case PhoneNumberType.Home:
                        isHomeFavorite = CallListItem.Model.ContactPhoneNumbers[i].IsFavorite;
                        break;
                    case PhoneNumberType.Work:
                        isWorkFavorite = CallListItem.Model.ContactPhoneNumbers[i].IsFavorite;
                        break;
                    case PhoneNumberType.Mobile:
                        isMobileFavorite = CallListItem.Model.ContactPhoneNumbers[i].IsFavorite;
                        break;
                }
            }

            // Only in Selrazo mode does the stored relay language replace the default first entry.
            if (EnabledUserSettingsVM.Instance.UserInterfaceMode == InterfaceMode.Selrazo)
            {
                // If the looked-up value matches neither relay entry, LanguageTooltip falls back
                // to an empty string.
                SelectedRelayLanguage = TextUtilities.LanguageLookup(CallListItem.RelayLanguage);
            }
        }

        public ICommand CancelCommand { get; private set; }
        public ICommand ClearHomeCommand { get; private set; }
        public ICommand ClearWorkCommand { get; private set; }
        public ICommand ClearMobileCommand { get; private set; }
        public RelayCommand FavoriteHomeCommand { get; private set; }
        public RelayCommand FavoriteWorkCommand { get; private set; }
        public RelayCommand FavoriteMobileCommand { get; private set; }

        /// <summary>
        /// Toggling on has no effect while the matching number is blank, because the setter forces
        /// the flag to false.
        /// </summary>
        private void FavoriteHome(object obj)
        {
            IsHomeFavorite = !IsHomeFavorite;
        }

        private void FavoriteWork(object obj)
        {
            IsWorkFavorite = !IsWorkFavorite;
        }

        private void FavoriteMobile(object obj)
        {
            IsMobileFavorite = !IsMobileFavorite;
        }

        private bool isHomeFavorite;
        public bool IsHomeFavorite
        {
            get { return isHomeFavorite; }
            set
            {
                // A favorite is kept only when its number has non-whitespace text; with
                // _homeNumber "  " a request for true becomes false.
                bool newVal = value && !string.IsNullOrWhiteSpace(_homeNumber);
                if (isHomeFavorite != newVal)
                {
                    isHomeFavorite = newVal;
                    // Adjusted only on a real change, so repeated sets of the same value never
                    // drift the count.
                    CurrentFavoriteCount += isHomeFavorite ? 1 : -1;
                    OnPropertyChanged("IsHomeFavorite");
                }
            }
        }

        private bool isWorkFavorite;
        public bool IsWorkFavorite
        {
            get { return isWorkFavorite; }
            set
            {
                bool newVal = value && !string.IsNullOrWhiteSpace(_workNumber);
                if (isWorkFavorite != newVal)
                {
                    isWorkFavorite = newVal;
                    CurrentFavoriteCount += isWorkFavorite ? 1 : -1;
                    OnPropertyChanged("IsWorkFavorite");
                }
            }
        }

        private bool isMobileFavorite;
        public bool IsMobileFavorite
        {
            get { return isMobileFavorite; }
            set
            {
                bool newVal = value && !string.IsNullOrWhiteSpace(_mobileNumber);
                if (isMobileFavorite != newVal)
                {
                    isMobileFavorite = newVal;
                    CurrentFavoriteCount += isMobileFavorite ? 1 : -1;
                    OnPropertyChanged("IsMobileFavorite");
                }
            }
        }

        /// <summary>
        /// Title is derived from this flag, so both change notifications are raised.
        /// </summary>
        public bool IsNewContact
        {
            get { return _isNewContact; }
            set
            {
                if (_isNewContact != value)
                {
                    _isNewContact = value;
                    OnPropertyChanged("IsNewContact");
                    OnPropertyChanged("Title");
                }
            }
        }

        private bool _isNewContact;

        public EnabledUserSettingsVM EnabledSettings
        {
            get { return _enabledSettings; }
            set
            {
                if (_enabledSettings != value)
                {
                    _enabledSettings = value;
                    OnPropertyChanged("EnabledSettings");
                }
            }
        }
        private EnabledUserSettingsVM _enabledSettings;

        /// <summary>
        /// Set only by the editing constructor; a null value makes OnValidationSucceeded build a
        /// new item instead of copying one.
        /// </summary>
        public PhonebookContactVM CallListItem
        {
            get { return _callListItem; }
            private set
            {
                if (_callListItem != value)
                {
                    _callListItem = value;
                    OnPropertyChanged("CallListItem");
                }
            }
        }
        private PhonebookContactVM _callListItem;

        public string ContactName
        {
            get { return _contactName; }
            set
            {
                if (_contactName != value)
                {
                    _contactName = value;
                    OnPropertyChanged(CONTACT_NAME);
                }
            }
        }
        private string _contactName;

        public string CompanyName
        {
            get { return _companyName; }
            set
            {
                if (_companyName != value)
                {
                    _companyName = value;
                    OnPropertyChanged(COMPANY_NAME);
                }
            }
        }
        private string _companyName = string.Empty;

        public string HomeNumber
        {
            get { return _homeNumber; }
            set
            {
                if (_homeNumber != value)
                {
                    _homeNumber = value;
                    OnPropertyChanged(HOME_NUMBER);
                    // Clearing the number, including through ClearHomeCommand, also drops its
                    // favorite flag, which lowers CurrentFavoriteCount by one if the flag was set.
                    if (string.IsNullOrWhiteSpace(_homeNumber))
                    {
                        IsHomeFavorite = false;
                    }
                }
            }
        }
        private string _homeNumber = string.Empty;


        public string WorkNumber
        {
            get { return _workNumber; }
            set
            {
                if (_workNumber != value)
                {
                    _workNumber = value;
                    OnPropertyChanged(WORK_NUMBER);
                    // Same rule as the home number: a blank work number cannot stay a favorite.
                    if (string.IsNullOrWhiteSpace(_workNumber))
                    {
                        IsWorkFavorite = false;
                    }
                }
            }
        }
        private string _workNumber = string.Empty;

        public string MobileNumber
        {
            get { return _mobileNumber; }
            set
            {
                if (_mobileNumber != value) 
                {
                    _mobileNumber = value;
                    OnPropertyChanged(MOBILE_NUMBER);
                    // Same rule as the home number: a blank mobile number cannot stay a favorite.
                    if (string.IsNullOrWhiteSpace(_mobileNumber))
                    {
                        IsMobileFavorite = false;
                    }
                }
            }
        }
        private string _mobileNumber = string.Empty;

        public string SelectedRelayLanguage
        {
            get { return _selectedRelayLanguage; }
            set
            {
                if (_selectedRelayLanguage != value)
                {
                    _selectedRelayLanguage = value;
                    OnPropertyChanged("SelectedRelayLanguage");
                    // The tooltip depends on the selection, so it is refreshed with it.
                    OnPropertyChanged("LanguageTooltip");
                }
            }
        }
        private string _selectedRelayLanguage;

        public ViewModelCollection<string> RelayLanguages
        {
            get { return _relayLanguages; }
            set
            {
                if (_relayLanguages != value)
                {
                    _relayLanguages = value;
                    OnPropertyChanged("RelayLanguages");
                }
            }
        }
        private ViewModelCollection<string> _relayLanguages;


        public bool IsCompanyNameAvailable
        {
            // Read from the engine on each access; it decides whether a company name can stand in
            // for a contact name during validation.
            get { return VideoPhoneEngine.Instance.Contacts.CompanyNameEnabled(); }
        }

        public string LanguageTooltip
        {
            get
            {
                // Needs at least two entries in RelayLanguages, or the indexing throws; a
                // selection matching neither entry gives an empty string.
                if (SelectedRelayLanguage == RelayLanguages[0])
                {
                    return Localization.Localize.GetString(LocalizationNames.selectedRelayLanguageEnglishInfo);
                }
                else if (SelectedRelayLanguage == RelayLanguages[1])
                {
                    return Localization.Localize.GetString(LocalizationNames.selectedRelayLanguageSpanishInfo);
                }
                else
                {
                    return "";
                }
                
            }
        }
        public string Title
        {
            get
            {
                if (IsNewContact)
                {
                    return Localization.Localize.GetString(LocalizationNames.editorTitleAddContact);
                }
                else
                {
                    return Localization.Localize.GetString(LocalizationNames.editorTitleEditContact);
                }
                
            }
        }

        /// <summary>
        /// Tries the selected contact in a contact list first, then the selected favorite in a
        /// favorites list, and clears the panel only when neither applies; each successful branch
        /// returns so only one view is shown.
        /// </summary>
        private void Cancel(object obj)
        {
            // The as cast gives null when the current list is some other type, which moves on to
            // the favorites check.
            ContactListVM contactList = PhonebookPanel.CurrentList as ContactListVM;
            if (contactList != null)
            {
                ContactVM summary = contactList.SelectedItem as ContactVM;
                if (summary != null)
                {
                    MainWindowPresenter.MainWindowVM.ShowContactDetails(summary);
                    return;
                }
            }

            FavoriteContactsVM favoriteList = PhonebookPanel.CurrentList as FavoriteContactsVM;
            if (favoriteList != null)
            {
                FavoriteVM summary = favoriteList.SelectedItem;
                if (summary != null)
                {
                    MainWindowPresenter.MainWindowVM.ShowFavoriteDetails(summary);
                    return;
                }
            }

            MainWindowPresenter.MainWindowVM.ClearDetailsPanel();
        }

        protected override bool IsPropertyValid(string propertyName)
        {
            switch (propertyName)
            {
                case COMPANY_NAME:
                    // With company names enabled, either name satisfies this rule. For example,
                    // ContactName "" and CompanyName "Acme" is valid, so the two name fields pass
                    // or fail together.
                    return !IsCompanyNameAvailable || !string.IsNullOrEmpty(ContactName) || !string.IsNullOrEmpty(CompanyName);    

                case CONTACT_NAME:
                    if (IsCompanyNameAvailable)
                    {
                        return !string.IsNullOrEmpty(ContactName) || !string.IsNullOrEmpty(CompanyName);
                    }
                    else
                    {
                        // With company names disabled, only the contact name counts.
                        return !string.IsNullOrEmpty(ContactName);
                    }

                case HOME_NUMBER:
                case WORK_NUMBER:
                case MOBILE_NUMBER:
                    // Number validity is defined by GetErrorMessage returning nothing, so the
                    // format and length rules live in one place.
                    return string.IsNullOrEmpty(GetErrorMessage(propertyName));

                case AT_LEAST_ONE_NUMBER_IS_REQUIRED:
                    // Fails only when all three numbers are null, empty or whitespace.
                    return !(
                            string.IsNullOrWhiteSpace(HomeNumber) &&
                            string.IsNullOrWhiteSpace(WorkNumber) &&
                            string.IsNullOrWhiteSpace(MobileNumber));

                case MAX_FAVORITES_NOT_REACHED:
                    // Passes while the count is at most the limit. With a limit of 20, a count of
                    // 20 is valid and 21 is not.
                    return CoreServicesModel.FavoriteLimit >= CurrentFavoriteCount;


                default:
                    return base.IsPropertyValid(propertyName);
            }
        }

        #region Validation Helpers
        /// <summary>
        /// Validate a number, a domain name (used for vri) or a uri.
        /// </summary>
        private bool ValidateDialString(string dialString)
        {
            //dial string validation does not care about dashes
            dialString = dialString.Replace("-", "");
            // Dashes are removed first, so "555-1234" is checked as "5551234". Blank input is
            // accepted because numbers are optional; otherwise any one of phone, domain name or
            // URI is enough. Replace is called on dialString, so it must not be null.
            return string.IsNullOrWhiteSpace(dialString) || 
                   Validator.ValidatePhone(dialString) ||
                   Validator.ValidateDomainName(dialString) ||
                   Validator.ValidateDialStringUri(dialString);
        }
        #endregion Validation Helpers

        /// <summary>
        /// Note: Error messages are pulled from localizations stored locally.
        /// </summary>
        protected override string GetErrorMessage(string propertyName)
        {
            // The required message is used for a badly formed number and is formatted with the
            // field's label; the too-long message also gets the limit.
            string REQUIRED_ERROR = Localization.Localize.GetString(LocalizationNames.valueIsRequired);
            string TOO_LONG_ERROR = Localization.Localize.GetString(LocalizationNames.tooLong);
            switch (propertyName)
            {
                case CONTACT_NAME:
                    // Always gives the name-required text. COMPANY_NAME has no case here, so its
                    // message comes from the base implementation.
                    return Localization.Localize.GetString(LocalizationNames.nameIsRequired);

                case HOME_NUMBER:
                    string homePhone = Localization.Localize.GetString(LocalizationNames.homePhone);
                    // The format check runs first, so a malformed number reports the required
                    // message even when it is also too long.
                    if (!ValidateDialString(HomeNumber))
                    {
                        return string.Format(REQUIRED_ERROR, homePhone);
                    }
                    // Length is measured on the raw text with dashes, unlike the format check,
                    // which ignores them.
                    if (HomeNumber.Length > ConferenceManager.MAX_DIAL_STRING_LENGTH)
                    {
                        return string.Format(TOO_LONG_ERROR, homePhone, ConferenceManager.MAX_DIAL_STRING_LENGTH);
                    }
                    //if they are empty, its not an error (they arent required)
                    return null;

                case WORK_NUMBER:
                    string workPhone = Localization.Localize.GetString(LocalizationNames.workPhone);
                    if (!ValidateDialString(WorkNumber))
                    {
                        return string.Format(REQUIRED_ERROR, workPhone);
                    }
                    if (WorkNumber.Length > ConferenceManager.MAX_DIAL_STRING_LENGTH)
                    {
                        return string.Format(TOO_LONG_ERROR, workPhone, ConferenceManager.MAX_DIAL_STRING_LENGTH);
                    }
                    //if they are empty, its not an error (they arent required)
                    return null;
                case MOBILE_NUMBER:
                    string mobilePhone = Localization.Localize.GetString(LocalizationNames.mobilePhone);
                    if (!ValidateDialString(MobileNumber))
                    {
                        return string.Format(REQUIRED_ERROR, mobilePhone);
                    }
                    if (MobileNumber.Length > ConferenceManager.MAX_DIAL_STRING_LENGTH)
                    {
                        return string.Format(TOO_LONG_ERROR, mobilePhone, ConferenceManager.MAX_DIAL_STRING_LENGTH);
                    }
                    //if they are empty, its not an error (they arent required)
                    return null;
                
                case AT_LEAST_ONE_NUMBER_IS_REQUIRED:
                    return Localization.Localize.GetString(LocalizationNames.atLeastOneNumberIsRequired);

                case MAX_FAVORITES_NOT_REACHED:
                    // The configured favorite limit is inserted into the localized message.
                    return string.Format(Localization.Localize.GetString(LocalizationNames.maximumFavoritesReached), CoreServicesModel.FavoriteLimit);
  
                default:
                    return base.GetErrorMessage(propertyName);
            }
        }

        /// <summary>
        /// Runs after validation passes. It builds the item to save, starting from ModelCopy of the
        /// edited contact or a new CallListItem for a new contact.
        /// </summary>
        protected override void OnValidationSucceeded()
        {
            CallListItem cli = null;
            if (CallListItem != null)
            {
                cli = CallListItem.ModelCopy();
            }
            else
            {
                cli = new CallListItem();
            }

            // Names are trimmed, and a null or empty name is stored as an empty string.
            cli.Name = string.IsNullOrEmpty(ContactName) ? string.Empty : ContactName.Trim();
            cli.CompanyName = string.IsNullOrEmpty(CompanyName) ? string.Empty : CompanyName.Trim();
            // Forced to Contact whatever type the starting item had.
            cli.Type = CallListType.Contact;

            // Each number goes through FormatDialStringForCore before it is stored. The order of
            // these three calls has no effect because each targets a different type.
            cli.PhoneNumberSet(PhoneNumberType.Home, TextUtilities.FormatDialStringForCore(HomeNumber));
            cli.PhoneNumberSet(PhoneNumberType.Mobile, TextUtilities.FormatDialStringForCore(MobileNumber));
            cli.PhoneNumberSet(PhoneNumberType.Work, TextUtilities.FormatDialStringForCore(WorkNumber));

            cli.FavoriteHome = IsHomeFavorite;
            cli.FavoriteWork = IsWorkFavorite;
            cli.FavoriteMobile = IsMobileFavorite;

            // Outside Selrazo mode RelayLanguage is not assigned, so the item keeps the value it
            // started with.
            if (EnabledUserSettingsVM.Instance.UserInterfaceMode == InterfaceMode.Selrazo)
            {
                cli.RelayLanguage = TextUtilities.LanguageLookup(SelectedRelayLanguage);
            }

            // Marked as part of the address book before being passed on to be saved and shown.
            cli.InAddressBook = true;

            CallListManager.Instance.ContactList.SaveAndShowContact(cli);
        }
    }
}
