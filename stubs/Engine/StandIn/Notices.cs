// Stand-in for what the provider's servers tell an account of their own accord: after sign-in the
// myPhone notices (RingGroup.cs), the customer-care reminder and pending promotions (accounts.txt
// marks, sent as the StateNotify user notifications of the same names); the MustCallCIR flag of the
// user record (mark "mustcallcir"); and, once a call to customer care has connected, the
// LastCIRCallTime user setting, with the reminder and the requirement cleared.
using System;
using System.Collections.Generic;
using System.Linq;
using gardaLia.Engine;

namespace StandIn
{
    public static partial class Core
    {
        /// <summary>The customer-care (CIR) number the provider answers.</summary>
        const string CustomerCareNumber = "18005550105";
        const string MustCallMark = "mustcallcir", ReminderNotice = "DismissibleCallCIR";
        /// <summary>The user notifications an account marked with their names is sent after sign-in.</summary>
        static readonly string[] SignInNotices = { ReminderNotice, "PromoShareText", "PromoDisplayPSMG", "PromoPhotosOnContacts" };

        /// <summary>What the servers send on their own once the account has signed in.</summary>
        public static void SignedIn(Account a)
        {
            RingGroupSignedIn(a);
            foreach (string notice in SignInNotices.Where(a.Marks.Contains))
                Host.Notify(CCIAppNotifyEnum.StateNotifyResponse, (uint)StateNotifyResponseEnum.UserNotification, Host.Post(notice));
        }

        /// <summary>The MustCallCIR field of the user record.</summary>
        public static string MustCallCIR(Account a) { return a.Marks.Contains(MustCallMark) ? "True" : "False"; }

        /// <summary>A placed call has connected: a call to customer care sets LastCIRCallTime and clears the reminder and the requirement.</summary>
        public static void CallConnected(SimCall c)
        {
            Account a = Host.Current;
            if (a == null || c.Incoming || Host.Normal(SimCall.Digits(c.DialString)) != CustomerCareNumber) return;
            bool wasRequired = a.Marks.Remove(MustCallMark);
            a.Marks.Remove(ReminderNotice);
            string now = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            lock (a) a.UserSettings["LastCIRCallTime"] = now;
            Respond(CoreResponseEnum.UserSettingsGetResult, new Dictionary<string, string> { { "LastCIRCallTime", now } });
            if (wasRequired) Host.SendUserAccountInfo();
        }
    }
}
