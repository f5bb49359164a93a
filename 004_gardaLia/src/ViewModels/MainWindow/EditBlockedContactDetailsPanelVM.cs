using Common;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.Models;
using gardaLia.ViewModels.Phonebook;
using gardaLia.Views.Localization;
using System.Collections.Generic;
using System.Windows.Input;

namespace gardaLia.ViewModels.MainWindow
{
    /// <summary>
    /// A View Model for the BlockedContactDetail
    /// </summary>
    public class EditBlockedContactDetailsPanelVM : DetailsPanelVM
    {
        /// <summary>
        /// One name is used both for change notification and for matching in IsPropertyValid and
        /// GetErrorMessage, so they cannot drift apart.
        /// </summary>
        private const string PHONE_NUMBER = nameof(PhoneNumber);
        private string _description = string.Empty;
        private bool _isNewContact;
        private string _phoneNumber;
        private CallListItemVM _callListItem;
        private readonly PhoneBookPanelVM PhonebookPanel;

        private static readonly IEnumerable<string> ValidatedProperties = new []
        {
            PHONE_NUMBER
        };

        /// <summary>
        /// Create a BlockedContactDetailVM for a new item
        /// </summary>
        /// <param name="phonebookPanel">PhonebookPanel which populates blocklist</param>
        public EditBlockedContactDetailsPanelVM(PhoneBookPanelVM phonebookPanel) : base(ValidatedProperties)
        {
            this.PhonebookPanel=phonebookPanel;
            CancelCommand = new RelayCommand(Cancel);
            // Shared by both constructors.
            UseSaveTimer = true;
        }

        /// <summary>
        /// Create a BlockedContactDetailVM for an existing item
        /// </summary>
        /// <param name="callListItem">Selected item</param>
        /// <param name="phonebookPanel">PhonebookPanel which populates blocklist</param>
        public EditBlockedContactDetailsPanelVM(CallListItem callListItem, PhoneBookPanelVM phonebookPanel) : this(phonebookPanel)
        {
            // The model is wrapped in a new BlockListItemVM, not the instance shown in the blocked
            // list.
            CallListItem = new BlockListItemVM();
            CallListItem.Update(callListItem);

            Description = CallListItem.DisplayName;
            // Goes through the PhoneNumber setter, so the stored number may be reformatted.
            PhoneNumber = CallListItem.GetDefaultDialString();
        }

        /// <summary>
        /// Command to cancel call blocking action
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Bool determining if this is a new contact
        /// </summary>
        public bool IsNewContact
        {
            get { return _isNewContact; }
            // Header is derived from IsNewContact, so its change is raised as well.
            set { if (_isNewContact != value) { _isNewContact = value; OnPropertyChanged(nameof(IsNewContact)); OnPropertyChanged(nameof(Header)); } }
        }

        /// <summary>
        /// Contact descripton
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { if (_description != value) { _description = value; OnPropertyChanged(nameof(Description)); } }
        }

        /// <summary>
        /// Contact phone number
        /// </summary>
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                if (_phoneNumber != value)
                {
                    // A value that passes ValidateBlock is kept as typed; anything else is reduced
                    // to digits first, so "(555) 123-4567" becomes "5551234567" before
                    // ReformatPhoneNumber.
                    if(Validator.ValidateBlock(value))
                    {
                        //Don't want to do any changes if what we're passing in is actually valid;
                        _phoneNumber = value;
                    }
                    else
                        _phoneNumber = ReformatPhoneNumber(TextUtilities.RemoveNonNumeric(value));

                    OnPropertyChanged(PHONE_NUMBER);
                }
            }
        }

		/// <summary>
		/// Gets the header for the panel. New List vs. Edit
		/// </summary>
		public string Header
        {
            get
            {
                if(IsNewContact)
                return Localize.GetString(LocalizationNames.BlockedContactHeaderNew);
                else
                    return Localize.GetString(LocalizationNames.BlockedContactHeader);
            }
        }

        /// <summary>
        /// The CallListItemVM
        /// </summary>
        public CallListItemVM CallListItem { get { return _callListItem; } set { if (_callListItem != value) { _callListItem = value; OnPropertyChanged(nameof(this.CallListItem)); } } }

        /// <summary>
		/// Cancel and go back to the blocked contact details panel
		/// </summary>
		/// <param name="obj">Cancel command callback parameter</param>
        private void Cancel(object obj)
        {
            // Returns to the details of the selected blocked item only when the phonebook is
            // showing blocked callers and a BlockListItemVM is selected; every other case,
            // including a null panel, clears the details panel.
            var blockedCallersVm = PhonebookPanel?.CurrentList as BlockedCallersVM;
            if(blockedCallersVm is BlockedCallersVM)
            {
                BlockListItemVM blockedCallerItemVm = blockedCallersVm.SelectedItem as BlockListItemVM;
                if (blockedCallerItemVm is BlockListItemVM)
                {
                    MainWindowPresenter.MainWindowVM.ShowBlockedContactDetails(blockedCallerItemVm);
                    return;
                }
            }
            MainWindowPresenter.MainWindowVM.ClearDetailsPanel();
        }

        /// <summary>
        /// Check for validity of individual propert/ies
        /// </summary>
        /// <param name="propertyName">Name of property to check</param>
        protected override bool IsPropertyValid(string propertyName)
        {
            if (propertyName == PHONE_NUMBER)
            {
                // Validity comes from GetErrorMessage, so rules only need to be added there.
                return string.IsNullOrEmpty(GetErrorMessage(propertyName));
            }

            return base.IsPropertyValid(propertyName);
        }

        /// <summary>
        /// Returns an error message, if any, for the given property name
        /// </summary>
        /// <param name="propertyName">Name of property to check</param>
        protected override string GetErrorMessage(string propertyName)
        {
            if (propertyName == PHONE_NUMBER)
            {
                // Checks run in order and the first failure wins: required, at most 50 characters
                // (50 passes, 51 fails), not a number held by a contact with a negative ItemId,
                // and not one of the user's own numbers.
                if (string.IsNullOrWhiteSpace(PhoneNumber))
                {
                    return Localize.GetString(LocalizationNames.BlockedContactValidationRequired);
                }
                if (PhoneNumber.Length > 50)
                {
                    return Localize.GetString(LocalizationNames.BlockedContactValidationTooBig);
                }
                var callListItem = CallListManager.Instance.ContactList.FindMatchingNumber(PhoneNumber);
                if (callListItem != null && callListItem.ItemId < 0)
                {
                    return Localize.GetString(LocalizationNames.BlockedContactValidationIsContact);
                }
                if (CoreServicesModel.IsOneOfMyNumbers(PhoneNumber))
                {
                    return Localize.GetString(LocalizationNames.BlockedContactValidationIsMyNumber);
                }
            }

            return base.GetErrorMessage(propertyName);
        }

        /// <summary>
        /// Reformat phone number to standard 9999999999 number
        /// </summary>
        /// <param name="phoneNumber">Phone number to reformat</param>
        private string ReformatPhoneNumber(string phoneNumber)
        {
            string formattedNumber;
            // Falls back to the input unchanged when the number is not valid or reformatting
            // fails.
            if (ConferenceManager.IsPhoneNumberValid(phoneNumber)
                && ConferenceManager.PhoneNumberReformat(phoneNumber, out formattedNumber))
            {
                return formattedNumber;
            }
            return phoneNumber;
        }

		/// <summary>
		/// We have updated the contact list item and can update the item now
		/// </summary>
		protected override async void OnValidationSucceeded()
        {
            // An ItemId of 0 is used when no existing item was loaded, i.e. when the new-item
            // constructor was used.
            var item = new CallListItem()
            {
                Type = CallListType.BlockList,
                Name = Description.Trim(),
                DialString = PhoneNumber,
				ItemId = CallListItem == null ? 0 : (int)CallListItem.ItemId
            };
           // The method is async void, so whoever triggered validation does not wait for the save
           // to finish.
           await CallListManager.Instance.BlockedCallers.SaveAndShowBlockedItem(item);
        }
    }
}
