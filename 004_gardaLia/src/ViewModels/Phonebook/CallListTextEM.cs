/*
 * Turns a call's timestamp and kind into the short texts a call list row shows. All texts are
 * localized through Localize except the fallback enum name and the system-formatted date and time.
 */
using System;
using gardaLia.Engine;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Phonebook
{
    /// <summary>
    /// Texts of a call list row: its day ("Today", "Yesterday" or the date), its time and its kind.
    /// </summary>
    public static class CallListTextEM
    {
        public static string GetDateTodayYesterdayString(this DateTime time)
        {
            // Compares calendar days in local time, so a call at 23:30 yesterday reads "Yesterday"
            // even if it was under an hour ago. ToLocalTime treats a time whose Kind is
            // Unspecified as UTC.
            DateTime day = time.ToLocalTime().Date;
            if (day == DateTime.Today)
                return Localize.GetString(LocalizationNames.strToday);
            if (day == DateTime.Today.AddDays(-1))
                return Localize.GetString(LocalizationNames.strYesterday);
            return day.ToShortDateString();
        }

        public static string GetTimeString(this DateTime time)
        {
            return time.ToLocalTime().ToShortTimeString();
        }

        public static string CallListTypeText(this CallListType type)
        {
            switch (type)
            {
                case CallListType.Answered: return Localize.GetString(LocalizationNames.CallListTypeAnswered);
                case CallListType.Blocked: return Localize.GetString(LocalizationNames.CallListTypeBlocked);
                case CallListType.Contact: return Localize.GetString(LocalizationNames.CallListTypeContact);
                case CallListType.Dialed: return Localize.GetString(LocalizationNames.CallListTypeDialed);
                case CallListType.Missed: return Localize.GetString(LocalizationNames.CallListTypeMissed);
                // Any other value, such as an unnamed number cast in, shows its unlocalized enum
                // name or number.
                default: return type.ToString();
            }
        }
    }
}
