/*
 * Contact view model for a directory entry, with phonebook, delete and add-to-existing actions
 * turned off and block-list actions tied to the block list being enabled. It also serves as a
 * FavoriteVM's directory representative. SetUnavailable fills its model with placeholder data, and
 * Update with an LdapItem fills it from the directory. Both then rebuild this view model and copy
 * its dial string and display name into the favorite. Its search filter contains dial strings
 * only.
 */
using Common.ViewModels;
using gardaLia.DataModels.Ldap;
using gardaLia.Engine;

using gardaLia.Managers;
using System;
using System.Collections.Generic;
using System.Windows;

using gardaLia.Views.Localization;
using System.Text;
using System.Windows.Controls;
using gardaLia.ViewModels.Phonebook.Items;

namespace gardaLia.ViewModels.Phonebook
{
    public class LdapContactVM : ContactVM
    {
        #region Private Members

        /// <summary>
        /// Compared with the current time by FavoriteVM's timer; this class never assigns it.
        /// </summary>
        internal DateTimeOffset ExpirationDate;
        private string _alphabetGroup;

        #endregion Private Members

        #region Constructor

        public LdapContactVM(CallListItem callListItem)
        { 
            ContactPhoneNumbers = new ViewModelCollection<ContactPhoneNumber>();
            Update(callListItem);
        }
        #endregion Constructor

        #region Public Members

        /// <summary>
        /// Set by SetUnavailable and cleared by the LdapItem update; FavoriteVM.UpdateLDAP uses it
        /// to decide which transition to apply.
        /// </summary>
        internal bool IsUnavailable { get; private set; }

        protected override bool CanAddToExistingContact(object param) { return false; }

        protected override bool CanAddToBlockList(object param)
        {
          return (!IsBlocked && CoreServicesModel.BlockListEnabled);
        }

        protected override bool CanRemoveFromBlockList(object param)
        {
          return (IsBlocked && CoreServicesModel.BlockListEnabled);
        }

        protected override bool CanAddToPhoneBook(object param) {  return false; }

        protected override void SetContactRep() { }

        protected override bool CanDelete(object param) { return false; }

        /// <summary>
        /// With no break, the last number whose PublicId equals the favorite's wins, and with no
        /// match DialString keeps its value. Both values are then copied onto the favorite, whose
        /// setters notify only when they differ.
        /// </summary>
        internal void Update(FavoriteVM favorite)
        {
            foreach (var phoneNumber in ContactPhoneNumbers)
            {
                if (phoneNumber.PublicId == favorite.PublicID)
                {
                    DialString = phoneNumber.DialString;
                }
            }
            favorite.DialString = DialString;
            favorite.DisplayName = DisplayName;
        }

        /// <summary>
        /// Rebuilds the number collection from model on every call, replacing the one made in the
        /// constructor.
        /// </summary>
        public override void Update(CallListItem item)
        {
            model = item;
            this.DisplayName = item.Name;
        
            DialString = item.DialString;
            FormattedDialString = TextUtilities.FormatDialString(item.DialString);
            ContactPhoneNumbers = new ViewModelCollection<ContactPhoneNumber>(model.ContactPhoneNumbers);
            IsVisible = true;
        }

        protected override DialSource GetDialSource()
        {
            return DialSource.SearchDirectory;
        }

        /// <summary>
        /// Computed on first read and cached; Update does not clear the cache. Example: "maria"
        /// gives "M", an empty name with dial string "42" gives "4", and both empty give "".
        /// </summary>
        public override string AlphabetGroup
        {
            get
            {
                if (_alphabetGroup == null)
                {
                    if (!string.IsNullOrEmpty(DisplayName))
                    {
                        _alphabetGroup = DisplayName.Substring(0, 1).ToUpper();
                    }
                    else if (!string.IsNullOrEmpty(DialString))
                    {
                        _alphabetGroup = DialString.Substring(0, 1).ToUpper();
                    }
                    else
                    {
                        _alphabetGroup = string.Empty;
                    }
                }

                return _alphabetGroup;
            }
        }

        internal String DistinguishedName { get; set; }

        /// <summary>
        /// Unlike the base filter, the name is left out and the trailing space is kept: numbers
        /// "111" and "222" give "111 222 ".
        /// </summary>
        public override string GetContactFilter()
        {
            var sb = new StringBuilder();

            foreach (var number in ContactPhoneNumbers)
            {
                sb.Append(number.DialString);
                sb.Append(" ");
            }

            return sb.ToString();
        }
        
        #endregion Public Members

        /// <summary>
        /// Overwrites the model with placeholder data and a single number whose type comes from the
        /// first character of phoneNumberID, which therefore must be non-empty. Update(Model) must
        /// run before Update(favoriteVM) so the favorite reads the rebuilt number collection.
        /// </summary>
        internal void SetUnavailable(FavoriteVM favoriteVM, string phoneNumberID)
        {
            IsUnavailable = true;

            Model.CompanyName = String.Empty;
            Model.DialString = String.Empty;
            Model.Name = Localize.GetString(LocalizationNames.LDAPCONTACT_UNAVAILABLE);
            Model.PublicId = String.Empty;
            
            var phoneType = GetPhoneTypeEnum(phoneNumberID.Substring(0, 1));
            Model.ContactPhoneNumbers = new List<ContactPhoneNumber> { new ContactPhoneNumber(0, phoneNumberID, phoneType, String.Empty) };
            
            Update(Model);
            Update(favoriteVM);
        }

        internal void Update(FavoriteVM favoriteVM, LdapItem ldapItem)
        {
            IsUnavailable = false;

            LdapContactsManagerVM.Update(ldapItem, Model);
            Update(Model);
            Update(favoriteVM);
        }

        /// <summary>
        /// Unrecognised letters fall through to Home, so "X" gives Home.
        /// </summary>
        private static PhoneNumberType GetPhoneTypeEnum(string phoneType)
        {
            switch (phoneType)
            {
                case "H":
                    return PhoneNumberType.Home;
                case "W":
                    return PhoneNumberType.Work;
                case "M":
                    return PhoneNumberType.Mobile;
            }
            return PhoneNumberType.Home;
        }

        /// <summary>
        /// Nothing is read back here; FavoriteVM listens on the manager's LdapContactReceived event
        /// for updates.
        /// </summary>
        internal void QueryLdap(string distinguishedName)
        {
            CallListManager.Instance.LdapContacts.GetContactVM(distinguishedName);
        }

        internal override void Selected()
        {
            TelemetryManager.Instance.LdapUsage("Item viewed");
        }

        protected override void ViewCallHistory(object param)
        {
            TelemetryManager.Instance.LdapUsage("Item call history viewed");
            // Filters on the raw DialString, whereas FavoriteVM formats its dial string first.
            MainWindowPresenter.MainWindowVM.ApplyCallHistoryFilter(DialString);
        }

        protected override void AddToBlockList(object param)
        {
            TelemetryManager.Instance.LdapUsage("Item blocked");
            base.AddToBlockList(param);
        }
    }
}
