/*
 * Presents a ring group entry, its description and local number, as a bindable list item. The
 * local number is also exposed unformatted through IUnformattedPhoneNumber.
 */
using System;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.ViewModels.Interfaces;

namespace gardaLia.ViewModels.Phonebook.Items
{
    public class MyPhoneCallListItemVM : ViewModelBase, IUnformattedPhoneNumber
    {
        public MyPhoneCallListItemVM(RingGroupInfo item)
        {
            Description = item.Description;
            LocalNumber = item.LocalNumber;
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        private string _localNumber;
        public string LocalNumber
        {
            get { return _localNumber; }
            set
            {
                if (_localNumber != value)
                {
                    _localNumber = value;
                    // Raised only when the number actually changes, and before PropertyChanged.
                    // Listeners of UnformattedPhoneNumberChanged read the new value through
                    // UnformattedPhoneNumber.
                    if (UnformattedPhoneNumberChanged != null)
                    {
                        UnformattedPhoneNumberChanged();
                    }
                    OnPropertyChanged("LocalNumber");
                }
            }
        }

        public string UnformattedPhoneNumber
        {
            // Has no storage of its own; it always returns the current LocalNumber.
            get { return LocalNumber; }
        }
        public event Action UnformattedPhoneNumberChanged;
    }
}
