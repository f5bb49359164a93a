/*
 * Converts dial strings between typed, core and display forms, builds upper-case search strings
 * for list items, and maps dates and engine values to localized texts. IsPhoneLike decides
 * throughout whether text is a phone number: only such text is stripped to digits or given dashes,
 * while text with any other character, such as a SIP URI or a name, passes through trimmed or
 * untouched. A second class of the same name forwards two methods unchanged.
 */
using System;
using System.Linq;
using System.Text;
using gardaLia.Engine;
using gardaLia.Views.Localization;

namespace gardaLia
{
    /// <summary>
    /// Dial-string formatting, search strings and the localized texts derived from engine values.
    /// </summary>
    public static class TextUtilities
    {
        /// <summary>
        /// A letter, colon or @ anywhere means the text is not treated as a phone number.
        /// </summary>
        private const string PhoneChars = "0123456789-()+. ";

        /// <summary>True for a phone number typed with any of - ( ) + . and spaces.</summary>
        private static bool IsPhoneLike(string s) =>
            !string.IsNullOrWhiteSpace(s) && s.All(c => PhoneChars.IndexOf(c) >= 0) && s.Any(char.IsDigit);

        public static string RemoveNonNumeric(string text) =>
            text == null ? string.Empty : new string(text.Where(char.IsDigit).ToArray());

        /// <summary>Phone numbers lose their separators; SIP URIs, IP addresses and names are only trimmed.</summary>
        public static string CleanDialString(this string dialString)
        {
            if (string.IsNullOrWhiteSpace(dialString))
                return string.Empty;
            dialString = dialString.Trim();
            // Example: " (801) 555-1234 " trims to "(801) 555-1234", which is phone-like and gives
            // "8015551234"; "sip:a@b" keeps its form.
            return IsPhoneLike(dialString) ? RemoveNonNumeric(dialString) : dialString;
        }

        /// <summary>As CleanDialString; a ten-digit domestic number also gets its leading 1.</summary>
        public static string FormatDialStringForCore(this string dialString)
        {
            string clean = CleanDialString(dialString);
            // Example: "801-555-1234" cleans to "8015551234", ten digits not starting with 1, so
            // it becomes "18015551234"; a ten-digit number starting with 1 is left as is.
            return clean.Length == 10 && clean.All(char.IsDigit) && clean[0] != '1' ? "1" + clean : clean;
        }

        /// <summary>Digits get dashes (1-801-555-1234, 801-555-1234, 011-...); anything else is shown as is.</summary>
        public static string FormatDialString(this string dialString)
        {
            // Non-phone text comes back as given, null as empty, so a typed name is not reshaped.
            if (string.IsNullOrWhiteSpace(dialString) || !IsPhoneLike(dialString))
                return dialString ?? string.Empty;
            return InsertDashes(RemoveNonNumeric(dialString));
        }

        public static string InsertDashes(string digits)
        {
            // The sip test covers callers that pass more than digits; FormatDialString only passes
            // digits.
            if (string.IsNullOrEmpty(digits) || digits.ToLower().StartsWith("sip") || digits.Length <= 4)
                return digits ?? string.Empty;
            // International numbers get one dash after the prefix: "01144207" becomes "011-44207".
            if (digits.StartsWith("011"))
                return digits.Insert(3, "-");
            int start = digits.StartsWith("1") ? 1 : 0;
            var sb = new StringBuilder(digits.Substring(0, start));
            string rest = digits.Substring(start);
            if (start == 1)
                sb.Append('-');
            // Up to seven remaining digits form a local number: "5551234" gives "555-1234",
            // "18015" gives "1-801-5".
            if (rest.Length <= 7)
                return sb.Append(rest.Length > 3 ? rest.Insert(3, "-") : rest).ToString();
            // Longer rests are split 3-3-rest and digits past four in the last group follow an x:
            // "80155512349" gives "801-555-1234x9".
            sb.Append(rest, 0, 3).Append('-').Append(rest, 3, 3).Append('-');
            string last = rest.Substring(6);
            return sb.Append(last.Length > 4 ? last.Insert(4, "x") : last).ToString();
        }

        /// <summary>Upper-case name, company and every number, raw and formatted, for Contains filters.</summary>
        public static string GetSearchString(CallListItem item)
        {
            var sb = new StringBuilder();
            // Numbers go in raw and dashed so a filter typed either way matches; null parts append
            // nothing.
            sb.Append(item.Name).Append(' ').Append(item.CompanyName).Append(' ').Append(item.DialString).Append(' ').Append(FormatDialString(item.DialString));
            foreach (PhoneNumberType type in new[] { PhoneNumberType.Home, PhoneNumberType.Work, PhoneNumberType.Cell })
            {
                string number = item.PhoneNumberGet(type);
                sb.Append(' ').Append(number).Append(' ').Append(FormatDialString(number));
            }
            return Collapse(sb);
        }

        public static string GetSearchString(MessageListItem item)
        {
            var sb = new StringBuilder();
            sb.Append(item.Name).Append(' ').Append(item.DialString).Append(' ').Append(FormatDialString(item.DialString));
            return Collapse(sb);
        }

        private static string Collapse(StringBuilder sb)
        {
            // The loop folds the runs of spaces left by empty parts into one.
            string s = sb.ToString().ToUpper();
            while (s.Contains("  "))
                s = s.Replace("  ", " ");
            return s;
        }

        /// <summary>Divider text for a call that lies the given number of whole days before tomorrow.</summary>
        public static string GetDateDividerBarText(int days)
        {
            // Days count back from tomorrow, so 0 or less reads Today; 2 to 6 index the array at
            // days-2, e.g. 4 gives RelativeDay4DaysAgo; each later week has its own text up to 34
            // days.
            LocalizationNames name;
            if (days <= 0) name = LocalizationNames.RelativeDayToday;
            else if (days == 1) name = LocalizationNames.RelativeDayYesterday;
            else if (days < 7) name = new[] { LocalizationNames.RelativeDay2DaysAgo, LocalizationNames.RelativeDay3DaysAgo, LocalizationNames.RelativeDay4DaysAgo,
                                              LocalizationNames.RelativeDay5DaysAgo, LocalizationNames.RelativeDay6DaysAgo }[days - 2];
            else if (days < 14) name = LocalizationNames.RelativeDay1WeekAgo;
            else if (days < 21) name = LocalizationNames.RelativeDay2WeeksAgo;
            else if (days < 28) name = LocalizationNames.RelativeDay3WeeksAgo;
            else if (days < 35) name = LocalizationNames.RelativeDay4WeeksAgo;
            else name = LocalizationNames.RelativeDayOlder;
            return Localize.GetString(name);
        }

        /// <summary>
        /// A call today at 15:00 lies 9 hours before tomorrow, truncated to 0 days (Today);
        /// yesterday at 15:00 gives 1.375, truncated to 1 (Yesterday).
        /// </summary>
        public static string GetDateDividerBarText(DateTime time) =>
            GetDateDividerBarText((int)(DateTime.Today.AddDays(1) - time).TotalDays);

        /// <summary>"Today", "Yesterday" or the short date.</summary>
        public static string GetDateTodayYesterdayString(this DateTime time)
        {
            // Only calendar dates are compared, so any time of the day counts.
            if (time.Date == DateTime.Today)
                return Localize.GetString(LocalizationNames.RelativeDayToday);
            if (time.Date == DateTime.Today.AddDays(-1))
                return Localize.GetString(LocalizationNames.RelativeDayYesterday);
            return time.ToShortDateString();
        }

        public static string GetTimeString(this DateTime time) => time.ToShortTimeString();

        /// <summary>The name of a call list (dialed, missed, ...) as shown with a call.</summary>
        public static string CallListTypeText(this CallListType type)
        {
            switch (type)
            {
                case CallListType.Answered: return Localize.GetString(LocalizationNames.CallListTypeAnswered);
                case CallListType.Missed: return Localize.GetString(LocalizationNames.CallListTypeMissed);
                case CallListType.Dialed: return Localize.GetString(LocalizationNames.CallListTypeDialed);
                case CallListType.Contact: return Localize.GetString(LocalizationNames.CallListTypeContact);
                case CallListType.Blocked: return Localize.GetString(LocalizationNames.CallListTypeBlocked);
                default: return type.ToString();
            }
        }

        /// <summary>
        /// Relay language both ways: an engine value ("Spanish", "English", none) gives the text shown,
        /// a shown text gives the engine value.
        /// </summary>
        public static string LanguageLookup(string value)
        {
            // A shown text must match exactly; other values give the Spanish text only for
            // "Spanish" in any case, and the English text otherwise, null included.
            string spanish = Localize.GetString(LocalizationNames.defaultRelayOn);
            string english = Localize.GetString(LocalizationNames.defaultRelayOff);
            if (value == spanish) return "Spanish";
            if (value == english) return "English";
            return string.Equals(value, "Spanish", StringComparison.OrdinalIgnoreCase) ? spanish : english;
        }

        public static string EmergencyAddressProvisionStatusText(EmergencyAddressProvisionStatus status)
        {
            switch (status)
            {
                case EmergencyAddressProvisionStatus.NotSubmitted: return Localize.GetString(LocalizationNames.EmergencyAddressStatusNotSubmitted);
                case EmergencyAddressProvisionStatus.Submitted: return Localize.GetString(LocalizationNames.EmergencyAddressStatusSubmitted);
                case EmergencyAddressProvisionStatus.VPUserVerify: return Localize.GetString(LocalizationNames.EmergencyAddressStatusVerifyRequired);
                default: return Localize.GetString(LocalizationNames.EmergencyAddressStatusUnknown);
            }
        }
    }
}

namespace gardaLia.Controls.Helpers
{
    /// <summary>The members the list view models call under this name.</summary>
    public static class TextUtilities
    {
        /// <summary>
        /// Forwards to the gardaLia method, so both names format alike.
        /// </summary>
        public static string FormatDialString(string dialString) => gardaLia.TextUtilities.FormatDialString(dialString);

        public static string GetDateDividerBarText(System.DateTime time) => gardaLia.TextUtilities.GetDateDividerBarText(time);
    }
}
