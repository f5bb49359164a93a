using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.Phonebook.Items;
using System;

namespace gardaLia.ViewModels.Phonebook
{
    /// <summary>
    /// Day heading row in a date-grouped call list. CallTime is today plus the day offset, so the
    /// heading sorts among calls by time.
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
        /// Recomputed from the current clock on every read; with an offset of -1 it is this moment
        /// yesterday, so the heading falls just after yesterday's calls in a newest-first sort.
        /// </summary>
        public DateTime CallTime { get { return DateTime.Now.AddDays(DayDifference); } }

        public override string ToString()
        {
            string contacts = Views.Localization.Localize.GetString(Views.Localization.LocalizationNames.TabContacts);
            return string.Format(contacts, DisplayName);
        }
    }
}
