// Stand-in for what the native engine and the provider's servers do around a sign-in: a number shared
// by several accounts (the account chooser), the sign-in the engine keeps for the next start, the
// server-side marks applied at sign-in (location type unset, changed address not yet confirmed,
// registration data owed), the registration data and the SignMail e-mail notification settings the
// core keeps per account, and their fields in the user record.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using gardaLia.Engine;

namespace StandIn
{
    public partial class Account
    {
        /// <summary>The registration data the core was given (birthday, last four SSN digits or null).</summary>
        public DateTime? RegistrationBirthday;
        public string RegistrationSsnLastFour;
        /// <summary>SignMail e-mail notification settings.</summary>
        public bool SignMailEmailNotify;
        public string SignMailEmailMain = "", SignMailEmailPager = "";

        /// <summary>The number this account shares with others (mark "shares:number"), or null.</summary>
        public string SharedNumber
        {
            get
            {
                string mark = Marks.FirstOrDefault(m => m.StartsWith(SharesMark, StringComparison.OrdinalIgnoreCase));
                return mark == null ? null : Host.Normal(mark.Substring(SharesMark.Length).Trim());
            }
        }

        public const string SharesMark = "shares:", RegistrationRequiredMark = "registrationrequired",
            LocationUnsetMark = "locationunset", AddressChangedMark = "addresschanged";
    }

    public static unsafe partial class Host
    {
        /// <summary>Where the engine keeps the last successful sign-in (a hash of number and PIN, never the PIN).</summary>
        const string KeptSignIn = "CoreLoginCache";

        /// <summary>The accounts offered by the last sign-in whose number several accounts share.</summary>
        public static List<RingGroupInfo> LoginChoices { get; private set; } = new List<RingGroupInfo>();

        /// <summary>
        /// A number shared by several accounts with this PIN cannot tell which one signs in: the
        /// client-authenticate signal says so, and LoginChoices lists them.
        /// </summary>
        static bool SharedLogin(string number, string pin)
        {
            if (number == null) return false;
            string shared = Normal(number);
            List<Account> choices = Accounts.Values.Where(a => a.Pin == pin && (a.SharedNumber == shared || Normal(a.Number) == shared)).ToList();
            if (choices.Count < 2) return false;
            Current = null;
            LoginChoices = choices.Select(a => new RingGroupInfo { Description = a.Name, LocalNumber = a.Number, TollFreeNumber = a.TollFree, State = RingGroupMemberState.Active }).ToList();
            Signals?.RaiseString(Signals.ClientAuthenticate, ((int)CoreErrorEnum.CannotDetermineWhichLogin).ToString());
            return true;
        }

        /// <summary>
        /// An accepted sign-in: kept for the next start. A location type the servers hold as unset reaches
        /// the property store, and a changed address becomes the account's, still to be confirmed.
        /// </summary>
        static void SigningIn(Account a, string number, string pin)
        {
            KeepSignIn(number, pin);
            if (a.Marks.Remove(Account.LocationUnsetMark))
                PropertyStore.SetInt("DeviceLocationType", (int)DeviceLocationType.Unset, (int)PropertyType.Implementation, 0);
            string changed = a.Marks.FirstOrDefault(m => m.Split(':')[0].Equals(Account.AddressChangedMark, StringComparison.OrdinalIgnoreCase));
            if (changed != null && a.Marks.Remove(changed))
            {
                // "addresschanged:address|address 2|city|state|zip": the address the servers changed it to.
                string[] f = changed.Contains(':') ? changed.Substring(changed.IndexOf(':') + 1).Split('|') : new string[0];
                if (f.Length == 5) a.Address = new EmergencyAddress { Address = f[0], Address2 = f[1], City = f[2], State = f[3], Zip = f[4] };
                a.AddressStatus = EmergencyAddressProvisionStatus.ChangedAddressNotValidated;
            }
        }

        static string SignInHash(string number, string pin)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Normal(number) + "\n" + pin)));
        }

        public static void KeepSignIn(string number, string pin) { PropertyStore.SetString(KeptSignIn, SignInHash(number, pin), (int)PropertyType.Implementation, 0); }

        /// <summary>True when number and PIN are those of the last successful sign-in the engine kept.</summary>
        public static bool IsKeptSignIn(string number, string pin)
        {
            return PropertyStore.GetString(KeptSignIn, null, out bool exists) == SignInHash(number, pin) && exists;
        }

        /// <summary>The user record's fields for the SignMail e-mail settings and the registration data owed.</summary>
        static void WriteSignInFields(Account a, byte* info)
        {
            Strings.Write(info + 320, a.SignMailEmailMain);
            Strings.Write(info + 344, a.SignMailEmailPager);
            Strings.Write(info + 368, a.SignMailEmailNotify ? "True" : "False");
            Strings.Write(info + 736, a.Marks.Contains(Account.RegistrationRequiredMark) ? "true" : "false");
        }

        static void ReleaseSignInFields(byte* info)
        {
            foreach (int offset in new[] { 320, 344, 736 }) Strings.Release(info + offset);
        }
    }

    public static partial class Core
    {
        /// <summary>The registration data is kept by the core and the requirement cleared; nothing of it is logged.</summary>
        public static void UserRegistrationSet(DateTime birthday, string ssnLastFour)
        {
            Account a = A;
            if (a == null) return;
            lock (a)
            {
                a.RegistrationBirthday = birthday;
                a.RegistrationSsnLastFour = ssnLastFour;
                a.Marks.Remove(Account.RegistrationRequiredMark);
            }
            Host.SendUserAccountInfo();
        }

        /// <summary>The SignMail e-mail notification settings; the addresses only when <paramref name="setEmail"/>.</summary>
        public static void SignMailEmailSet(bool enabled, string email, string pager, bool setEmail)
        {
            Account a = A;
            if (a == null) return;
            lock (a)
            {
                a.SignMailEmailNotify = enabled;
                if (setEmail) { a.SignMailEmailMain = email ?? ""; a.SignMailEmailPager = pager ?? ""; }
            }
            Host.SendUserAccountInfo();
        }
    }
}
