using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.ViewModels.Phonebook;
using gardaLia.ViewModels.Phonebook.Items;
using gardaLia.ViewModels.Settings;

namespace gardaLia.ViewModels.MainWindow
{
    /// <summary>
    /// Shows item info for a contact details view
    /// </summary>
    public class ContactDetailsVM : DetailsPanelVM
    {
        private ViewModelCollection<ContactPhoneNumberVM> _phoneNumbers;
        private bool _isDefaultContact;
        private ViewModelBase contactPhoto;
        private EnabledUserSettingsVM enabledSettings = EnabledUserSettingsVM.Instance;

        /// <summary>
        /// Creates a new instance of contact details vm for derived classes
        /// </summary>
        protected ContactDetailsVM()
        {
            // Both collections are created before any constructor body runs, so the public
            // constructor and derived classes can add to them without null checks.
            HistoryList = new ContactHistoryListVM();
            PhoneNumbers = new ViewModelCollection<ContactPhoneNumberVM>();
        }

        /// <summary>
        /// Creates a new instance of a contact details vm for closing the edit panel for display
        /// </summary>
        /// <param name="info">Call list item info</param>
        public ContactDetailsVM(CallListItemVM info)
            : this()
        {
            // With a null info, PhoneNumbers stays empty and ContactPhoto stays null.
            this.CallItem = info;
            // if the item is a phonebook contact, display all their phone numbers, rather than a default number
            if (info is PhonebookContactVM contact)
            {
                IsDefaultContact = contact.IsDefaultContact;
                if (contact.IsDefaultContact)
				{
                    // Default contacts get their photo shown as is; only other contacts get the
                    // ChangeContactPhotoVM wrapper.
                    ContactPhoto = contact.Photo;
				}
                else
				{
                    ContactPhoto = new ChangeContactPhotoVM(contact.Photo, contact);
				}
                HistoryList.Filter = contact;
                // display all of the contact's phonenumbers
                foreach (ContactPhoneNumber number in contact.ContactPhoneNumbers)
                {
                    // DialSource is virtual and is read here during construction, so an override
                    // runs before the derived constructor body and must not depend on derived
                    // fields.
                    var numVm = new ContactPhoneNumberVM(number, DialSource);
                    if (IsDefaultContact)
                    {
                        // Default contacts show no number type and no favorite star.
                        numVm.PhoneNumberType = null;
                        numVm.HideFavoriteIcon = true;
                    }
                    PhoneNumbers.Add(numVm);
                }
            }
            else if (info != null)
            {
                if (info.ContactRepresentative != null)
                {
                    IsDefaultContact = info.ContactRepresentative.IsDefaultContact;
                    ContactPhoto = info.ContactRepresentative.Photo;
                    // The history filter is only set when a representative contact exists;
                    // otherwise the history list is left unfiltered.
                    HistoryList.Filter = info.ContactRepresentative;
                }
                else
                {
                    // No contact behind this item, so a silhouette placeholder is shown with an
                    // empty name.
                    ContactPhoto = new PhotoVM(IconSettingsVM.Silhouette, string.Empty);
                }
                // just display a default number
                PhoneNumbers.Add(new ContactPhoneNumberVM(DialSource)
                {
                    DialString = CallItem.GetDefaultDialString(),
                    PhoneNumberType = CallItem.PhoneType,
                    IsFavorite = false,
                    HideFavoriteIcon = true
                });
            }
        }

        /// <summary>
        /// returns the DialSource of the contact panel, this should be overridden if it is not the CallList
        /// </summary>
        protected virtual DialSource DialSource
		{
            get
			{
                return DialSource.CallList;
			}
		}

        /// <summary>
        /// The list of phone numbers for this contact
        /// </summary>
        public ViewModelCollection<ContactPhoneNumberVM> PhoneNumbers
        {
            get { return _phoneNumbers; }
            set
            {
                if (_phoneNumbers != value)
                {
                    _phoneNumbers = value;
                    OnPropertyChanged(nameof(PhoneNumbers));
                }
            }
        }

        /// <summary>
        /// determines if this is a default contact, does not contain ViewModes or Favorites header,
        /// and should not display the favorites star icon
        /// </summary>
        public bool IsDefaultContact
        {
            get
            {
                return _isDefaultContact;
            }
            set
            {
                if (_isDefaultContact != value)
                {
                    _isDefaultContact = value;
                    OnPropertyChanged(nameof(IsDefaultContact));
                }
            }
        }

        /// <summary>
        /// Enabled User Settings from the Core
        /// </summary>
        public EnabledUserSettingsVM EnabledSettings
        {
            get
            { return enabledSettings; }
        }

        /// <summary>
        /// The selected call list item, which contains the contact, if one is available
        /// </summary>
        public CallListItemVM CallItem { get; set;}

        /// <summary>
        /// The contact history list
        /// </summary>
        public ContactHistoryListVM HistoryList { get; set; }

        /// <summary>
        /// The photo for this contact
        /// </summary>
        public ViewModelBase ContactPhoto
        {
            get
            { return this.contactPhoto; }
            set
            {
                // Raises a change on every assignment, even when the same photo is set again.
                this.contactPhoto = value;
                OnPropertyChanged(nameof(this.ContactPhoto));
            }
        }
    }
}
