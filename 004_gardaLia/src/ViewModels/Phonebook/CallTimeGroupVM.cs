using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.Phonebook.Items;
using System;

namespace gardaLia.ViewModels.Phonebook
{
    /// <summary>
    /// Day heading row in a date-grouped call list. CallTime is the last moment of the day that
    /// lies the given number of days before today, so the heading sorts among calls by time.
    /// </summary>
    public class CallTimeGroupVM : NonselectableItemVM, ICallTime
    {
        int DayDifference;
        public CallTimeGroupVM(string DisplayName, int DayDifference)
        {
            this.DisplayName = DisplayName;
            this.DayDifference = DayDifference;
        }

        public string DisplayName { get; set; }
        /// <summary>
        /// Recomputed from the current date on every read; with a difference of 1 it is the end of
        /// yesterday, so the heading falls just before yesterday's calls in a newest-first sort.
        /// </summary>
        public DateTime CallTime { get { return DateTime.Today.AddDays(1 - DayDifference).AddTicks(-1); } }

        public override string ToString()
        {
            string contacts = Views.Localization.Localize.GetString(Views.Localization.LocalizationNames.TabContacts);
            return string.Format(contacts, DisplayName);
        }
    }
}
