namespace gardaLia.ViewModels.Phonebook
{
    #region Using Directives

    using Common.ViewModels;
    using Engine;
    using gardaLia.ViewModels.AddToExistingContact;
    using Settings;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Views.Localization;

    using Managers;
    using ViewModels;

    #endregion Using Directives

    /// <summary>
    /// Stores a list of callllist
    /// </summary>
    public class ContactListManagerVM : BaseCallListVM
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactListManagerVM"/> class.
        /// </summary>
        public ContactListManagerVM()
            : base()
        {
        }

        #endregion Constructors

        #region Public Methods

        public static string RemoveNonStandardCharacters(string name)
        {
            // calling methods like ToUpper can translate, for example, a cyrillic letter into the nearest 'a'.  Not 
            // dangerous, but it's incomplete.  Instead we'll convert all non-utf8 characters into characters that match
            // the target string.

            // one disadvantage to this is that the string gets saved in a slightly degraded way, but I don't care enough right now
            // to force core to receive characters that is doesn't like
            byte[] utfBytes = Encoding.GetEncoding("ISO-8859-8").GetBytes(name);

            name = Encoding.UTF8.GetString(utfBytes);

            return name;
        }

        public async void SaveAndShowContact(CallListItem contact)
        {
            // break up any characters that won't make it to core in a reasonable fashion
            if (!string.IsNullOrEmpty(contact.Name))
            {
                contact.Name = RemoveNonStandardCharacters(contact.Name);
            }
            if (!string.IsNullOrEmpty(contact.CompanyName))
            {
                contact.CompanyName = RemoveNonStandardCharacters(contact.CompanyName);
            }

            // saving an existing contact
            if (contact.ItemId > 0)
            {
                // The handlers are declared as null first so that each lambda can refer to itself
                // and to its partner when unsubscribing.
                Action<string> ContactChanged = null;
                Action onContactEditError = null;

                ContactChanged = (ID) =>
                {
                    // ContactItemChanged fires for any contact. Only the change whose ID matches
                    // this contact is acted on, and then both handlers detach.
                    if (ID.Equals(contact.ItemId.ToString()))
                    {
                        ContactVM contactVM = CallListManager.Instance.ContactList.GetCallListItem(contact) as ContactVM;

                        if (contactVM != null)
                        {
                            lock (BackingCallList)
                            {
                                // Removing and re-adding moves the contact to the end of the list
                                // and raises collection notifications for the edited entry.
                                BackingCallList.Remove(contactVM);
                                BackingCallList.Add(contactVM);
                            }
                        }

                        MainWindowPresenter.MainWindowVM.ShowContactDetails(contactVM);

                        //// this is a uro contact we just received a change and we don't want to listen anymore
                        CoreService.ContactItemChanged -= ContactChanged;
                        VideoPhoneEngine.Instance.Contacts.ContactEditError -= onContactEditError;
                    }
                };

                onContactEditError = new Action(async () =>
                {
                    await MessageBoxEx.Show(Localize.GetString(LocalizationNames.ErrorCouldNotSaveContact));

                    ConferenceManager.RequestHeartbeat();

                    //// this is a uro contact we just received an error and we don't want to listen anymore
                    CoreService.ContactItemChanged -= ContactChanged;
                    VideoPhoneEngine.Instance.Contacts.ContactEditError -= onContactEditError;
                });

                // subscribe to events
                CoreService.ContactItemChanged += ContactChanged;
                VideoPhoneEngine.Instance.Contacts.ContactEditError += onContactEditError;

                // saving an existing contact
                if (!CoreServicesModel.SaveCallListItem(contact, true))
                {
                    MainWindowPresenter.MainWindowVM.ClearDetailsPanel();

                    // unsubscribe from events
                    CoreService.ContactItemChanged -= ContactChanged;
                    VideoPhoneEngine.Instance.Contacts.ContactEditError -= onContactEditError;
                }
            }

            // saving a new contact
            else
            {
                Action<string> ContactAdded = null;
                Action onContactAddedError = null;

                // a callback to catch the new contact in the core list
                ContactAdded = (ID) =>
                {
                    CallListItem newContact = CallListManager.Instance.ContactList.GetItem(ID);
                    ContactVM newContactVM = CallListManager.Instance.ContactList.GetCallListItem(newContact) as ContactVM;

                    MainWindowPresenter.MainWindowVM.ShowContactDetails(newContactVM);

                    // unsubscribe from events
                    CoreService.ContactItemAdd -= ContactAdded;
                    VideoPhoneEngine.Instance.Contacts.ContactAddError -= onContactAddedError;
                };

                onContactAddedError = new Action(async () =>
                {
                    await MessageBoxEx.Show(Localize.GetString(LocalizationNames.ErrorCouldNotAddContact));

                    ConferenceManager.RequestHeartbeat();

                    // unsubscribe from events
                    CoreService.ContactItemAdd -= ContactAdded;
                    VideoPhoneEngine.Instance.Contacts.ContactAddError -= onContactAddedError;
                });

                // subscribe to events
                CoreService.ContactItemAdd += ContactAdded;
                VideoPhoneEngine.Instance.Contacts.ContactAddError += onContactAddedError;

                // core function
                if (!await NavigationPresenter.SaveCallListItem(contact))
                {
                    CoreService.ContactItemAdd -= ContactAdded;
                    VideoPhoneEngine.Instance.Contacts.ContactAddError -= onContactAddedError;
                }
            }
        }

        //-------------------------------------------------------------
        //
        // AddItemToExistingContact
        //
        //-------------------------------------------------------------
        // Description: This function will add a new phone number
        //   to an existing contact - and prompt the user to edit
        //   the contact afterwards
        //-------------------------------------------------------------
        #region AddItemToExistingContact
        public async void AddItemToExistingContact(CallListItemVM originalItem)
        {
            if (originalItem != null)
            {
                // Check to see if there are preexisting contacts....
                // If not ..than go to the 'add contact' screen
                // that is modal with the new information.....
                if (ItemCount < 1)
                {
                    AddCallListItem(originalItem.Model);
                    return;
                }

                // This preexisting contacts so...ask the user to add or create a new contact....
                var existingContact = PhonebookContactVM.GetContact(TextUtilities.FormatDialStringForCore(originalItem.DialString));

                // If the number already belongs to a contact, the user must confirm first.
                // Declining aborts the merge.
                if (existingContact != null)
                {
                    var warning = String.Format(Localize.GetString(LocalizationNames.ActionAddContactToExisting), existingContact.DisplayName);
                    var warning2 = Localize.GetString(LocalizationNames.LabelConfirm);

                    if (!await MessageBoxEx.ShowConfirmation(warning, warning2))
                    {
                        return;
                    }
                }

                // let the user select a list of contacts to add the call to
                AddToExistingContactVM.AddToExistingContact(originalItem);
            }
        }
        #endregion
        //-------------------------------------------------------------
        //
        // End of AddItemToExistingContact
        //
        //-------------------------------------------------------------

        #endregion Public Methods

        #region Internal Methods

        //-------------------------------------------------------------
        //
        // Reset
        //
        //-------------------------------------------------------------
        // Description: Resets the list with a new set of data
        //-------------------------------------------------------------
        #region Reset
        internal override void Reset(List<CallListItem> list)
        {
            // The caller's list is copied so that appending the default entries does not change
            // it.
            var tmpList = new List<CallListItem>(list);

            // always add the default contacts
            tmpList.Add(CoreServicesModel.DefaultTordelorVRSContact);
            tmpList.Add(CoreServicesModel.DefaultTordelorVRS_SpanishContact);
            tmpList.Add(CoreServicesModel.DefaultCIRContact);
            tmpList.Add(CoreServicesModel.DefaultDeprecatedCIRContact0);
            tmpList.Add(CoreServicesModel.DefaultDeprecatedCIRContact1);
            tmpList.Add(CoreServicesModel.DefaultVriContact);
            tmpList.Add(CoreServicesModel.Default911Contact);
            tmpList.Add(CoreServicesModel.Default411Contact);

            base.Reset(tmpList);
        }
        #endregion
        //-------------------------------------------------------------
        //
        // End of Reset
        //
        //-------------------------------------------------------------
        #endregion Internal Methods

        /// <summary>
        /// Gets the contact item.
        /// </summary>
        /// <param name="ID">The ID.</param>
        /// <returns></returns>
        protected override CallListItem GetItem(string ID)
        {
            return CoreService.GetContact(ID);
        }

        public PhonebookContactVM GetDuplicateContactItem(CallListItem item)
        {
            // fetch all dial strings for this item
            List<string> dialStrings = new List<string>();
            // Only the V, C and M numbers are compared. Blank ones are skipped, so an item with no
            // numbers never matches anything.
            PhoneNumberType[] types = { PhoneNumberType.V, PhoneNumberType.C, PhoneNumberType.M };
            foreach (var type in types)
            {
                string unformattedDialString = item.PhoneNumberGet(type);
                if (!String.IsNullOrWhiteSpace(unformattedDialString))
                {
                    dialStrings.Add(unformattedDialString);
                }
            }

            foreach (var callItem in this)
            {
                foreach (string dialString in dialStrings)
                {
                    if (callItem.ContainsDialString(dialString))
                    {
                        // The first contact that holds any of the numbers is returned, in list
                        // order.
                        return callItem as PhonebookContactVM;
                    }
                }
            }

            return null;
        }

        internal override void Update(string dialString)
        {
            lock (BackingCallList)
            {
                foreach (CallListItemVM item in BackingCallList)
                {
                    if (item.DialString == dialString)
                    {
                        item.Update(item.Model);
                    }
                }
            }
        }

        internal void Update(CallListItem model)
        {
            if (model != null)
            {
                Update(model, model.ItemId);
            }
        }

        /// <summary>
        /// Gets the item view model.
        /// </summary>
        /// <param name="callListItem">The call list item.</param>
        /// <returns></returns>
        protected override CallListItemVM GetItemViewModel(CallListItem callListItem)
        {
            return new PhonebookContactVM(callListItem);
        }

        public IEnumerable<CallListItemVM> DefaultContacts
        {
            get
            {
                lock (BackingCallList)
                {
                    // This is a deferred query. It runs when the caller enumerates it, after the
                    // lock has already been released.
                    var theseDefaultContacts = BackingCallList.Where(item => item.ContactRepresentative != null && item.ContactRepresentative.IsDefaultContact && item.IsVisible);
                    return theseDefaultContacts;
                }
            }
        }
    }
}
