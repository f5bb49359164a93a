/*
 * Defines the callable items shown in search and recent-call results. SearchResultItemVM holds the
 * display data and keeps ScreenReaderText in step with the name and dial string. It also exposes a
 * CallCommand whose dial source each subclass supplies; RecentCallResultItem picks that source
 * from its DialMethod. YelpSearchResultVM extends a business view model with its own call command
 * and a command that adds the business to the phonebook as a work number.
 */
using System.ComponentModel;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.DataModels;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.Phonebook;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Localization;
using gardaLia.Yelp;
using gardaLia.Yelp.ViewModels;

namespace gardaLia.ViewModels.MainWindow
{
    public abstract class SearchResultItemVM : ViewModelBase, ICallableVM
    {
        private Views.Enumerations.IconTypes _icon;
        private string _displayName;
        private string _dialString;
        private string _screenReaderText;
        private PhotoVM _photo;
        private CallListItemVM _callHistoryItem;
        private PhonebookContactVM _contact;

        /// <summary>
        /// Subclasses report where a call originates, and Call passes this value to StartCall.
        /// </summary>
        protected abstract DialSource GetDialSource();

        public SearchResultItemVM()
        {
            CallCommand = new RelayCommand(Call, CanCall);
        }

        public ICommand CallCommand { get; private set; }

        public Views.Enumerations.IconTypes Icon
        {
            get { return _icon; }
            set
            {
                if (_icon != value)
                {
                    _icon = value;
                    OnPropertyChanged(nameof(Icon));
                }
            }
        }
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    // Recomputed on every name or dial-string change because ToString combines
                    // both.
                    ScreenReaderText = ToString();
                    OnPropertyChanged(nameof(DisplayName));
                }
            }
        }
        public string DialString
        {
            get { return _dialString; }
            set
            {
                if (_dialString != value)
                {
                    _dialString = value;
                    ScreenReaderText = ToString();
                    OnPropertyChanged(nameof(DialString));
                }
            }
        }

        public PhotoVM Photo
        {
            get { return _photo; }
            set
            {
                if (_photo != value)
                {
                    _photo = value;
                    OnPropertyChanged(nameof(Photo));
                }
            }
        }

        public PhonebookContactVM Contact
        {
            get { return _contact; }
            set
            {
                if (_contact != value)
                {
                    _contact = value;
                    // Also copies the contact's name into DisplayName, which in turn refreshes
                    // ScreenReaderText.
                    DisplayName = Contact.DisplayName;
                    OnPropertyChanged(nameof(Contact));
                }
            }
        }

        public CallListItemVM CallHistoryItem
        {
            get { return _callHistoryItem; }
            set
            {
                if (_callHistoryItem != value)
                {
                    _callHistoryItem = value;
                    OnPropertyChanged(nameof(CallHistoryItem));
                }
            }
        }

        public string ScreenReaderText
        {
            get { return _screenReaderText; }
            set
            {
                if (_screenReaderText != value)
                {
                    _screenReaderText = value;
                    OnPropertyChanged(nameof(ScreenReaderText));
                }
            }
        }

        /// <summary>
        /// Uses the shown DialString and DisplayName unless a call-history item is attached. In
        /// that case, the item's default dial string and name are used instead.
        /// </summary>
        private void Call(object p = null)
        {
            string dialString = DialString;
            string dialName = DisplayName;

            if (CallHistoryItem != null)
            {
                dialString = CallHistoryItem.Model.GetDefaultDialString();
                dialName = CallHistoryItem.Model.Name;
            }

            CallServicesModel.StartCall(dialString, GetDialSource(), dialName);
        }

        /// <summary>
        /// Enabled when DialString is valid for the conference manager or is one of the user's own
        /// numbers. It checks the shown dial string even when Call would use a history item's.
        /// </summary>
        private bool CanCall(object p = null)
        {
            return ConferenceManager.IsDialStringValid(DialString) || CoreServicesModel.IsOneOfMyNumbers(DialString);
        }

        /// <summary>
        /// Prefers the contact's name. When the name equals the dial string, for example when both
        /// are a bare number, the no-name format avoids repeating it. Otherwise the name-and-number
        /// format is used.
        /// </summary>
        public override string ToString()
        {
            string name = DisplayName;
            if (Contact != null)
                name = Contact.DisplayName;

            if (name == DialString)
                return (string.Format(Localize.GetString(LocalizationNames.sSearchResults_ScreenReaderFormat_NoName), DialString));
            else
                return (string.Format(Localize.GetString(LocalizationNames.sSearchResults_ScreenReaderFormat_NameDial), name, DialString));
        }
    }

    public class RecentCallResultItem : SearchResultItemVM
    {
        public DialMethod DialMethod { get; set; }

        /// <summary>
        /// FreePhone calls are attributed to Freephone, and every other method counts as
        /// RecentCalls.
        /// </summary>
        protected override DialSource GetDialSource()
        {
            if (DialMethod == DialMethod.FreePhone)
                return DialSource.Freephone;

            return DialSource.RecentCalls;
        }
    }

    public class YelpSearchResultVM : BusinessVM, ICallableVM
    {
        /// <summary>
        /// Initialized from the shared settings instance. The setter allows replacing it, with
        /// change notification.
        /// </summary>
        private EnabledUserSettingsVM _enabledSettings = EnabledUserSettingsVM.Instance;

        public YelpSearchResultVM()
        {
            // Calls the business phone number under the business name. The command is enabled only
            // while that number is a valid dial string.
            CallCommand = new RelayCommand(x => { CallServicesModel.StartCall(PhoneNumber, DialSource.YelpPhoneBook, BusinessName); }, x => { return ConferenceManager.IsDialStringValid(PhoneNumber); });
            AddToPhoneBookCommand = new RelayCommand(AddToPhonebook, CanAddToPhonebook);
        }

        public ICommand CallCommand { get; private set; }
        public ICommand AddToPhoneBookCommand { get; private set; }

        public EnabledUserSettingsVM EnabledSettings
        {
            get { return _enabledSettings; }
            set
            {
                if (_enabledSettings != value)
                {
                    _enabledSettings = value;
                    OnPropertyChanged(nameof(EnabledSettings));
                }
            }
        }

        private void AddToPhonebook(object obj)
        {
            // Builds a fresh CallListItem each time and files the number as Work.
            NavigationPresenter.AddContact(GetCallListItem(), gardaLia.Engine.PhoneNumberType.Work);
        }

        /// <summary>
        /// Enabled only when no matching contact exists and the interface mode is Default.
        /// </summary>
        private bool CanAddToPhonebook(object obj)
        {
            PhonebookContactVM dupe = CallListManager.Instance.ContactList.GetDuplicateContactItem(GetCallListItem());
            bool managed = PropertyManager.UserInterfaceMode.Value == gardaLia.Engine.InterfaceMode.Default;

            return dupe == null && managed;
        }

        /// <summary>
        /// Plain item that pairs the business name with its phone number. It is used both for the
        /// duplicate check and for adding the contact.
        /// </summary>
        private CallListItem GetCallListItem()
        {
            return new CallListItem() { Name = BusinessName, DialString = PhoneNumber };
        }
    }
}
