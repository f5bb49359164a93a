using System;
using System.Collections.Generic;
using System.Linq;

namespace gardaLia.Engine
{
    /// <summary>
    /// One entry of a call list: a contact, a blocked number or a call-history record. A contact
    /// keeps one number per phone type in ContactPhoneNumbers; a history entry has its DialString.
    /// </summary>
    public class CallListItem
    {
        private List<ContactPhoneNumber> _contactPhoneNumbers = new List<ContactPhoneNumber>();

        public int ItemId { get; set; }
        public string Name { get; set; }
        public string CompanyName { get; set; }
        public string DialString { get; set; }
        public string IntendedDialString { get; set; }
        public CallListType Type { get; set; }
        public DialMethod DialType { get; set; }
        public DateTime CallTime { get; set; }
        public string RelayLanguage { get; set; }
        /// <summary>Empty while the item has no image, as the engine's record holds it.</summary>
        public string ImageId { get; set; } = "";
        public DateTime ImageDate { get; set; }
        public bool IsHidden { get; set; }
        public bool IsHiddenFromFastSearch { get; set; }
        public bool InAddressBook { get; set; }
        public bool FavoriteHome { get; set; }
        public bool FavoriteWork { get; set; }
        public bool FavoriteMobile { get; set; }
        public string PublicId { get; set; }
        public string AgentID { get; set; }
        public FlashRingPattern RingTone { get; set; }
        public int SecondarySortOrder { get; set; }
        public bool ForceAudio { get; set; }

        public List<ContactPhoneNumber> ContactPhoneNumbers
        {
            get { return _contactPhoneNumbers; }
            set { _contactPhoneNumbers = value ?? new List<ContactPhoneNumber>(); }
        }

        /// <summary>The number of the given type, or an empty string.</summary>
        public string PhoneNumberGet(PhoneNumberType type)
        {
            ContactPhoneNumber number = _contactPhoneNumbers.FirstOrDefault(n => n.Type == type);
            return number != null ? number.DialString : string.Empty;
        }

        /// <summary>Sets the number of the given type; an empty dial string removes it.</summary>
        public void PhoneNumberSet(PhoneNumberType type, string dialString)
        {
            ContactPhoneNumber number = _contactPhoneNumbers.FirstOrDefault(n => n.Type == type);
            if (string.IsNullOrEmpty(dialString))
            {
                if (number != null)
                    _contactPhoneNumbers.Remove(number);
            }
            else if (number != null)
                number.DialString = dialString;
            else
                _contactPhoneNumbers.Add(new ContactPhoneNumber(ItemId, null, type, dialString));
        }

        /// <summary>Sets the number of the given type with the public id it is known by (a directory entry's).</summary>
        public void PhoneNumberSet(PhoneNumberType type, string dialString, string publicId)
        {
            PhoneNumberSet(type, dialString);
            ContactPhoneNumber number = _contactPhoneNumbers.FirstOrDefault(n => n.Type == type);
            if (number != null && publicId != null)
                number.PublicId = publicId;
        }

        /// <summary>The item's own dial string, else its first number (home, work, mobile, then any).</summary>
        public string GetDefaultDialString()
        {
            if (!string.IsNullOrEmpty(DialString))
                return DialString;
            foreach (PhoneNumberType type in new[] { PhoneNumberType.Home, PhoneNumberType.Work, PhoneNumberType.Mobile })
            {
                string number = PhoneNumberGet(type);
                if (number.Length > 0)
                    return number;
            }
            return _contactPhoneNumbers.Count > 0 ? _contactPhoneNumbers[0].DialString : string.Empty;
        }

        public bool ContainsDialString(string dialString)
        {
            if (string.IsNullOrEmpty(dialString))
                return false;
            return dialString == DialString || _contactPhoneNumbers.Any(n => n.DialString == dialString);
        }

        public CallListItem Copy()
        {
            CallListItem copy = (CallListItem)MemberwiseClone();
            copy._contactPhoneNumbers = _contactPhoneNumbers
                .Select(n => new ContactPhoneNumber(n.ItemId, n.PublicId, n.Type, n.DialString) { IsFavorite = n.IsFavorite })
                .ToList();
            return copy;
        }
    }
}
