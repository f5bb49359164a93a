using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace gardaLia
{
    /// <summary>
    /// Checks of what a user types: phone numbers, zip codes, e-mail, IP and domain addresses.
    /// </summary>
    public static class Validator
    {
        /// <summary>Ten digits (or eleven with a leading 1) of a North American number, area code 2-9.</summary>
        public static readonly Regex UnformattedDomesticPhoneRegex = new Regex(@"^1?[2-9]\d{2}[2-9]\d{6}$");

        private static readonly Regex ZipRegex = new Regex(@"^\d{5}(-?\d{4})?$");
        private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private static readonly Regex DomainRegex = new Regex(@"^(?=.{1,253}$)([A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?\.)+[A-Za-z]{2,}$");
        private static readonly Regex DialStringUriRegex = new Regex(@"^(sips?:)?[^@\s:]+@[^@\s]+$", RegexOptions.IgnoreCase);

        public static string RemoveNonNumeric(string text) => TextUtilities.RemoveNonNumeric(text);

        /// <summary>A domestic number, an international one (011 and 7 to 15 digits more) or, when allowed, a short N11 code.</summary>
        public static bool ValidatePhone(string phone, bool allowN11 = true)
        {
            if (string.IsNullOrWhiteSpace(phone) || phone.Any(char.IsLetter))
                return false;
            string digits = RemoveNonNumeric(phone);
            return UnformattedDomesticPhoneRegex.IsMatch(digits)
                   || (digits.StartsWith("011") && digits.Length >= 10 && digits.Length <= 18)
                   || (allowN11 && IsN11Number(digits));
        }

        /// <summary>211 to 911 (N11 service codes), optionally with a leading 1.</summary>
        public static bool IsN11Number(string dialString)
        {
            string digits = TextUtilities.CleanDialString(dialString);
            if (digits.Length == 4 && digits[0] == '1')
                digits = digits.Substring(1);
            return digits.Length == 3 && digits[0] >= '2' && digits[0] <= '9' && digits[1] == '1' && digits[2] == '1';
        }

        /// <summary>A number that may be blocked: a phone number or any 3 to 18 digits.</summary>
        public static bool ValidateBlock(string number)
        {
            if (string.IsNullOrWhiteSpace(number) || number.Any(char.IsLetter))
                return false;
            int length = RemoveNonNumeric(number).Length;
            return ValidatePhone(number) || (length >= 3 && length <= 18);
        }

        public static bool ValidateZip(string zip) => zip != null && ZipRegex.IsMatch(zip.Trim());

        public static bool ValidateEmail(string email) => email != null && EmailRegex.IsMatch(email.Trim());

        public static bool ValidateIPAddress(string address) =>
            !string.IsNullOrWhiteSpace(address) && address.Count(c => c == '.') == 3 && IPAddress.TryParse(address.Trim(), out _);

        public static bool ValidateDomainName(string name) => name != null && DomainRegex.IsMatch(name.Trim());

        public static bool ValidateDialStringUri(string dialString) => dialString != null && DialStringUriRegex.IsMatch(dialString.Trim());
    }
}
