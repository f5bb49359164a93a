/*
 * Builds a phonebook list with one flat entry per contact phone number and no alphabet headers.
 * The CallList getter walks the shared contact collection under its lock in SortName order and
 * skips contacts that the filters reject. For each phone number it takes a cached item keyed by
 * the number's PublicId and refreshes it with that single number, the contact's display name and
 * hidden flag before yielding it. Cached items persist across enumerations, so the same object
 * comes back for a number each time.
 */
using System.Collections.Generic;
using System.Linq;
using gardaLia.Engine;
using Common.ViewModels;

namespace gardaLia.ViewModels.Phonebook
{
    public class ContactListUngroupedVM : ContactListVM
    {
        /// <summary>
        /// Cache of one item per phone number PublicId. Entries are only ever added here, so
        /// repeated enumerations reuse and update the same objects.
        /// </summary>
        private Dictionary<string, UngroupedContactVM> ungroupedContacts = new Dictionary<string, UngroupedContactVM>();

        /// <summary>
        /// Creates a contact group WITHOUT alphabet group separation.
        /// </summary>
        /// <param name="doubleClickToCall"></param>
        public ContactListUngroupedVM(bool doubleClickToCall = true) : base(doubleClickToCall)
        {

        }

        public override IEnumerable<object> CallList
        {
            get
            {
                HashSet<string> contains = new HashSet<string>();
                lock (BackingField)
                {
                    foreach (ContactVM VM in BackingField.Cast<ContactVM>().Where(CallListWhereClause).OrderBy(VM => VM.SortName))
                    {
                        if (LocalFilter.CallListFilter(VM) == false)
                        {
                            continue;
                        }
                        if (!contains.Contains(VM.AlphabetGroup) && !string.IsNullOrWhiteSpace(VM.AlphabetGroup))
                        {
                            contains.Add(VM.AlphabetGroup);
                        }

                        foreach (ContactPhoneNumber phoneNumber in VM.ContactPhoneNumbers)
                        {
                            // The contact representative is fixed when the item is first created.
                            // Later passes only call Update, so the item keeps the representative
                            // it was created with.
                            if (!(ungroupedContacts.ContainsKey(phoneNumber.PublicId)))
                            {
                                UngroupedContactVM ungroupedContactVM = new UngroupedContactVM(VM.ContactRepresentative)
                                {
                                    AllowCallCommand = DoubleClickToCall
                                };
                                ungroupedContacts.Add(phoneNumber.PublicId, ungroupedContactVM);
                            }
                            UngroupedContactVM updateVM = ungroupedContacts[phoneNumber.PublicId];
                            // Each item carries exactly one number, so a contact with three
                            // numbers yields three entries that share the same display name.
                            updateVM.Update(new CallListItem() { ContactPhoneNumbers = new List<ContactPhoneNumber>() { phoneNumber },
                                DialString = phoneNumber.DialString, Name = VM.DisplayName, IsHidden = VM.Model.IsHidden});
                            yield return updateVM;
                        }
                        }
                    }
            }
        }

        private class UngroupedContactVM : CallListItemVM
        {
            public UngroupedContactVM(PhonebookContactVM contact)
            {
                ContactRepresentative = contact;
            }
            /// <summary>
            /// Marks the item as in the address book whenever a representative contact was supplied
            /// at construction.
            /// </summary>
            protected override void SetContactRep()
            {
                InAddressBook = ContactRepresentative != null;
            }
        }
    }
}
