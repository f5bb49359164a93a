/*
 * Wraps one message list entry for display and for the actions offered on it: it shows the entry's
 * fields, works out the name, formatted number, matching contact, blocked state and photo, and
 * exposes commands to play, call back, reply, delete, add to the phonebook and block or unblock.
 * Update is the central refresh. It runs from the constructor and can be called again with a new
 * model, and it resolves ContactRepresentative and CallModel, which most command predicates read.
 * Playback URLs arrive asynchronously: selecting the item calls RequestMessageURL, and
 * MessageService events, matched by ItemId, fill messageUrls and re-evaluate PlayVideoCommand. The
 * constructor subscribes to static service events and a display setting, and Dispose unsubscribes
 * from them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Logic.Messaging;
using gardaLia.Managers;
using gardaLia.Properties;
using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.Settings;
using gardaLia.ViewModels.SignMail;
using gardaLia.Views.Enumerations;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Phonebook
{
    /// <summary>
    /// CallTime satisfies ICallTime; DateGroup and ToString are built from it.
    /// </summary>
    public class MessageListItemVM : ViewModelBase, ICallTime
    {
        /// <summary>
        /// Raised only after a delete is confirmed and the service delete has been called, before
        /// the item is removed from the current list.
        /// </summary>
        public event Action Removing;

        private MessageListItem model;

        #region Constructors
        public MessageListItemVM(MessageListItem model)
        {
            // Update runs first so that model and the derived fields are set before any getter or
            // command predicate reads them; it does not use the commands, which are still null at
            // this point.
            Update(model);

            PlayVideoCommand = new BasicCommand(PlayVideo, CanPlayVideo);
            CallCommand = new RelayCommand(Call, CanCall);
            DeleteCommand = new RelayCommand(Delete, CanDelete);
            DirectSignMailCommand = new RelayCommand(SendDirectSignMail, CanSendDirectSignMail);
            AddToPhoneBookCommand = new RelayCommand(AddToPhoneBook, CanAddToPhoneBook);
            AddToExistingContactCommand = new RelayCommand(AddToExistingContact, CanAddToExistingContact);
            AddToBlockListCommand = new RelayCommand(AddToBlockList, CanAddToBlockList);
            RemoveFromBlockListCommand = new RelayCommand(RemoveFromBlockList, CanRemoveFromBlockList);

            // These are static events, so the handlers keep this instance reachable until Dispose
            // removes them.
            MessageService.MessageURLReceived += MessageService_MessageURLReceived;
            MessageService.MessageUrlListReceived += MessageService_MessageUrlListReceived;
            
            PropertyManager.DisplayContactImages.PropertyChanged += OnDisplayContactImagesChanged;
        }

        /// <summary>
        /// The list is replaced whenever the ItemId matches, even if URLs are already held; raising
        /// CanExecuteChanged lets the play button enable once a non-empty list arrives.
        /// </summary>
        void MessageService_MessageUrlListReceived(MessageListItem messageListItem, IList<MessageUrl> messageUrls)
        {
            if (messageListItem.ItemId == Model.ItemId)
            {
                this.messageUrls = messageUrls;
                PlayVideoCommand.RaiseCanExecuteChanged();
            }   
        }

        /// <summary>
        /// A single URL only seeds the list when none is held or the held list is empty, so it
        /// never overwrites a list delivered by the list event.
        /// </summary>
        void MessageService_MessageURLReceived(MessageListItem messageListItem, MessageUrl messageUrl)
        {
            if (messageListItem.ItemId == Model.ItemId)
            {
                if (messageUrls == null || messageUrls.Count == 0)
                {
                    messageUrls = new List<MessageUrl> { messageUrl };
                    PlayVideoCommand.RaiseCanExecuteChanged();
                }
            }
        }
        #endregion

        #region Event Handling
        private void OnDisplayContactImagesChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdatePhoto(); // update photo if setting changes
        }
        #endregion

        #region Public Properties

        public string ChannelShortName
        {
            get { return model.ChannelShortName; }
        }

        public string DialString 
        {
            get { return model.DialString; }
        }

        public string PreviewImageDownloadURL
        {
            get { return model.PreviewImageDownloadURL; }
        }

        /// <summary>
        /// Update leaves this empty when Name already shows the formatted number, so the number is
        /// not shown twice.
        /// </summary>
        string _formattedDialString;
        public string FormattedDialString 
        {
            get { return _formattedDialString; }
            set
            {
                _formattedDialString = value;
                OnPropertyChanged("FormattedDialString");
            }
        }

        public DialMethod DialType 
        {
            get
            {
                return model.DialType;
            }
        }

        public string InterpreterID
        {
            get { return model.InterpreterID; }
        }

        public bool IsProgramEpisode
        {
            get { return model.IsProgramEpisode; }
        }

        public int ItemId
        {
            get { return model.ItemId; }
        }

        public int MessageLength
        {
            get { return model.MessageLength; }
        }

        public MessageTypeEnum MessageType
        {
            get { return model.MessageTypeId; }
        }

        string name;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public string ProgramName
        {
            get { return model.ProgramName; }
        }

        /// <summary>
        /// The model time is converted to local time; ToLocalTime treats a DateTime with
        /// Unspecified kind as UTC.
        /// </summary>
        public DateTime CallTime
        {
            get { return model.Time.ToLocalTime(); }
        }

        bool isViewed;
        public bool IsViewed
        {
            get { return isViewed; }
            set
            {
                isViewed = value;
                OnPropertyChanged("IsViewed");
            }
        }

        bool _isDirectSignMail;
        public bool IsDirectSignMail
        {
            get { return _isDirectSignMail; }
            private set
            {
                if (_isDirectSignMail != value)
                {
                    _isDirectSignMail = value;
                    OnPropertyChanged("IsDirectSignMail");
                }
            }
        }

        TimeSpan _pausePoint;
        public TimeSpan PausePoint
        {
            get
            {
                return _pausePoint;
            }
            set
            {
                if (_pausePoint != value)
                {
                    _pausePoint = value;
                    OnPropertyChanged("PausePoint");
                }
            }
        }
        #endregion

        public MessageListItem Model { get { return model; } }

        bool _isBlocked;
        public bool IsBlocked
        {
            get { return _isBlocked; }
            set
            {
                if (_isBlocked != value)
                {
                    _isBlocked = value;
                    OnPropertyChanged("IsBlocked");
                }
            }
        }

        public string DateGroup
        {
            get { return TextUtilities.GetDateDividerBarText(CallTime); }
        }

        #region Commands
        public BasicCommand PlayVideoCommand { get; private set; }

        public ICommand CallCommand { get; set; }
        public ICommand AddToPhoneBookCommand { get; set; }
        public ICommand AddToExistingContactCommand { get; set; }
        public ICommand AddToBlockListCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand DirectSignMailCommand { get; set; }
        public ICommand RemoveFromBlockListCommand { get; set; }
        #endregion

        #region Command Availability
        /// <summary>
        /// False when no contact matched, so the null check keeps callers from dereferencing a
        /// missing contact.
        /// </summary>
        public bool IsDefaultContact
        {
            get { return ContactRepresentative != null && ContactRepresentative.IsDefaultContact; }
        }

        protected virtual bool CanDelete(object param)
        {
            return true;
        }

        protected virtual bool CanAddToPhoneBook(object param)
        {
            // Offered only for numbers that matched no contact in Update, and never for a blank
            // number.
            return ContactRepresentative == null && !string.IsNullOrWhiteSpace(DialString);
        }

        protected virtual bool CanAddToExistingContact(object param)
        {
            // Also needs a CallModel to hand over and at least one existing contact to add it to.
            return CallModel != null
                && PhonebookContactVM.HasContacts()
                && ContactRepresentative == null
                && !string.IsNullOrWhiteSpace(DialString);
        }

        protected virtual bool CanAddToBlockList(object param)
        {
            // The default contact can never be blocked, and an already blocked number is not
            // offered again.
            return CoreServicesModel.BlockListEnabled && !IsBlocked && !string.IsNullOrWhiteSpace(DialString) && !IsDefaultContact;
        }

        protected virtual bool CanRemoveFromBlockList(object param)
        {
            return CoreServicesModel.BlockListEnabled && IsBlocked;
        }
        #endregion

        /// <summary>
        /// The message is marked viewed before playback; the URL is chosen from messageUrls
        /// according to whether HEVC is allowed, and CanPlayVideo keeps this from running until
        /// that list is non-empty.
        /// </summary>
        private void PlayVideo()
        {
            TelemetryManager.Instance.SignMailUsage("Play Video");
            MessageServicesModel.MarkMessageAsViewed(model);
            var messageUrl = SignMailLogic.GetMessageUrl(messageUrls, NavigationPresenter.AllowHEVC);

            NavigationPresenter.ShowSignMail(this, messageUrl);
        }

        private bool CanPlayVideo()
        {
            return messageUrls != null && messageUrls.Count > 0;
        }

        private void Delete(object param)
        {
            TelemetryManager.Instance.SignMailUsage("Delete single SignMail");
            DeleteMessageListItem(model);
        }

        /// <summary>
        /// The parameter only selects the telemetry label: a SignMailInformationVM means the reply
        /// came from the player.
        /// </summary>
        private void SendDirectSignMail(object param)
        {
            if (param is SignMailInformationVM)
                TelemetryManager.Instance.SignMailPlayerUsage("Reply");
            else
                TelemetryManager.Instance.SignMailUsage("Reply to SignMail");
            CallServicesModel.SendSignMail(DialString, Name, GetDialSource());
        }

        /// <summary>
        /// DirectMail messages report ContactSignMail as the dial source, and every other type
        /// reports PhonebookSignMail.
        /// </summary>
        internal DialSource GetDialSource()
        {
            return IsDirectSignMail ? DialSource.ContactSignMail : DialSource.PhonebookSignMail;
        }

        /// <summary>
        /// Replies are disabled for interpreter messages (any non-blank InterpreterID), for the
        /// default contact and for blank numbers.
        /// </summary>
        private bool CanSendDirectSignMail(object obj)
        {
            return !string.IsNullOrWhiteSpace(DialString)
                && string.IsNullOrWhiteSpace(InterpreterID)
                && (ContactRepresentative == null || !ContactRepresentative.IsDefaultContact);
        }

        /// <summary>
        /// This is async void, so callers cannot await it; nothing happens for a null item or a
        /// declined confirmation.
        /// </summary>
        private async void DeleteMessageListItem(MessageListItem item)
        {
            if (item != null)
            {
                // The player is paused before the confirmation dialog so a message cannot keep
                // playing while the user decides.
                NavigationPresenter.PauseSignMailPlayerWindow(); // don't allow signMail to play
                var caption = Localize.GetString(LocalizationNames.INVESTIGATING_3);
                // The localized prompt gets the displayed Name inserted; the steps that follow run
                // in order: service delete, Removing, removal from the visible list, then clearing
                // the details panel.
                if (await MessageBoxEx.ShowConfirmation(string.Format(Localize.GetString(LocalizationNames.MESSAGE_CONFIRM_DELETE_MESSAGE), Name), caption))
                {
                    MessageServicesModel.DeleteSignMail(item);
                    Removing?.Invoke();
                    MainWindowPresenter.MainWindowVM.SignMailPanel.CurrentList.RemoveItem(this);
                    MainWindowPresenter.MainWindowVM.ClearDetailsPanel();
                }
            }
        }

        private void AddToPhoneBook(object param)
        {
            TelemetryManager.Instance.SignMailUsage("Add to Phonebook");
            // CallModel is set by every Update, so this guard only matters before one has run.
            if (CallModel != null)
                NavigationPresenter.AddContact(CallModel.Model);
        }

        private void AddToExistingContact(object param)
        {
            TelemetryManager.Instance.SignMailUsage("Add to Existing Contact");
            if (CallModel != null)
            {
                // The contact list receives the whole CallModel, which is either the generic call
                // item or the matched contact.
                CallListManager.Instance.ContactList.AddItemToExistingContact(CallModel);
            }
        }

        private async void AddToBlockList(object param)
        {
            TelemetryManager.Instance.SignMailUsage("Block Caller");
            // Awaited inside async void, so the command returns before the block finishes.
            if (CallModel != null)
                await NavigationPresenter.AddBlocked(CallModel);
        }

        /// <summary>
        /// The model's raw dial string is used, and the name is passed only when no contact
        /// matched; otherwise an empty string is sent.
        /// </summary>
        protected virtual void Call(object param)
        {
            if (param is SignMailInformationVM)
                TelemetryManager.Instance.SignMailPlayerUsage("Call Back");
            else
                TelemetryManager.Instance.SignMailUsage("Call");

            if (CallModel != null)
                CallServicesModel.StartCall(model.DialString, CallModel.Model, false, GetDialSource(), ContactRepresentative == null ? Name : string.Empty);
        }

        private bool CanCall(object obj)
        {
            return !string.IsNullOrWhiteSpace(DialString);
        }

        protected virtual void RemoveFromBlockList(object param)
        {
            TelemetryManager.Instance.SignMailUsage("Remove From Block List");
            // The blocked entry is found by exact string equality on DialString; if nothing
            // matches, nothing is removed.
            CallListItemVM contactToUnblock = CallListManager.Instance.BlockedCallers.FirstOrDefault(x => x.DialString.Equals(DialString));
            if (contactToUnblock != null)
            {
                NavigationPresenter.DeleteCallListItem(contactToUnblock.Model, Name);
            }
        }

        PhotoVM _photo;
        public PhotoVM Photo
        {
            get { return _photo; }
            private set
            {
                if (_photo != value)
                {
                    _photo = value;
                    OnPropertyChanged("Photo");
                }
            }
        }

        CallListItemVM callModel;
        public CallListItemVM CallModel
        {
            get { return callModel; }
            set
            {
                callModel = value;
                OnPropertyChanged("CallModel");
            }
        }

        /// <summary>
        /// Null means no URL list has arrived yet, and RequestMessageURL asks again only in that
        /// case; an empty list that has arrived stops further requests but keeps play disabled.
        /// </summary>
        private IList<MessageUrl> messageUrls;

        bool isSelected;
        /// <summary>
        /// Setting true asks for URLs each time, and the change is announced even when the value is
        /// unchanged.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                if (IsSelected)
                    RequestMessageURL();
                OnPropertyChanged("IsSelected");
            }
        }

        public EnabledUserSettingsVM EnabledSettings
        {
            get
            {
                return EnabledUserSettingsVM.Instance;
            }
        }

        public void RequestMessageURL()
        {
            if (messageUrls == null)
            {
                MessageService.MessageUrlListGet(Model);
            }
        }

        public bool IsVisible { get { return true; } }

        /// <summary>
        /// Replaces the model and re-announces the pass-through properties, then recomputes the
        /// contact match, name, call model, viewed, direct-mail and blocked flags, and photo, in
        /// that order.
        /// </summary>
        public void Update(MessageListItem model)
        {
            this.model = model;
            PausePoint = model.PausePoint;
            OnPropertyChanged("ItemId");
            OnPropertyChanged("ChannelShortName");
            OnPropertyChanged("DialString");
            OnPropertyChanged("DialType");
            OnPropertyChanged("InterpreterID");
            OnPropertyChanged("IsProgramEpisode");
            OnPropertyChanged("MessageLength");
            OnPropertyChanged("MessageType");
            OnPropertyChanged("ProgramName");
            OnPropertyChanged("Time");
            // The cleaned number is used only for the contact lookups; display formatting and the
            // blocked check use the raw model dial string.
            var cleanDial = TextUtilities.FormatDialStringForCore(TextUtilities.FormatDialStringForCore(model.DialString));
            // A phonebook match sets InAddressBook; only without one is the user's own number
            // checked, so a match on your own number leaves InAddressBook false.
            ContactRepresentative = PhonebookContactVM.GetContact(cleanDial);
            InAddressBook =  ContactRepresentative != null ? true : false;
            if (!InAddressBook)
                ContactRepresentative = PhonebookContactVM.GetMyPhoneContact(cleanDial);//checks to see if its my phone number
            // Example: with no contact, and model.Name either empty or equal to DialString, Name
            // becomes the formatted number and FormattedDialString stays empty; with a real name,
            // Name is that name and the formatted number is shown separately.
            if (ContactRepresentative == null && (string.IsNullOrEmpty(model.Name) || model.Name == model.DialString))
            {
                FormattedDialString = string.Empty;
                Name = TextUtilities.FormatDialString(model.DialString);
            }
            else
            {
                FormattedDialString = TextUtilities.FormatDialString(model.DialString);
                Name = model.Name;
            }

            if (ContactRepresentative == null) 
            {
                // Without a contact, a generic call item is built from the model's name and number
                // so the call, add and block commands still have an object to act on.
                var cli = new CallListItem { Name = model.Name, DialString = model.DialString };
                CallModel = new GenericCallListItemVM();
                CallModel.Update(cli);
            }
            else
            {
                CallModel = ContactRepresentative;
            }

            IsViewed = model.Viewed;
            IsDirectSignMail = model.MessageTypeId == MessageTypeEnum.DirectMail;
            
            // Update whether this is a blocked caller
            bool isBlocked = false;
            // The check is an exact match against the raw model dial string; it stops at the first
            // match.
            foreach (var blockedCaller in CallListManager.Instance.BlockedCallers)
            {
                if (blockedCaller.DialString == model.DialString)
                {
                    isBlocked = true;
                    break;
                }
            }
            IsBlocked = isBlocked;

            // The ContactRepresentative setter already refreshes the photo when the contact
            // changes; this call also covers an unchanged contact and the other fields set above.
            UpdatePhoto();

            // A matched contact's display name overrides the name chosen above; this runs last so
            // nothing else overwrites it.
            if (ContactRepresentative != null)
            {
                Name = ContactRepresentative.DisplayName;
            }
        }

        /// <summary>
        /// This is async void and is started from several places; the default icon is used when
        /// contact images are turned off or no contact matched, otherwise the contact's photo is
        /// awaited.
        /// </summary>
        private async void UpdatePhoto()
        {
            if (!PropertyManager.DisplayContactImages.Value || ContactRepresentative == null)
            {
                Photo = GetDefaultPhoto();
            }
            else
            {
                Photo = await ContactPhotoManager.Instance.GetPhoto(ContactRepresentative.Model);
            }
        }

        internal PhotoVM GetDefaultPhoto()
        {
            IconSettingsVM vcoSettings = null;

            // The icon depends only on the message type; each of the four listed types gets its
            // own icon with the same three brush resource names.
            switch (model.MessageTypeId)
            {
                // Video message.
                case MessageTypeEnum.ScribeInbox:
                    vcoSettings = new IconSettingsVM(IconTypes.Video, "ThemeHighlightWindowTextBrush", "ControlBrush", "Transparent");
                    break;

                // Voice message.
                case MessageTypeEnum.CarbonInbox:
                    vcoSettings = new IconSettingsVM(IconTypes.Telephone, "ThemeHighlightWindowTextBrush", "ControlBrush", "Transparent");
                    break;

                //ASL Hub
                case MessageTypeEnum.AslHubMDN:
                    vcoSettings = new IconSettingsVM(IconTypes.Hub, "ThemeHighlightWindowTextBrush", "ControlBrush", "Transparent");
                    break;

                // Interpreter message.
                case MessageTypeEnum.InterpreterInbox:
                    vcoSettings = new IconSettingsVM(IconTypes.RemoteInterpreter, "ThemeHighlightWindowTextBrush", "ControlBrush", "Transparent");
                    break;

                default:
                    // For other types, the silhouette is used when contact images are enabled,
                    // since UpdatePhoto then comes here only when no contact matched; with images
                    // disabled, a videophone icon is used.
                    vcoSettings = PropertyManager.DisplayContactImages.Value ?
                        IconSettingsVM.Silhouette :
                        new IconSettingsVM(IconTypes.Videophone, "ThemeHighlightWindowTextBrush", "ControlBrush", "Transparent");
                    break;
            }

            return new PhotoVM(vcoSettings, string.Empty);
        }

        /// <summary>
        /// Only Name and IsViewed are written back, so the model's name may become a contact
        /// display name or a formatted number set by Update.
        /// </summary>
        public void Save()
        {
            model.Name = Name;
            model.Viewed = IsViewed;
        }

        /// <summary>
        /// A change of contact refreshes the photo before the change is announced.
        /// </summary>
        public PhonebookContactVM ContactRepresentative
        {
            get { return _contactRepresentative; }
            set
            {
                if (_contactRepresentative != value)
                {
                    _contactRepresentative = value;
                    UpdatePhoto();
                    OnPropertyChanged("ContactRepresentative");
                }
            }
        }
        PhonebookContactVM _contactRepresentative;

        bool inAddressBook;
        public bool InAddressBook
        {
            get
            {
                return inAddressBook;
            }
            set
            {
                inAddressBook = value;
                OnPropertyChanged("InAddressBook");
            }
        }

        /// <summary>
        /// This is a substring match on the raw dial string, using String.Contains, which compares
        /// ordinally and so is case-sensitive.
        /// </summary>
        internal bool Filter(string filter)
        {
            return DialString.Contains(filter);
        }

        #region Cleanup

        /// <summary>
        /// Removes exactly the three handlers added in the constructor, so the static services stop
        /// holding this instance.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            MessageService.MessageURLReceived -= MessageService_MessageURLReceived;
            MessageService.MessageUrlListReceived -= MessageService_MessageUrlListReceived;
            PropertyManager.DisplayContactImages.PropertyChanged -= OnDisplayContactImagesChanged;
        }
        #endregion
        #region Overrides

        public override string ToString()
        {
            // Uses the local CallTime with short date and time formats from the current culture;
            // FormattedDialString may be empty here.
            return Name + " " + FormattedDialString + " " + CallTime.ToShortDateString() + " " + CallTime.ToShortTimeString();
        }
        #endregion

        internal MessageUrl GetMessageUrl(bool allowHEVC)
        {
            // Makes the same URL choice as PlayVideo from the current messageUrls, but the caller
            // supplies the HEVC flag.
            return SignMailLogic.GetMessageUrl(messageUrls, allowHEVC);
        }
    }
}
