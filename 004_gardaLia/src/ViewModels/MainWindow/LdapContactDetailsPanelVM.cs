/*
 * Presents one LDAP directory contact in the details panel. The public constructor links the
 * contact as the call item, loads its photo, sets the contact's representative as the inherited
 * history list's filter, and builds a phone-number list. The directory's display name is copied
 * from a shared property and kept in step with it. Change notifications for the contact's
 * ContactPhoneNumbers rebuild the numbers. Dispose must run to detach both handlers and dispose
 * the current number view models.
 */
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.Phonebook;
using gardaLia.ViewModels.Phonebook.Items;
using gardaLia.Views.Localization;
using System;
using System.ComponentModel;
using System.Linq;

namespace gardaLia.ViewModels.MainWindow
{
    public class LdapContactDetailsPanelVM : ContactDetailsVM
    {
        #region fields
        private LdapContactVM contact;
        private string _directoryDisplayName;
        private bool _showCallHistory;

        #endregion

        #region properties

        /// <summary>
        /// Shared setup that the public constructor chains to. It subscribes to the directory name
        /// first, then seeds the current value, so the property is set even if no change ever
        /// fires.
        /// </summary>
        private LdapContactDetailsPanelVM()
        {
            PropertyManager.LDAPDirectoryDisplayName.PropertyChanged += DirectoryDisplayNameChanged;
            DirectoryDisplayName = PropertyManager.LDAPDirectoryDisplayName.Value;
        }

        public LdapContactDetailsPanelVM(LdapContactVM ldapContact) : this()
        {

            ShowCallHistory = true;
            // CallItem must be set before UpdateContactPhoto, which reads CallItem.Model.
            // Likewise, contact is assigned before UpdatePhoneNumbers reads it.
            CallItem = ldapContact;
            this.contact = ldapContact;
            IsDefaultContact = true;
            UpdateContactPhoto();
            HistoryList.Filter = ldapContact.ContactRepresentative;
            contact.PropertyChanged += ContactPropertyChanged;
            UpdatePhoneNumbers();
        }

        private async void UpdateContactPhoto()
        {
            ContactPhoto = await ContactPhotoManager.Instance.GetPhoto(CallItem.Model);
        }

        public string DirectoryDisplayName
        {
            get { return _directoryDisplayName; }
            set
            {
                if (_directoryDisplayName != value)
                {
                    _directoryDisplayName = value;
                    OnPropertyChanged(nameof(DirectoryDisplayName));
                }
            }
        }

        private string Header
        {
            get
            {
                string statusText = Localize.GetString(LocalizationNames.sINIDirectory);
                // Joins the two parts with a single space, so a name of "Corp" gives "Corp "
                // followed by the localized directory text.
                return (DirectoryDisplayName + " " + statusText);
            }
        }

        public bool ShowCallHistory
        {
            get { return _showCallHistory; }
            set
            {
                if (_showCallHistory != value)
                {
                    _showCallHistory = value;
                    OnPropertyChanged(nameof(ShowCallHistory));
                }
            }
        }


        #endregion

        #region events

        private void DirectoryDisplayNameChanged(object sender, PropertyChangedEventArgs e)
        {
            DirectoryDisplayName = PropertyManager.LDAPDirectoryDisplayName.Value;
        }
        #endregion

        #region methods

        public override void Dispose()
        {
            base.Dispose();

            PropertyManager.LDAPDirectoryDisplayName.PropertyChanged -= DirectoryDisplayNameChanged;
            contact.PropertyChanged -= ContactPropertyChanged;
            DisposePhoneNumbers();
        }

        private void DisposePhoneNumbers()
        {
            foreach (ContactPhoneNumberVM number in PhoneNumbers)
                number.Dispose();
        }

        private void ContactPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LdapContactVM.ContactPhoneNumbers))
                UpdatePhoneNumbers();
        }

        /// <summary>
        /// Disposes the old number view models before replacing the collection. It then wraps each
        /// number in an LdapPhoneNumberVM tagged with DialSource.LDAP, sorted ascending by Type.
        /// </summary>
        private void UpdatePhoneNumbers()
        {
            DisposePhoneNumbers();

            PhoneNumbers = new Common.ViewModels.ViewModelCollection<ContactPhoneNumberVM>(
                contact.ContactPhoneNumbers.OrderBy(pn => pn.Type).Select(pn => new LdapPhoneNumberVM(pn, DialSource.LDAP))
                );
        }
        #endregion
    }
}
