/*
 * Abstract base for phonebook view models that hold a text filter and a shared table of localized
 * time-range labels mapped to integer values. Setting the filter raises a change notification, and
 * a command built in the constructor resets it to empty. Derived classes supply the unformatted
 * phone number and display name, plus events announcing their changes.
 */
using Common;
using Common.ViewModels;
using gardaLia.ViewModels.Interfaces;
using gardaLia.Views.Localization;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace gardaLia.ViewModels.Phonebook
{
    public abstract class PhoneBookTimeFilterVM : ViewModelBase, IUnformattedPhoneNumber, IItemDisplayName
    {
        protected static Dictionary<string, int> TimeGroups = new Dictionary<string, int>();

        static PhoneBookTimeFilterVM()
        {
            // Dictionary.Add throws on a duplicate key, so two resources localizing to the same
            // text would make the type's static initialization fail.
            TimeGroups.Add(Localize.GetString(LocalizationNames.strToday), 0);
            TimeGroups.Add(Localize.GetString(LocalizationNames.strYesterday), -1);
            TimeGroups.Add(Localize.GetString(LocalizationNames.string_sevenDaysAgo), -2);
            TimeGroups.Add(Localize.GetString(LocalizationNames.string_eightToFourteenDaysAgo), -3);
            TimeGroups.Add(Localize.GetString(LocalizationNames.string_fifteenToTwentyOneDaysAgo), -4);
            TimeGroups.Add(Localize.GetString(LocalizationNames.string_twentyTwoToTwentyEightDaysAgo), -5);
            TimeGroups.Add(Localize.GetString(LocalizationNames.string_twentyNineToThirtyFiveDaysAgo), -6);
            
            // From here the values step by seven per entry, from -7 to -35, unlike the steps of
            // one above.
            TimeGroups.Add(Localize.GetString(LocalizationNames.string_lastWeek), -7);
            TimeGroups.Add(Localize.GetString(LocalizationNames.string_lastTwoWeeks), -14);
            TimeGroups.Add(Localize.GetString(LocalizationNames.string_lastThreeWeeks), -21);
            TimeGroups.Add(Localize.GetString(LocalizationNames.string_lastFourWeeks), -28);
            TimeGroups.Add(Localize.GetString(LocalizationNames.string_lastFiveWeeks), -35);
        }

        public PhoneBookTimeFilterVM()
        {
            ClearFilterCommand = new RelayCommand(ClearFilter);
        }

        private string filter = string.Empty;
        public virtual string Filter
        {
            get { return filter; }
            set
            {
                // There is no equality check, so every assignment raises the notification, even an
                // unchanged value.
                filter = value;
                OnPropertyChanged(nameof(Filter));
            }
        }
      
        public ICommand ClearFilterCommand { get; set; }
        private void ClearFilter(object param)
        {
            // Assigns through the property so that listeners are notified; the command parameter
            // is ignored.
            Filter = String.Empty;
        }

        public abstract string UnformattedPhoneNumber { get; }
        public abstract string ItemDisplayName { get; }

        public abstract event Action UnformattedPhoneNumberChanged;
        public abstract event Action ItemDisplayNameChanged;
    }
}
