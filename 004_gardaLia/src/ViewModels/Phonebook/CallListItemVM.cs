/*
 * An abstract view model that wraps one CallListItem model and exposes it as bindable properties
 * and commands. Update takes a model and copies its fields into those properties. It resolves a
 * phonebook contact through SetContactRep, then derives the phone type, display name, formatted
 * dial string and call summary. The commands made in the constructor hand their work to
 * NavigationPresenter, CallServicesModel and CallListManager. The Dirty flag turns off the
 * add-to-phonebook and add-to-existing-contact options once an add or block starts, until the next
 * Update. The type also supplies grouping, sort, search and share text. Update must run before
 * ItemId, CanEdit or any action is used, because they dereference model.
 */
using gardaLia.Controls.Helpers;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.Interfaces;
using System;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace gardaLia.ViewModels.Phonebook
{
    public abstract class CallListItemVM : BaseCallItem, ICallTime, IAlphabetGroup
    {
        /// <summary>
        /// This flag gates CanCall, which guards both CallCommand and SignMailCommand.
        /// </summary>
        public bool AllowCallCommand { get; set; } = true;

        protected CallListItem model;
        /// <summary>
        /// Set by AddToPhoneBook and AddToBlockList. It is cleared by Update, or by a block that
        /// returns false. While it is set, CanAddToPhoneBook and CanAddToExistingContact return
        /// false.
        /// </summary>
        private bool Dirty = false;
        private PhonebookContactVM contactRepresentative;

        public static Action<CallListItemVM> PickContact;

        /// <summary>
        /// The model stays null until Update assigns it, so only the commands are ready right after
        /// construction.
        /// </summary>
        public CallListItemVM()
        {
            this.EditCommand = new Common.RelayCommand(Edit, CanEdit);
            this.DeleteCommand = new Common.RelayCommand(Delete, CanDelete);
            DirectSignMailCommand = new Common.RelayCommand(SendDirectSignMail, CanSendSignMail);
            this.ViewCallHistoryCommand = new Common.RelayCommand(ViewCallHistory);
            this.AddToPhoneBookCommand = new Common.RelayCommand(AddToPhoneBook, CanAddToPhoneBook);
            this.AddToExistingContactCommand = new Common.RelayCommand(AddToExistingContact, CanAddToExistingContact);
            this.AddToBlockListCommand = new Common.RelayCommand(AddToBlockList, CanAddToBlockList);
            this.RemoveFromBlockListCommand = new Common.RelayCommand(RemoveFromBlockList, CanRemoveFromBlockList);
            this.CallCommand = new Common.RelayCommand(Call, CanCall);
            this.SignMailCommand = new Common.RelayCommand(SendSignMail, CanCall);

            // Every item points at the same shared settings instance.
            EnabledSettings = Settings.EnabledUserSettingsVM.Instance;
        }


        public Settings.EnabledUserSettingsVM EnabledSettings { get; set; }
        /// <summary>
        /// Returns the core item ID used to identify specific Core contacts
        /// and call list items.
        /// </summary>
        public long ItemId
        {
            get { return model.ItemId; }
        }

        /// <summary>
        /// A negative ItemId, or having no name and no dial string, gives an empty group. Otherwise
        /// the first character of DisplayName is upper-cased, or of DialString when there is no
        /// name. For example, "bob" gives "B", and an unnamed "5551234" gives "5".
        /// </summary>
        public virtual string AlphabetGroup
        {
            get
            {
                if (ItemId < 0)
                    return string.Empty;

                if (string.IsNullOrEmpty(DisplayName) && string.IsNullOrEmpty(DialString))
                    return string.Empty;

                if (string.IsNullOrEmpty(DisplayName))
                    return DialString.Substring(0, 1).ToUpper();

                return DisplayName.Substring(0, 1).ToUpper();
            }
        }

        /// <summary>
        /// Negative-ID items get an apostrophe prefix and a SecondarySortOrder suffix. Other items
        /// get "Z" plus their name, or their dial string when there is no name. Keys compare as
        /// text, so "'10" sorts before "'9".
        /// </summary>
        public string SortName
        {
            get
            {
                if (ItemId < 0)
                    return "'" + this.Model.SecondarySortOrder.ToString();

                if (!string.IsNullOrEmpty(DisplayName))
                    return "Z" + DisplayName;

                return "Z" + DialString;
            }
        }

        public string DateGroup
        {
            // Recomputed from CallTime on each read. The CallTime setter raises DateGroup as well,
            // so bound dividers refresh.
            get
            {
                return gardaLia.Controls.Helpers.TextUtilities.GetDateDividerBarText(CallTime);
            }
        }

        #region ICommands

        public ICommand RemoveFromBlockListCommand { get; set; }
        public ICommand EditCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand DirectSignMailCommand { get; set; }
        public ICommand AddToPhoneBookCommand { get; set; }
        public ICommand AddToExistingContactCommand { get; set; }
        public ICommand AddToBlockListCommand { get; set; }
        public ICommand CallCommand { get; set; }
        public ICommand SignMailCommand { get; set; }
        public ICommand ViewCallHistoryCommand { get; set; }

        protected virtual bool CanRemoveFromBlockList(object param)
        {
            // Offered only when blocking is enabled globally and this dial string is in the
            // blocked-callers list.
            return CoreServicesModel.BlockListEnabled && IsBlocked;
        }

        protected virtual bool CanDelete(object param)
        {
            return true;
        }

        protected virtual bool CanAddToPhoneBook(object param)
        {
            if (InAddressBook || Dirty)
                return false;

            // Blank dial strings and dial strings longer than
            // ConferenceManager.MAX_DIAL_STRING_LENGTH cannot be added.
            if (string.IsNullOrWhiteSpace(DialString) || DialString.Length > ConferenceManager.MAX_DIAL_STRING_LENGTH)
                return false;

            return true;
        }

        protected virtual bool CanAddToExistingContact(object param)
        {
            // Requires that contacts exist, that no add is pending, that the item is not already
            // in the address book, and that it is not represented by the default contact. The
            // dial-string checks match CanAddToPhoneBook.
            if (PhonebookContactVM.HasContacts() && !Dirty && !InAddressBook && (ContactRepresentative == null || !ContactRepresentative.IsDefaultContact))
            {
                if (string.IsNullOrWhiteSpace(DialString))
                    return false;

                if (DialString.Length > ConferenceManager.MAX_DIAL_STRING_LENGTH)
                    return false;

                return true;
            }
            return false;
        }

        protected virtual bool CanAddToBlockList(object param)
        {
            // Requires the item to be unblocked, allowed to be blocked by the core, not the
            // default contact, and to have a dial string.
            return !IsBlocked && CoreServicesModel.CanBlock(model) && !IsDefaultContact && !string.IsNullOrEmpty(DialString);
        }

        protected virtual bool CanEdit(object param)
        {
            // Edit is offered for address-book entries and for entries in the blocked list.
            return InAddressBook || model.Type == CallListType.Blocked;
        }

        protected virtual bool CanCall(object param)
        {
            return AllowCallCommand && !string.IsNullOrWhiteSpace(DialString);
        }

        /// <summary>
        /// Does nothing in this class; subclasses supply the editing.
        /// </summary>
        protected virtual void Edit(object param)
        {

        }

        protected virtual void Delete(object param)
        {
            // The deletion goes through NavigationPresenter, with DisplayName passed along
            // together with the model.
            NavigationPresenter.DeleteCallListItem(model, DisplayName);
        }

        protected virtual void SendDirectSignMail(object param)
        {
            CallServicesModel.SendSignMail(model.GetDefaultDialString(), DisplayName, GetDialSource());
        }

        protected virtual bool CanSendSignMail(object param)
        {
            return !IsDefaultContact && !string.IsNullOrWhiteSpace(DialString);
        }

        protected virtual void AddToPhoneBook(object param)
        {
            Dirty = true;
            NavigationPresenter.AddContact(model);
        }

        protected virtual void AddToExistingContact(object param)
        {
            CallListManager.Instance.ContactList.AddItemToExistingContact(this);
        }

        protected virtual async void AddToBlockList(object param)
        {
            // Dirty is set before the await, so the option is already off while the block dialog
            // is open. It is reset if AddBlocked reports false.
            Dirty = true;
            if (!await NavigationPresenter.AddBlocked(this))
                Dirty = false; 
        }
        protected virtual void Call(object param)
        {
            // Dials the model's default dial string, not the DialString property.
            CallServicesModel.StartCall(model.GetDefaultDialString(), model, GetDialSource(), model.Name);
        }

        protected virtual void SendSignMail(object param)
        {
            CallServicesModel.SendSignMail(model.GetDefaultDialString(), DisplayName, GetDialSource());
        }

        /// <summary>
        /// Relay dial types map to DirectoryMenuOverride. Every other dial type maps to
        /// DirectoryMenu.
        /// </summary>
        private DialSource GetDialSource()
        {
            if (model.DialType != DialMethod.Relay)
                return DialSource.DirectoryMenu;
            return DialSource.DirectoryMenuOverride;
        }

        protected virtual void ViewCallHistory(object param)
        {

        }

        protected virtual void RemoveFromBlockList(object param)
        {
            // Finds the blocked-caller entry whose dial string is an exact match and deletes that
            // entry's model, not this item's.
            var blockedCaller = CallListManager.Instance.BlockedCallers.FirstOrDefault(x => x.DialString.Equals(this.DialString));
            if (blockedCaller != null)
                NavigationPresenter.DeleteCallListItem(blockedCaller.Model, DisplayName);
        }

        #endregion ICommands

        #region Properties
        public bool HasMoreOptions
        {
            get
            {
                return AddToBlockListCommand.CanExecute(null) ||
                    AddToPhoneBookCommand.CanExecute(null) ||
                    AddToBlockListCommand.CanExecute(null) ||
                    DeleteCommand.CanExecute(null);
            }
        }

        public PhonebookContactVM ContactRepresentative
        {
            get { return contactRepresentative; }
            set { contactRepresentative = value; OnPropertyChanged("ContactRepresentative"); }
        }

        private string _displayName;
        /// <summary>
        /// ShowPhoneNumber is recomputed here and in the FormattedDialString setter. It is false
        /// whenever the two strings are equal, as for an unnamed number displayed as its formatted
        /// dial string.
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    ShowPhoneNumber = FormattedDialString != DisplayName;
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        private CallListType callType;
        public CallListType CallType
        {
            get { return callType; }
            set { callType = value; OnPropertyChanged("CallType"); }
        }

        private PhoneNumberType? phoneType;
        public PhoneNumberType? PhoneType
        {
            get { return phoneType; }
            set { phoneType = value; OnPropertyChanged("PhoneType"); }
        }

        private string _dialString = string.Empty;
        public string DialString
        {
            get { return _dialString; }
            set
            {
                if (_dialString != value)
                {
                    _dialString = value;
                    OnPropertyChanged("DialString");
                }
            }
        }

        private string intendedDialString;
        public string IntendedDialString
        {
            get { return intendedDialString; }
            set { intendedDialString = value; OnPropertyChanged("IntendedDialString"); }
        }

        private DateTime callTime;
        public DateTime CallTime
        {
            get { return callTime; }
            set { callTime = value; OnPropertyChanged("CallTime"); OnPropertyChanged("DateGroup"); }
        }
        
        private FlashRingPattern ringTone;
        public FlashRingPattern RingTone
        {
            get { return ringTone; }
            set { ringTone = value; OnPropertyChanged("RingTone"); }
        }

        private bool inAddressBook;
        public virtual bool InAddressBook
        {
            get { return inAddressBook; }
            set { inAddressBook = value; OnPropertyChanged("InAddressBook"); }
        }

        /// <summary>
        /// The getter checks this DialString against the distinct dial strings of the
        /// blocked-callers list on every read. The setter ignores the assigned value and only tells
        /// bindings to read again.
        /// </summary>
        public virtual bool IsBlocked
        {
            get 
            {
                return CallListManager.Instance.BlockedCallers.GroupBy(item => item.DialString)
                .Select(dialString => dialString.Key).Contains(DialString);
            }
            set
            {
                OnPropertyChanged("IsBlocked");
            }
        }

        private string relayLanguage;
        public string RelayLanguage
        {
            get { return relayLanguage; }
            set { relayLanguage = value; OnPropertyChanged("RelayLanguage"); }
        }
        /// <summary>
        /// Builds an upper-cased haystack for Filter. It holds the name and company, taken from the
        /// contact when one is set and otherwise from the model, followed by the default, voice, VP
        /// and TTY numbers, each in raw and formatted form.
        /// </summary>
        public string GetSearchString()
        {
            StringBuilder searchString = new StringBuilder();
            string Name = model.Name;
            string Company = model.CompanyName;
            if (ContactRepresentative != null)
            {
                Name = ContactRepresentative.ContactName;
                Company = ContactRepresentative.CompanyName;
            }
            searchString.Append(Name);
            searchString.Append(" " + Company);
            searchString.Append(" " + model.GetDefaultDialString());
            searchString.Append(" " + gardaLia.Controls.Helpers.TextUtilities.FormatDialString(model.GetDefaultDialString()));
            searchString.Append(" " + model.PhoneNumberGet(PhoneNumberType.Voice));
            searchString.Append(" " + gardaLia.Controls.Helpers.TextUtilities.FormatDialString(model.PhoneNumberGet(PhoneNumberType.Voice)));
            searchString.Append(" " + model.PhoneNumberGet(PhoneNumberType.VP));
            searchString.Append(" " + gardaLia.Controls.Helpers.TextUtilities.FormatDialString(model.PhoneNumberGet(PhoneNumberType.VP)));
            searchString.Append(" " + model.PhoneNumberGet(PhoneNumberType.TTY));
            searchString.Append(" " + gardaLia.Controls.Helpers.TextUtilities.FormatDialString(model.PhoneNumberGet(PhoneNumberType.TTY)));
            string filterString = searchString.ToString().ToUpper();
            // Looping is needed because one Replace pass turns three spaces into two. Empty parts
            // can leave runs like that, for example "ANN  " followed by a number.
            while (filterString.Contains("  "))
                filterString = filterString.Replace("  ", " ");
            return filterString;
        }

        /// <summary>
        /// Contact numbers are compared without regard to case. The model's own dial string needs
        /// an exact match. A null argument throws at ToLower.
        /// </summary>
        public bool ContainsDialString(string dialString)
        {
            foreach (var phoneNumber in model.ContactPhoneNumbers)
            {
                if (phoneNumber.DialString.ToLower() == dialString.ToLower())
                    return true;
            }
            return model.DialString.Equals(dialString);
        }

        public virtual string GetDefaultDialString()
        {
            // The blank test reads model.DialString but returns the DialString property, and the
            // two are equal after Update.
            if (!string.IsNullOrWhiteSpace(model.DialString))
                return DialString;

            return string.Empty;
        }

        public virtual string GetContactFilter()
        {
            StringBuilder contactFilter = new StringBuilder();
            // An item with no model gives an empty filter.
            if (model != null)
            {               
                contactFilter.Append(model.Name);
                contactFilter.Append(" ");
                contactFilter.Append(DialString.FormatDialString());
                return contactFilter.ToString().Substring(0, contactFilter.Length - 1);
            }
            return string.Empty;
        }

        private string callInformation;
        public string CallInformation
        {
            get { return callInformation; }
            set { callInformation = value; OnPropertyChanged("CallInformation"); }
        }

        private string _formattedDialString;
        public string FormattedDialString
        {
            get
            {
                return _formattedDialString;
            }
            set
            {
                if (_formattedDialString != value)
                {
                    _formattedDialString = value;
                    ShowPhoneNumber = FormattedDialString != DisplayName;
                    OnPropertyChanged("FormattedDialString");
                }
            }
        }

        private string _callButtonText;
        public string CallButtonText
        {
            get
            {
                return _callButtonText;
            }
            set
            {
                if (_callButtonText != value)
                {
                    _callButtonText = value;
                    OnPropertyChanged("CallButtonText");
                }
            }
        }

        private bool _isVisible = false;
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }

            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        private bool _isHiddenFromFastSearch;
        public bool IsHiddenFromFastSearch
        {
            get
            {
                return _isHiddenFromFastSearch;
            }
            set
            {
                if (_isHiddenFromFastSearch != value)
                {
                    _isHiddenFromFastSearch = value;
                    OnPropertyChanged("IsHiddenFromFastSearch");
                }
            }
        }

        private bool _isVrsCall;

        public bool IsVrsCall
        {
            get
            {
                return _isVrsCall;
            }
            set
            {
                if (_isVrsCall != value)
                {
                    _isVrsCall = value;
                    OnPropertyChanged("IsVrsCall");
                }
            }
        }

        private bool _showPhoneNumber;
        public bool ShowPhoneNumber
        {
            get
            {
                return _showPhoneNumber;
            }
            set
            {
                if (_showPhoneNumber != value)
                {
                    _showPhoneNumber = value;
                    OnPropertyChanged("ShowPhoneNumber");
                }
            }
        }


        /// <summary>
        /// Returns the model's Copy result, not the live model that Model exposes.
        /// </summary>
        public CallListItem ModelCopy()
        {
            return model.Copy();
        }

        public CallListItem Model
        {
            get { return model; }
        }
        public bool IsDefaultContact
        {
            get
            {
                return ContactRepresentative != null && ContactRepresentative.IsDefaultContact;
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Blocked items, and items with no contact, use the model name. When that name is blank or
        /// equals the dial string, they use the formatted dial string instead, plus the
        /// DirectoryToLocal text for VRS calls. Every other item uses the contact's DisplayName.
        /// </summary>
        protected virtual string GetDisplayName()
        {
            if (ContactRepresentative == null || model.Type == CallListType.Blocked)
            {
                if (string.IsNullOrWhiteSpace(model.Name) || model.Name == model.DialString)
                {
                    if (IsVrsCall)
                    {
                        string dirToLocalDirText = Views.Localization.Localize.GetString(Views.Localization.LocalizationNames.DirectoryToLocal);
                        return model.DialString.FormatDialString() + " " + dirToLocalDirText;
                    }
                    return model.DialString.FormatDialString();
                }

                return model.Name;
            }
            return ContactRepresentative.DisplayName;
        }

        /// <summary>
        /// Order matters here. IsVrsCall must be set before CallInformation and DisplayName.
        /// SetContactRep must run before PhoneType and GetDisplayName. DisplayName must be set
        /// before the FormattedDialString comparison.
        /// </summary>
        public virtual void Update(CallListItem item)
        {
            model = item;
            // Model times are converted to local time for display and grouping.
            CallTime = model.CallTime.ToLocalTime();
            DialString = model.DialString;
            IntendedDialString = model.IntendedDialString;
            RingTone = model.RingTone;
            CallType = model.Type;
            RelayLanguage = model.RelayLanguage;
            IsVisible = !model.IsHidden;
            IsHiddenFromFastSearch = model.IsHiddenFromFastSearch;
            // VRS, VrsVi and Relay dial types all count as VRS calls.
            IsVrsCall = model.DialType == DialMethod.VRS || model.DialType == DialMethod.VrsVi || model.DialType == DialMethod.Relay;
            string dirToLocalDirText = " " + Views.Localization.Localize.GetString(Views.Localization.LocalizationNames.DirectoryToLocalLabel);
            // Joins the day word, the time, the type text, and a localized label for VRS calls.
            CallInformation = string.Format("{0} at {1}  |  {2}{3}", model.CallTime.GetDateTodayYesterdayString(), model.CallTime.GetTimeString(), model.Type.CallListTypeText(), IsVrsCall ? dirToLocalDirText : "");
            // Because the IsBlocked setter ignores its value, these assignments only trigger a
            // re-read of the computed getter.
            IsBlocked = (CallType == CallListType.Blocked);
            foreach (CallListItemVM blocked in CallListManager.Instance.BlockedCallers)
            {
                if (blocked.DialString == item.DialString)
                {
                    IsBlocked = true;
                    break;
                }
            }

            SetContactRep();
            // Non-phonebook items get no phone type when the contact is the default one. They get
            // the matching contact number's type when one matches, and keep the previous PhoneType
            // when none does. Items without a contact, and PhonebookContactVM items, get Voice.
            if (!(this is PhonebookContactVM))
            {
                if (ContactRepresentative != null)
                {
                    if (ContactRepresentative.IsDefaultContact)
                    {
                        PhoneType = null;
                    }
                    else if (ContactRepresentative.ContactPhoneNumbers != null)
                    {
                        var match = ContactRepresentative.ContactPhoneNumbers.FirstOrDefault(x => x.DialString.Equals(model.DialString));
                        if (match != null)
                        {
                            PhoneType = match.Type;
                        }
                    }
                }
                else
                {
                    PhoneType = PhoneNumberType.Voice;
                }
            }
            else
                PhoneType = PhoneNumberType.Voice;

            var formattedDialString = model.DialString.FormatDialString();
            DisplayName = GetDisplayName();
            // Example: an unnamed VRS call with no contact has a DisplayName that is the formatted
            // number plus the DirectoryToLocal text. Here the formatted number differs from it, so
            // the suffix is added, the two strings become equal, and ShowPhoneNumber ends up
            // false.
            if (IsVrsCall && formattedDialString != DisplayName && !string.IsNullOrWhiteSpace(formattedDialString))
            {
                string dirToLocalDir = Views.Localization.Localize.GetString(Views.Localization.LocalizationNames.DirectoryToLocal);
                FormattedDialString = formattedDialString + " " + dirToLocalDir;
            }
            else
                FormattedDialString = formattedDialString;

            // The call button shows the formatted number without any VRS suffix.
            CallButtonText = formattedDialString;
            Dirty = false;
        }

        /// <summary>
        /// The contact is looked up by the core-formatted default dial string. InAddressBook is
        /// true only when that lookup succeeds. Otherwise the fallback result from
        /// GetMyPhoneContact becomes ContactRepresentative, and InAddressBook stays false.
        /// </summary>
        protected virtual void SetContactRep()
        {
            var dialString = model.GetDefaultDialString().FormatDialStringForCore();
            ContactRepresentative = PhonebookContactVM.GetContact(dialString);
            InAddressBook = (ContactRepresentative != null);

            if (!InAddressBook)
            {
                ContactRepresentative = PhonebookContactVM.GetMyPhoneContact(dialString);
            }
        }

        internal bool Filter(string filter)
        {
            // Matching is a case-insensitive substring test against GetSearchString once the query
            // is trimmed. A null filter throws.
            filter = filter.ToUpper().Trim();
            return GetSearchString().Contains(filter);
        }

        internal string ToSharedText()
        {
            var builder = new StringBuilder();
            
            // Gives "Name - Company" when both are present; otherwise whichever of the two is
            // present.
            if (!string.IsNullOrWhiteSpace(model.Name) && !string.IsNullOrWhiteSpace(model.CompanyName))
                builder.AppendFormat("{0} - {1}", model.Name, model.CompanyName);
            else
            {
                builder.Append(model.Name);
                builder.Append(model.CompanyName);
            }

            builder.Append(":");
            // Negative-ID items list only the default dial string. Other items list each non-blank
            // voice, VP and TTY number after its localized label.
            if (model.ItemId < 0)
            {
                builder.Append(" ");
                builder.Append(model.GetDefaultDialString().FormatDialString());
            }
            else
            {
                var voicePhone = model.PhoneNumberGet(PhoneNumberType.Voice);
                if (!string.IsNullOrWhiteSpace(voicePhone))
                {
                    string voiceText = Views.Localization.Localize.GetString(Views.Localization.LocalizationNames.v);
                    builder.Append(" " + voiceText + " ");
                    builder.Append(voicePhone.FormatDialString());
                }

                var vphone = model.PhoneNumberGet(PhoneNumberType.VP);
                if (!string.IsNullOrWhiteSpace(vphone))
                {
                    string videoText = Views.Localization.Localize.GetString(Views.Localization.LocalizationNames.p);
                    builder.Append(" " + videoText + " ");
                    builder.Append(vphone.FormatDialString());
                }

                string ttyPhone = model.PhoneNumberGet(PhoneNumberType.TTY);
                if (!string.IsNullOrWhiteSpace(ttyPhone))
                {
                    string ttyText = Views.Localization.Localize.GetString(Views.Localization.LocalizationNames.t);
                    builder.Append(" " + ttyText + " ");
                    builder.Append(ttyPhone.FormatDialString());
                }
            }
            // Longer text is cut so that the result is exactly 88 characters. A 100-character
            // string keeps its first 85 characters and then "...".
            const int maxLength = 88;
            if (builder.Length > maxLength)
                return builder.ToString().Substring(0, maxLength - 3) + "...";

            return builder.ToString();
        }

        #endregion Methods

        public override string ToString()
        {
            // The name is left out when it only repeats the formatted number. The date, time and
            // type are added only for the Available, Inaccessible and Business types, and
            // otherwise stay empty between spaces.
            var name = DisplayName == FormattedDialString ? string.Empty : DisplayName;
            string time = "";
            string type = "";
            switch (CallType)
            {
                case CallListType.Available:
                case CallListType.Inaccessible:
                case CallListType.Business:
                    {
                        time = CallTime.ToShortDateString() + " " + CallTime.ToShortTimeString();
                        type = CallType.ToString();
                    }
                    break;
            }

            return name + " " + FormattedDialString + " " + type + " " + time;
        }

        internal override void Selected()
        {

        }

        internal override string PublicId
        {
            get
            {
                // Null until Update has supplied a model.
                return model?.PublicId;
            }
        }
    }
}
