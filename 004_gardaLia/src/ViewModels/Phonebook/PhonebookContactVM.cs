/*
 * Wraps a phone book entry as a contact view model and keeps a static index from each number's
 * PublicId and DialString to the contacts that own it. Update takes a new model, compares its
 * cell, work and home numbers with the ones held before, and adds or removes only the changed
 * numbers in that index, telling the call list and favorites about each change. GetContact and
 * HasContacts read the index. GetMyPhoneContact builds and caches contacts for the user's own
 * numbers. Clear resets all of this static state together.
 */
using Common.ViewModels;
using gardaLia.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using gardaLia.Engine;

namespace gardaLia.ViewModels.Phonebook
{
    public class PhonebookContactVM : ContactVM
    {
        public PhonebookContactVM(CallListItem model) : this(model, false)
        {
        }

        /// <summary>
        /// IsProfileContact is set before Update runs because Update reads it to decide whether to
        /// touch the shared index.
        /// </summary>
        public PhonebookContactVM(CallListItem model, bool profileContact)
        {
            IsProfileContact = profileContact;
            Update(model);
        }

        private PhotoVM photo;
        public PhotoVM Photo
        {
            get { return photo; }
            private set
            {
                photo = value;
                OnPropertyChanged("Photo");
            }
        }

        public bool IsProfileContact { get; set; }

        public bool IsDefaultContact { get; set; }

        public string CompanyName { get; set; }

        /// <summary>
        /// Entries whose ItemId is negative count as default contacts and are read-only, so this
        /// and the following checks turn off delete, add and edit for them.
        /// </summary>
        protected override bool CanDelete(object param)
        {
            return !IsDefaultContact;
        }

        protected override bool CanAddToPhoneBook(object param)
        {
            return !IsDefaultContact;
        }

        protected override bool CanAddToExistingContact(object param)
        {
            return !IsDefaultContact;
        }

        /// <summary>
        /// The block list actions need the feature to be enabled and the opposite blocked state, so
        /// only one of add or remove is ever offered.
        /// </summary>
        protected override bool CanAddToBlockList(object param)
        {
            return !IsBlocked && !IsDefaultContact && CoreServicesModel.BlockListEnabled;
        }

        protected override bool CanEdit(object param)
        {
            return !IsDefaultContact;
        }

        protected override bool CanRemoveFromBlockList(object param)
        {
            return IsBlocked && !IsDefaultContact && CoreServicesModel.BlockListEnabled;
        }

        public string ContactName { get; set; }

        /// <summary>
        /// Always reports true. The setter ignores the value and only raises the change
        /// notification.
        /// </summary>
        public override bool InAddressBook
        {
            get
            {
                return true;
            }
            set
            {
                OnPropertyChanged("InAddressBook");
            }
        }

        /// <summary>
        /// Falls back to the company when the person's name is empty, so a company-only entry still
        /// has a display name.
        /// </summary>
        protected override string GetDisplayName()
        {
            if (!String.IsNullOrEmpty(model.Name))
            {
                return model.Name;
            }
            else
            {
                return model.CompanyName;
            }
        }

        /// <summary>
        /// Empty when there is no person name, because the company is then already shown as the
        /// display name. With Name "Ann" and CompanyName "Acme", the display name is "Ann" and this
        /// is "Acme".
        /// </summary>
        public string SecondaryName
        {
            get
            {
                if (string.IsNullOrEmpty(model.Name))
                {
                    return string.Empty;
                }
                else
                {
                    return model.CompanyName;
                }
            }
        }

        public override void Update(CallListItem item)
        {
            this.model = item;
            ContactPhoneNumbers = new ViewModelCollection<ContactPhoneNumber>(item.ContactPhoneNumbers);
            CompanyName = item.CompanyName;
            ContactName = item.Name;
            // A negative ItemId marks a default contact, which Add and Remove count in
            // DefaultContactCount.
            IsDefaultContact = item.ItemId < 0;

            string DefaultDialString = item.GetDefaultDialString();

            ContactPhoneNumber HomeNumber = null;
            ContactPhoneNumber WorkNumber = null;
            ContactPhoneNumber CellNumber = null;

            // If several numbers share a type, the last one in the list fills that slot; numbers
            // of other types get no slot.
            foreach (ContactPhoneNumber number in item.ContactPhoneNumbers)
            {
                switch (number.Type)
                {
                    case PhoneNumberType.Cell:
                        CellNumber = number;
                        break;
                    case PhoneNumberType.Home:
                        HomeNumber = number;
                        break;
                    case PhoneNumberType.Work:
                        WorkNumber = number;
                        break;
                }
            }

            HashSet<ContactPhoneNumber> DialStringsAdd = new HashSet<ContactPhoneNumber>();
            HashSet<ContactPhoneNumber> DialStringsRemove = new HashSet<ContactPhoneNumber>();

            // Each slot is compared old against new, and the result goes into two sets, so only
            // numbers whose dial string actually changed are later indexed or unindexed.
            Replace(this.CellNumber, CellNumber, ref DialStringsAdd, ref DialStringsRemove);
            Replace(this.WorkNumber, WorkNumber, ref DialStringsAdd, ref DialStringsRemove);
            Replace(this.HomeNumber, HomeNumber, ref DialStringsAdd, ref DialStringsRemove);
            
            // Runs before base.Update and is not awaited, so the photo may arrive after Update
            // returns.
            UpdatePhoto();
            base.Update(item);

            if (!IsProfileContact) // Profile contact will be populated automatically
            {
                // A number that is in both sets is skipped by both loops, so an unchanged entry is
                // never removed and then added again.
                foreach (ContactPhoneNumber num in DialStringsRemove.Except(DialStringsAdd))
                {
                    Remove(num);
                }

                foreach (ContactPhoneNumber num in DialStringsAdd.Except(DialStringsRemove))
                {
                    Add(num);
                }

                // Every number of the item refreshes its call list and favorite entries, changed
                // or not.
                foreach (ContactPhoneNumber num in item.ContactPhoneNumbers)
                {
                    CallListManager.UpdateAllButContacts(num.DialString);
                    CallListManager.Instance.FavoriteContacts.Update(num.PublicId);
                }
            }
        }

        private async void UpdatePhoto()
        {
            PhotoVM modelPhoto = await ContactPhotoManager.Instance.GetPhoto(model);
            // A profile contact keeps a photo that is already set, such as the one assigned in
            // GetMyPhoneContact, and only takes this result when it has none.
            if (!IsProfileContact || Photo == null)
            {
                Photo = modelPhoto;
            }
        }

        protected override void SetContactRep()
        {
            model.GetDefaultDialString();
            ContactRepresentative = this;
        }

        /// <summary>
        /// Leaves the slot alone when both numbers have the same dial string. When the new number
        /// is null, the slot of the old type is cleared. When there was no old number, the new one
        /// fills the slot of its own type.
        /// </summary>
        void Replace(ContactPhoneNumber OldDialString, ContactPhoneNumber NewDialString, ref HashSet<ContactPhoneNumber> DialStringsAdd, ref HashSet<ContactPhoneNumber> DialStringsRemove)
        {
            if (OldDialString != null)
            {
                if (NewDialString != null)
                {
                    if (!OldDialString.DialString.Equals(NewDialString.DialString))
                    {
                        DialStringsRemove.Add(OldDialString);
                        DialStringsAdd.Add(NewDialString);
                        SetNumber(NewDialString, OldDialString.Type);
                    }
                }
                else
                {
                    DialStringsRemove.Add(OldDialString);
                    SetNumber(NewDialString, OldDialString.Type);
                }
            }
            else
            {
                if (NewDialString != null)
                {
                    DialStringsAdd.Add(NewDialString);
                    SetNumber(NewDialString, NewDialString.Type);
                }
            }
        }

        void SetNumber(ContactPhoneNumber NewNumber, PhoneNumberType TypeSet)
        {
            switch (TypeSet)
            {
                case PhoneNumberType.Cell:
                    CellNumber = NewNumber;
                    break;
                case PhoneNumberType.Work:
                    WorkNumber = NewNumber;
                    break;
                case PhoneNumberType.Home:
                    HomeNumber = NewNumber;
                    break;
            }
        }

        /// <summary>
        /// Pass Update false to unindex the number without notifying the call list or favorites.
        /// </summary>
        void Remove(ContactPhoneNumber Number, bool Update = true)
        {
            if (IsDefaultContact)
            {
                DefaultContactCount--;
            }
            // RemoveHelper returns true whenever the key exists, even if this contact was not in
            // its set, so the notification can fire anyway.
            if (RemoveHelper(Number.PublicId))
            {
                if (Update)
                {
                    CallListManager.Instance.FavoriteContacts.Update(Number.PublicId);
                }
            }
            if (RemoveHelper(Number.DialString))
            {
                if (Update)
                {
                    CallListManager.Update(Number.DialString);
                }
            }
        }

        /// <summary>
        /// Drops the key once its set is empty, so the map's Count only counts keys that still have
        /// owners.
        /// </summary>
        private bool RemoveHelper(string key)
        {
            if (ContactListMap.ContainsKey(key))
            {
                HashSet<PhonebookContactVM> pl = ContactListMap[key];
                pl.Remove(this);
                if (pl.Count <= 0)
                {
                    ContactListMap.Remove(key);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Indexes the number under both its PublicId and its DialString. A default contact adds
        /// one to DefaultContactCount for each number.
        /// </summary>
        void Add(ContactPhoneNumber Number, bool Update = true)
        {
            if (IsDefaultContact)
            {
                DefaultContactCount++;
            }
            AddHelper(Number.PublicId);
            if (Update)
            {
                CallListManager.Instance.FavoriteContacts.Update(Number.PublicId);
            }
            AddHelper(Number.DialString);
            if (Update)
            {
                CallListManager.Update(Number.DialString);
            }
        }

        void AddHelper(string key)
        {
            if (ContactListMap.ContainsKey(key))
            {
                ContactListMap[key].Add(this);
                return;
            }

            HashSet<PhonebookContactVM> list = new HashSet<PhonebookContactVM>();
            list.Add(this);

            ContactListMap.Add(key, list);
        }

        /// <summary>
        /// Unindexes every number currently held and notifies the call list, for a contact that is
        /// leaving the phone book.
        /// </summary>
        internal void Remove()
        {
            foreach (ContactPhoneNumber number in ContactPhoneNumbers)
            {
                Remove(number);
            }
        }

        /// <summary>
        /// Static and shared by all instances. Each key maps to every contact that holds that
        /// PublicId or dial string.
        /// </summary>
        static Dictionary<string, HashSet<PhonebookContactVM>> ContactListMap = new Dictionary<string, HashSet<PhonebookContactVM>>();
        static Dictionary<string, PhonebookContactVM> MyPhoneListMap = new Dictionary<string, PhonebookContactVM>();
        static int DefaultContactCount = 0;

        internal static void Clear()
        {
            DefaultContactCount = 0;
            ContactListMap.Clear();
            MyPhoneListMap.Clear();
        }

        /// <summary>
        /// Blank keys return null. Since the set is a HashSet, which of several owners is returned
        /// is not defined.
        /// </summary>
        internal static PhonebookContactVM GetContact(string key)
        {
            if(!string.IsNullOrWhiteSpace(key) && ContactListMap.ContainsKey(key))
            {
                return ContactListMap[key].FirstOrDefault<PhonebookContactVM>();
            }
            return null;
        }


        internal static PhonebookContactVM GetMyPhoneContact(string key)
        {
            // One profile contact is built for each of the user's own numbers and cached in
            // MyPhoneListMap, so later calls return the same instance.
            if (CoreServicesModel.IsOneOfMyNumbers(key))
            {
                if (MyPhoneListMap.ContainsKey(key))
                {
                    return MyPhoneListMap[key];
                }
                
                ContactPhoneNumber PhoneNumber = new ContactPhoneNumber(PhoneNumberType.Home, key);
                CallListItem item = new CallListItem();
                item.ContactPhoneNumbers.Add(PhoneNumber);
                item.DialString = key;
                if (CoreServicesModel.UserAccountInfo != null)
                {
                    item.Name = CoreServicesModel.UserAccountInfo.RingGroupName;
                }

                PhonebookContactVM profileContact = new PhonebookContactVM(item, true);
                profileContact.Photo = ContactPhotoManager.Instance.GetPhoto(CoreServicesModel.UserAccountInfo);
                // Detaches the profile contact from the shared index without notifications, so a
                // lookup of the user's own number does not resolve to it.
                profileContact.Remove(PhoneNumber, false);
                MyPhoneListMap.Add(key, profileContact);
                return profileContact;
            }

            return null;
        }

        /// <summary>
        /// Each default number adds two keys, its PublicId and its DialString. If these keys are
        /// distinct, a default contact with 2 numbers gives a count of 2 and 4 keys, and 4 &gt; 4
        /// is false, so only entries beyond the default ones make this true.
        /// </summary>
        internal static bool HasContacts()
        {
            return ContactListMap.Count > DefaultContactCount * 2;
        }

        protected override DialSource GetDialSource()
        {
            return DialSource.Address_Book;
        }

        /// <summary>
        /// Reports telemetry separately for default contacts and ordinary ones.
        /// </summary>
        internal override void Selected()
        {
            if (IsDefaultContact)
            {
                TelemetryManager.Instance.ContactsUsage("Default contact viewed");
            }
            else
            {
                TelemetryManager.Instance.ContactsUsage("Contact viewed");
            }
        }

        /// <summary>
        /// Filters call history by ContactRepresentative, which SetContactRep sets to this contact.
        /// </summary>
        protected override void ViewCallHistory(object param)
        {
            TelemetryManager.Instance.ContactsUsage("Contact call history viewed");
            MainWindowPresenter.MainWindowVM.ApplyCallHistoryFilter(ContactRepresentative);
        }
    }
}
