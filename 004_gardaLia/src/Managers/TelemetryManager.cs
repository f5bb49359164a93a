/*
 * Each public method turns a feature use into a pipe-separated line "Telemetry|category|action"
 * with an optional value. The line is always written to the local trace log, and it is also sent
 * to Core's remote event log while the user is signed in. TraceOnce keeps a per-run set of
 * messages under a lock so that each one is sent once.
 */
using System;
using System.Collections.Generic;
using gardaLia.Engine;

namespace gardaLia.Managers
{
    /// <summary>
    /// Records which features the user uses: one "Telemetry" event per use, sent to Core's remote
    /// log while signed in.
    /// </summary>
    public class TelemetryManager
    {
        public static TelemetryManager Instance { get; } = new TelemetryManager();

        private readonly HashSet<string> tracedOnce = new HashSet<string>();

        private TelemetryManager() { }

        public void MainTabSelected(string tab) => Send("MainTab", tab);
        public void ContactsUsage(string action) => Send("Contacts", action);
        public void FavoritesUsage(string action) => Send("Favorites", action);
        public void BlockedUsage(string action) => Send("Blocked", action);
        public void LdapUsage(string action) => Send("LDAP", action);
        public void PhonebookUsage(string action) => Send("Phonebook", action);
        public void CallHistoryUsage(string action) => Send("CallHistory", action);
        public void SignMailUsage(string action) => Send("SignMail", action);
        public void SignMailPlayerUsage(string action) => Send("SignMailPlayer", action);
        public void InCallUsage(string action, string value) => Send("InCall", action, value);
        public void VideoCenterUsage(string action, string value) => Send("VideoCenter", action, value);
        public void SettingsTabUsage(string tab) => Send("SettingsTab", tab);
        public void SettingsSubtabUsage(string subtab) => Send("SettingsSubtab", subtab);
        public void LowDiskWarning(string closeMethod, string dontShowAgain) => Send("LowDiskWarning", closeMethod, dontShowAgain);

        /// <summary>A hidden value (a number the user typed, say) is recorded only as set or not set.</summary>
        public void SettingItemClicked(string item, string value = "", bool hideValue = false) =>
            Send("Setting", item, hideValue ? (string.IsNullOrEmpty(value) ? "empty" : "set") : value);

        /// <summary>Sends the message the first time only (per run).</summary>
        public void TraceOnce(string message)
        {
            lock (tracedOnce)
            {
                // Add returns false for a message already seen. The message is recorded before
                // sending, so the first call counts for the rest of the run even if it was only
                // traced locally or the send failed.
                if (!tracedOnce.Add(message))
                    return;
            }
            // Sent outside the lock, so a slow remote send does not hold up other callers.
            Send("Trace", message);
        }

        private static void Send(string category, string action, string value = null)
        {
            // A null or empty value drops the last field. Send("InCall", "Mute", "") gives
            // "Telemetry|InCall|Mute", and with "on" it gives "Telemetry|InCall|Mute|on".
            string text = string.IsNullOrEmpty(value)
                ? $"Telemetry|{category}|{action}"
                : $"Telemetry|{category}|{action}|{value}";
            Logger.Trace(text, TraceCategory.UI);
            // While signed out the event is only traced locally and is not kept for a later send.
            if (!CoreService.LoggedIn)
                return;
            try
            {
                CoreService.RemoteLogEventSend(text);
            }
            catch (Exception ex)
            {
                // A failed remote send is logged as a warning and swallowed, so the exception does
                // not reach the feature that called it.
                Logger.TraceWarning("Telemetry not sent: " + ex.Message);
            }
        }
    }
}
