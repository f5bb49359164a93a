/*
 * Decides whether the conference engine auto-rejects incoming calls by combining a per-user
 * reject-all setting with the login state. Every path ends in UpdateAutoRejectCalls or a direct
 * ConferenceManager.AutoRejectSet call. Initialize must run first, so that login, logout,
 * setting-change and property-manager events reach the handlers. A local copy of the last value
 * chosen on this client is kept, so a reject-all value of true that was not chosen here can be
 * switched back off when the setting is received.
 */
using gardaLia.Engine;
using System.ComponentModel;

namespace gardaLia.Logic.CallInformation
{
    public static class RejectIncomingCallsLogic
    {
        private static readonly BoolProperty _rejectAllIncomingCalls =
            new BoolProperty("cmCallAutoReject", PropertyType.Unknown, false, PropertyStorageLocation.User);
        /// <summary>
        /// Subscriptions are forwarded straight to the underlying property's PropertyChanged event.
        /// </summary>
        public static event PropertyChangedEventHandler RejectAllIncomingCallsChanged
        {
            add { _rejectAllIncomingCalls.PropertyChanged += value; }
            remove { _rejectAllIncomingCalls.PropertyChanged -= value; }
        }

        /// <summary>
        /// Last value chosen through the setter or loaded when the property manager initializes; it
        /// is reset to false whenever the setting turns off.
        /// </summary>
        private static bool locallySetRejectAllIncomingCalls;
        
        public static bool RejectAllIncomingCalls
        {
            get { return _rejectAllIncomingCalls.Value; }

            set
            {
                // Recorded even when the value is unchanged; the property itself is written and
                // sent only on a real change.
                locallySetRejectAllIncomingCalls = value;

                if (_rejectAllIncomingCalls.Value != value)
                {
                    _rejectAllIncomingCalls.Value = value;
                    _rejectAllIncomingCalls.Send();
                }
            }
        }

        public static bool BlockCalls
        {
            set
            {
                // True turns auto-reject on regardless of login state or the reject-all setting.
                if (value)
                {
                    ConferenceManager.AutoRejectSet(true);
                }
                else
                {
                    /* 
                        * Don't set BlockCalls to false if RejectAllIncomingCalls is true, because this could
                        * occur if the call state goes back to idle after the call ends. If RejectAllIncomingCalls
                        * is false and there are 1 or more outgoing calls, then the incoming call should be rejected
                        * because it's not possible to host 3 simultaneous calls.
                        */

                    UpdateAutoRejectCalls();
                }
            }
        }

        public static void Initialize()
        {
            CoreService.UserLoggedIn += UpdateAutoRejectCalls;
            CoreService.UserLoggedOut += OnUserLoggedOut;
            _rejectAllIncomingCalls.PropertyChanged += OnRejectAllIncomingCallsChanged;
            CoreService.ReceivedUserSetting += OnReceivedUserSetting;
            PropertyManager.Initialized += OnPropertyManagerInitialized;
        }

        private static void OnRejectAllIncomingCallsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!RejectAllIncomingCalls)
            {
                locallySetRejectAllIncomingCalls = false;
            }

            UpdateAutoRejectCalls();
        }

        private static void UpdateAutoRejectCalls()
        {
            // Auto-reject is off only while logged in with reject-all false; when logged out, or
            // with reject-all on, calls are rejected.
            if (!RejectAllIncomingCalls && CoreService.LoggedIn)
            {
                ConferenceManager.AutoRejectSet(false);
            }
            else
            {
                ConferenceManager.AutoRejectSet(true);
            }
        }

        private static void OnPropertyManagerInitialized()
        {
            locallySetRejectAllIncomingCalls = _rejectAllIncomingCalls.Value;
        }

        private static void OnReceivedUserSetting(string settingName, string settingValue)
        {
            // Example: stored value true but last local choice false → the setter writes false,
            // records false locally and sends it.
            if (settingName == _rejectAllIncomingCalls.Name &&
                _rejectAllIncomingCalls.Value == true &&
                locallySetRejectAllIncomingCalls != _rejectAllIncomingCalls.Value)
            {
                RejectAllIncomingCalls = false;
            }
        }

        private static void OnUserLoggedOut(UserLoggedOutReason e)
        {
            UpdateAutoRejectCalls();
        }
    }
}
