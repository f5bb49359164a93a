/*
 * A static facade between the UI layer and CoreService. It forwards sign-in, contact, block-list,
 * call-history, emergency-address and ring group requests to CoreService. It also re-raises
 * CoreService callbacks as its own static events or pushes their data into CallListManager.
 * Initialize must run before callbacks are expected: it subscribes every handler, seeds the
 * contact list and call history, and syncs the startup registry entry, and Shutdown detaches those
 * handlers again. CoreService_UserAccountInfoReceived is the hub after sign-in, setting caller ID
 * numbers, rebuilding the MyPhoneLookUp table of the user's own and group numbers, and loading the
 * block list once per session, while Clear and SignOut reset that state so the next sign-in
 * rebuilds it.
 */
using Common;
using Common.USBLight;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.Win32;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.Presenters.Dialogs;
using gardaLia.ViewModels.Phonebook;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Localization;

namespace gardaLia
{
    /// <summary>
    /// All members are static, so state such as MyPhoneLookUp, the cached default contacts and the
    /// emergency address is shared by every caller for the life of the process, and outlives
    /// sign-out except where Clear resets it.
    /// </summary>
    public static class CoreServicesModel
    {
        #region Class Data

        /// <summary>
        /// Some delegates here only define signatures. The ones with a matching static event are
        /// raised by the private CoreService_ handlers further down, each after a null check, so
        /// nothing fires when no one has subscribed.
        /// </summary>
        public delegate void LoginSuccessful();

        public delegate void UserLoginCheckSuccessful();

        public delegate void UserLoginCheckFailed();

        public delegate void AllUserSettingsReceived();

        public delegate void CannotDetermineWhichLogin(List<RingGroupInfo> infoList);

        public delegate void UserAccountInfoReceived(UserAccountInfo userAccountInfo);

        /// <summary>
        /// Raised from CoreService_EmergencyAddressReceived after the EmergencyAddress property has
        /// already been updated, so a subscriber may read either the argument or the property and
        /// get the same object.
        /// </summary>
        public static event EmergencyAddressReceived AnnounceEmergencyAddressReceived;

        /// <summary>
        /// Raised only while LoggedIn is true; the status itself is stored in
        /// EmergencyAddressProvisionStatus even when this event is skipped.
        /// </summary>
        public static event EmergencyAddressProvisioningStatusReceived AnnounceEmergencyAddressProvisioningStatusReceived;

        public static event UserLoginCheckSuccessful AnnounceUserLoginCheckSuccessful;

        public static event UserLoginCheckFailed AnnounceUserLoginCheckFailed;

        public static event AllUserSettingsReceived AnnounceReceivedAllUserSettings;

        /// <summary>
        /// Carries the same RingGroupInfo list object that CoreService supplies when it cannot tell
        /// which account to sign in to.
        /// </summary>
        public static event CannotDetermineWhichLogin AnnounceCannotDetermineWhichLogin;

        public delegate void EmergencyAddressReceived(EmergencyAddress address);

        public delegate void EmergencyAddressProvisioningStatusReceived(EmergencyAddressProvisionStatus emergencyProvisioningStatus);

        public delegate void ImportBeginning(string displayText);

        public delegate void ImportCompleted();

        // My Phone OEM events
        #region MyPhone Events

        public delegate void MyPhoneDisplayModeChanged(RingGroupDisplayMode myPhoneDisplayMode);

        /// <summary>
        /// Raised with the new mode from CoreService_RingGroupModeChanged, while the
        /// MyPhoneDisplayMode property reads its value from RingGroupManager and not from this
        /// argument.
        /// </summary>
        public static event MyPhoneDisplayModeChanged AnnounceMyPhoneDisplayModeChanged;

        public delegate void MyPhoneEnabled(bool enabled);

        public delegate void MyPhoneGroupChanged();

        public delegate void MyPhoneGroupCreated();

        /// <summary>
        /// Each ...Error event pairs the raw core error code with text from
        /// LocalizeCore.GetCoreErrorMessage, and the handler computes that text only when the event
        /// has subscribers.
        /// </summary>
        public delegate void MyPhoneGroupCreateError(uint errorCode, string errorString);
        public static event MyPhoneGroupCreateError AnnounceMyPhoneGroupCreateError;

        public delegate void MyPhoneGroupCredentialsUpdated();

        public delegate void MyPhoneGroupCredentialsUpdateError(uint errorCode, string errorString);
        public static event MyPhoneGroupCredentialsUpdateError AnnounceMyPhoneGroupCredentialsUpdateError;

        public delegate void MyPhoneGroupCredentialsValidated();
        public static event MyPhoneGroupCredentialsValidated AnnounceMyPhoneGroupCredentialsValidated;

        public delegate void MyPhoneGroupCredentialsValidateError(uint errorCode, string errorString);
        public static event MyPhoneGroupCredentialsValidateError AnnounceMyPhoneGroupCredentialsValidateError;

        public delegate void MyPhoneGroupInfoChanged(UserAccountInfo userAccountInfo, List<RingGroupInfo> ringGroupInfo);
        /// <summary>
        /// Raised only after MyPhoneLookUp has been rebuilt, so subscribers that call
        /// IsOneOfMyNumbers or GetRingGroupInfo already see the new membership.
        /// </summary>
        public static event MyPhoneGroupInfoChanged AnnounceMyPhoneGroupInfoChanged;

        public delegate void MyPhoneGroupInviteAccepted();

        public delegate void MyPhoneGroupInviteAcceptError(uint errorCode, string errorString);
        public static event MyPhoneGroupInviteAcceptError AnnounceMyPhoneGroupInviteAcceptError;

        public delegate void MyPhoneGroupInviteInfoGetError(uint errorCode, string errorString);

        public delegate void MyPhoneGroupInviteInfoReceived(RingGroupInviteInfo myPhoneGroupInviteInfo);
        public static event MyPhoneGroupInviteInfoReceived AnnounceMyPhoneGroupInviteInfoReceived;

        public delegate void MyPhoneGroupInviteRejected();

        public delegate void MyPhoneGroupInviteRejectError(uint errorCode, string errorString);

        public delegate void MyPhoneGroupItemAdded(string number);
        public static event MyPhoneGroupItemAdded AnnounceMyPhoneGroupItemAdded;

        public delegate void MyPhoneGroupItemAddError(uint errorCode, string errorString);
        public static event MyPhoneGroupItemAddError AnnounceMyPhoneGroupItemAddError;

        public delegate void MyPhoneGroupItemDeleted(string number);
        public static event MyPhoneGroupItemDeleted AnnounceMyPhoneGroupItemDeleted;

        public delegate void MyPhoneGroupItemDeleteError(uint errorCode, string errorString);
        public static event MyPhoneGroupItemDeleteError AnnounceMyPhoneGroupItemDeleteError;

        public delegate void MyPhoneGroupItemEdited(string number);
        public static event MyPhoneGroupItemEdited AnnounceMyPhoneGroupItemEdited;

        public delegate void MyPhoneGroupItemEditError(uint errorCode, string errorString);
        public static event MyPhoneGroupItemEditError AnnounceMyPhoneGroupItemEditError;

        public delegate void MyPhoneGroupPasswordSet();
        public static event MyPhoneGroupPasswordSet AnnounceMyPhoneGroupPasswordSet;

        public delegate void MyPhoneGroupPasswordSetError(uint errorCode, string errorString);
        public static event MyPhoneGroupPasswordSetError AnnounceMyPhoneGroupPasswordSetError;

        public delegate void MyPhoneGroupRemoved();
        public static event MyPhoneGroupRemoved AnnounceMyPhoneGroupRemoved;

        #endregion
        #endregion

        #region usersettings

        public const int MAX_EMAIL_LENGTH = 255;
        #endregion

        #region Dial Strings

        /// <summary>
        /// Dial strings for the built-in contacts below, each used both as the Home phone number
        /// and as the DialString of its default CallListItem. The two Deprecated entries back
        /// hidden contacts, which carry the CIR name and image without showing in lists or fast
        /// search.
        /// </summary>
        public const string DialString911 = "911";
        public const string DialString411 = "411";
        public const string DialStringTordelorVRS = "18005550101";
        public const string DialStringTordelorVRS_Spanish = "18005550102";
        public const string DialStringVRI = "18015550103";
        public const string DialStringTechSupport = "18015550104";
        public const string DialStringCIR = "18005550105";
        public const string DialStringCirDeprecated0 = "611";
        public const string DialStringCirDeprecated1 = "18015550106";

        #endregion

        #region Static Vars

        /// <summary>
        /// A pass-through to CoreService with no local cache. CoreService_ReceivedUserSetting also
        /// writes through this setter when the server pushes a RingsBeforeGreeting value.
        /// </summary>
        public static int RingsBeforeGreeting
        {
            get { return CoreService.RingsBeforeGreetingGet(); }
            set { CoreService.RingsBeforeGreetingSet(value); }
        }

        /// <summary>
        /// Read from CoreService on every access. Both CanBlock overloads check it, so they return
        /// false whenever the block list is disabled.
        /// </summary>
        public static bool BlockListEnabled
        {
            get { return CoreService.BlockListEnabledGet(); }
        }

        /// <summary>
        /// Set once the block list has been loaded in GetAllCallLists. Clear resets it, so the
        /// first account info received after a new sign-in loads the list again.
        /// </summary>
        static bool _retrievedCallLists = false;

        #endregion

        #region Get Core Info
        public static string CoreURL
        {
            get { return PropertyManager.CoreServiceUrl1.Value; }
        }
        #endregion

        #region Show USB driver warning
        /// <summary>
        /// Stored as an int: 1 means show and any other stored value means hide. A missing key
        /// defaults to 1, so the warning shows until it is turned off.
        /// </summary>
        public static bool ShowUSBDriverWarning
        {
            get { return PropertyManager.GetPropertyInt("ShowUSBDriverWarning", 1) == 1; }
            set
            {
                PropertyManager.SetPropertyValue("ShowUSBDriverWarning", value ? 1 : 0);
            }
        }
        #endregion

        //Login Stuff
        public static bool LoggedIn { get { return CoreService.LoggedIn; } }


        #region Core Settings
        /// <summary>
        /// Compared as the string "1". A missing setting defaults to enabled, and any other value,
        /// including "true", reads as disabled.
        /// </summary>
        public static bool SignMailEnabled
        {
            get { return PropertyManager.GetPropertyString("cmSignMailEnabled", "1") == "1"; }
        }
        #endregion

        #region Devices
        #endregion
        
        #region My Phone
        /// <summary>
        /// Written by RingGroupCreate before the request goes to CoreService.
        /// CoreService_RingGroupCreateError empties it again when it reports the error to
        /// subscribers.
        /// </summary>
        static string _myPhoneCreateGroupPassword = "";

        /// <summary>
        /// Read from RingGroupManager on every access, so the Is... properties below reflect the
        /// current mode and never a cached one.
        /// </summary>
        public static RingGroupDisplayMode MyPhoneDisplayMode
        {
            get { return RingGroupManager.ModeGet(); }
        }

        public static bool IsMyPhoneEnabled
        {
            get { return MyPhoneDisplayMode != RingGroupDisplayMode.None; }
        }

        public static bool IsMyPhoneDisplayModeHidden
        {
            get { return MyPhoneDisplayMode == RingGroupDisplayMode.Hidden; }
        }

        /// <summary>
        /// Conference mode counts as read-only too, so any check of this flag treats both modes the
        /// same way.
        /// </summary>
        public static bool IsMyPhoneDisplayModeReadOnly
        {
            get { return MyPhoneDisplayMode == RingGroupDisplayMode.ReadOnly || MyPhoneDisplayMode == RingGroupDisplayMode.Conference; }
        }
        #endregion

        #region CallListItem Extended Properties

        /// The limit of contacts the user is allowed to save out to Core.
        public static int ContactLimit
        {
            // Worked cases: with no account info the result is 500, and a quota of "750" gives
            // 750. An empty or non-numeric quota makes TryParse fail, which sets result to 0, so
            // the branch below restores 500. Any exception while reading the account is swallowed
            // and the current result is returned.
            get
            {
                int defaultLimit = 500; // Default to this if not found.
                int result = defaultLimit;
                try
                {
                    if (UserAccountInfo != null)
                    {
                        // Keep the default unless the quota parses.
                        if (!int.TryParse(UserAccountInfo.CLContactQuota, out result))
                        {
                            result = defaultLimit;
                        }
                    }
                }
                catch
                {
                    // Power through errors, even on iOS, if something goes wrong.
                }
                return result;
            }
        }

        public static int FavoriteLimit
        {
            // Same scheme as ContactLimit, but reading FavoritesQuota with a default of 30. A null
            // account or an unparsable quota yields 30, and a quota of "40" yields 40.
            get
            {
                int defaultLimit = 30;
                int result = defaultLimit;
                try
                {
                    if (UserAccountInfo != null)
                    {
                        // As with contacts, keep the default unless the quota parses.
                        if (!int.TryParse(UserAccountInfo.FavoritesQuota, out result))
                        {
                            result = defaultLimit;
                        }
                    }
                }
                catch
                {
                    // Power through errors, even on iOS, if something goes wrong.
                }
                return result;
            }
        }
        #endregion

        #region Network Settings

        public static string PublicIPAddress
        {
            get { return ConferenceManager.PublicIpAddress; }
        }

        public static string LocalIPAddress
        {
            // Queried from NetworkUtility on every read rather than cached.
            get { return NetworkUtility.GetIpAddress(); }
        }

        #endregion

        /// <summary>
        /// Forwards to ConferenceManager only when at least one value differs from the current
        /// MaxSendSpeed or MaxReceiveSpeed, and returns that call's result. With current speeds
        /// 1024 and 2048, a request of 1024 and 4096 is forwarded, while 1024 and 2048 returns
        /// false without any call. Both arguments must carry values, since .Value is read
        /// unconditionally.
        /// </summary>
        public static bool SetMaxSpeeds(int? maxSendSpeed, int? maxReceiveSpeed)
        {
            if ((maxSendSpeed.Value != MaxSendSpeed || maxReceiveSpeed.Value != MaxReceiveSpeed))
                return ConferenceManager.SetMaxSpeeds(maxSendSpeed.Value, maxReceiveSpeed.Value);
            else
                return false;
        }

        /// <summary>
        /// Stored as an int with a default of 1, so DTMF counts as enabled unless the setting holds
        /// some other number.
        /// </summary>
        public static bool DTMFEnabled
        {
            get
            {
                return PropertyManager.GetPropertyInt("DTMFEnabled", 1) == 1;
            }
        }

        public static int MaxSendSpeed
        {
            get
            {
                return ConferenceManager.MaxSendSpeed;
            }
        }

        public static int MaxReceiveSpeed
        {
            get
            {
                return ConferenceManager.MaxReceiveSpeed;
            }
        }

        #region Emergency Address

        /// <summary>
        /// Reset to NotRequired by Initialize and Clear, and overwritten with whatever CoreService
        /// reports in CoreService_EmergencyAddressProvisionStatusReceived.
        /// </summary>
        public static EmergencyAddressProvisionStatus EmergencyAddressProvisionStatus { get; set; }

        /// <summary>
        /// Replaced with a new empty EmergencyAddress in Initialize and Clear, and with the
        /// received address in CoreService_EmergencyAddressReceived.
        /// </summary>
        public static EmergencyAddress EmergencyAddress { get; set; }

        #endregion

        /// <summary>
        /// The user id appended to most per-user property keys in this class. The keys change
        /// whenever it does, so values written under one account are not read back under another.
        /// </summary>
        public static string CoreUserID
        {
            get { return PropertyManager.PhoneUserID.Value; }
        }

        #region User Account Info
        /// <summary>
        /// Read live from CoreService.AccountInfo. It can be null before sign-in, which is why
        /// ContactLimit, FavoriteLimit, GetCallListTypeQuota and IsLocalNumber check for null.
        /// </summary>
        public static UserAccountInfo UserAccountInfo
        {
            get { return CoreService.AccountInfo; }
        }
        #endregion

        #region Federal Emergency Alerting System
        /// <summary>
        /// Stored as whole seconds since the Unix epoch under uiLastMissedTime. A missing value
        /// reads as 0, which converts back to the epoch itself, and a stored 90 becomes the epoch
        /// plus 90 seconds.
        /// </summary>
        public static DateTime MissedCallViewDate
        {
            get
            {
                int lastEpochTime = PropertyManager.GetPropertyInt("uiLastMissedTime", 0);
                return UnixEpochUtc.AddSeconds(lastEpochTime);
            }

            set
            {
                // The cast truncates fractional seconds, so 90.7 seconds after the epoch is stored
                // as 90. DateTime subtraction ignores Kind, so the value is measured as if it were
                // UTC.
                int epochTime = (int)value.Subtract(UnixEpochUtc).TotalSeconds;
                int setEpochTime = PropertyManager.GetPropertyInt("uiLastMissedTime", 0);

                // Writing, sending and refreshing happen only on a real change, so setting the
                // same second twice does nothing the second time and no identical value is pushed
                // to the server.
                if (epochTime != setEpochTime)
                {
                    PropertyManager.SetPropertyValue("uiLastMissedTime", epochTime);
                    PropertyManager.SendUserSetting("uiLastMissedTime");
                    OnLastMissedCallTimeChanged();
                }
            }
        }

        /// <summary>
        /// Turns the USB missed-call LED on when MissedCallCount is above zero and off at zero,
        /// then notifies UpdateMissedCallCount subscribers. It runs after the viewed time changes,
        /// whether set locally or received from the server, and after each call list arrives.
        /// </summary>
        private static void OnLastMissedCallTimeChanged()
        {
            USBLightControl.SetMissedCallLED(CallListManager.Instance.CallHistory.MissedCallCount > 0);
            RaiseUpdateMissedCallCount();
        }
        #endregion

        #region Call Transfer Settings

        /// <summary>
        /// Property key for the confirmation flag. Unlike the keys in the nested settings classes,
        /// no user id is appended to it.
        /// </summary>
        private const String SHOW_CALL_TRANSFERRED_CONFIRMATION = "ShowCallTransferredConfirmation";

        /// <summary>
        /// Defaults to true, so the confirmation shows until a 0 is stored.
        /// </summary>
        public static bool ShowCallTransferredConfirmation
        {
            get { return GetPropertyBoolean(SHOW_CALL_TRANSFERRED_CONFIRMATION, true); }
            set { SetPropertyBoolean(SHOW_CALL_TRANSFERRED_CONFIRMATION, value); }
        }
        #endregion

        #region By Feature Dialog Disable

        /// <summary>
        /// Remembers, per dialog presenter type and per user, whether a dialog was saved. The
        /// property store serves as a set of boolean flags keyed by GetKey.
        /// </summary>
        public class DialogPresenterSettings
        {
            // Core will automatically append _<userid>
            private const string PREFIX = "DialogPresenter_";

            private const String LATER_TIMEOUT_MINUTES = "DisplayLaterTimeoutMinutes";

            /// <summary>
            /// How long the "Display me later" item can be used for.
            /// </summary>
            public static int LaterTimeoutMinutes
            {
                get { return PropertyManager.GetPropertyInt(LATER_TIMEOUT_MINUTES, 1440); } // 24 hours
                set { PropertyManager.SetPropertyValue(LATER_TIMEOUT_MINUTES, value); }
            }

            /// <summary>
            /// Stores 1 under the presenter's key. IsSaved then returns true for every presenter of
            /// the same type for this user, because the key is built from the type name and not
            /// from the instance.
            /// </summary>
            internal static void SaveItem(DialogPresenter dialogPresenter)
            {
                SetPropertyBoolean(GetKey(dialogPresenter), true);
            }

            internal static bool IsSaved(DialogPresenter dialogPresenter)
            {
                // A missing key means the presenter was never saved, so the default is false.
                return GetPropertyBoolean(GetKey(dialogPresenter), defaultValue: false);
            }

            internal static void ClearValue(DialogPresenter dialogPresenter)
            {
                // Removes the key instead of storing 0. IsSaved then falls back to its false
                // default.
                PropertyManager.RemoveProperty(GetKey(dialogPresenter));
            }

            /// <summary>
            /// Builds "DialogPresenter_" + type name + "_" + CoreUserID, so a presenter of type
            /// SampleDialogPresenter for user 42 gets "DialogPresenter_SampleDialogPresenter_42". A
            /// null presenter throws ArgumentNullException before any property is touched.
            /// </summary>
            static string GetKey(DialogPresenter dialogPresenter)
            {
                if (dialogPresenter == null)
                    throw new ArgumentNullException("dialogPresenter");

                // AdditionalDomainSignUpDialogPresenter could be...blah...ViewModels.Settings.InitializeSettingsViewModels+AdditionalDomainSignUpDialogPresenter
                string dialogPresenterName = dialogPresenter.GetType().Name.Trim('"');

                return PREFIX + dialogPresenterName + "_" + CoreUserID;
            }
        }
        #endregion

        #region Call CIR

        /// <summary>
        /// Raised by CallCirSettings.CIRWasCalled with the call time before that time is stored, so
        /// subscribers run ahead of the property write.
        /// </summary>
        public static event Action<DateTime> CIR_Called;

        /// <summary>
        /// CallCIR_Required and CallCIR_NotRequired are raised from
        /// CoreService_UserAccountInfoReceived based on the account's MustCallCIR value. Neither
        /// fires when that value is null.
        /// </summary>
        public static event Action CallCIR_Required;

        public static event Action CallCIR_NotRequired;

        public class CallCirSettings
        {
            // Core will automatically append _<userid>
            private const string NEXT_CIR_CALL_TIME = "NextCIRCallTime_";
            private const string LAST_EVENT_TIME = "LastCallCIREventTime_";

            /// <summary>
            /// Raises CIR_Called, then stores the time as whole Unix seconds under LastCIRCallTime
            /// and sends that setting to the server. It is also reached from
            /// CoreService_ReceivedUserSetting when the server pushes LastCIRCallTime, so a
            /// received value is written and sent back as well.
            /// </summary>
            internal static void CIRWasCalled(DateTime callTime)
            {
                if (CoreServicesModel.CIR_Called != null)
                    CoreServicesModel.CIR_Called(callTime);

                // ToUnixTimestampSeconds returns a double, and the cast drops any fraction, so 1.9
                // seconds past the epoch is stored as 1.
                int epochTime = (int)CoreServicesModel.ToUnixTimestampSeconds(callTime);
                PropertyManager.SetPropertyValue("LastCIRCallTime", epochTime);
                PropertyManager.SendUserSetting("LastCIRCallTime");
            }

            /// <summary>
            /// Last event time for the reminder popup, unless a different time hs been set
            /// </summary>
            public static DateTime? NextDisplaytime
            {
                // Stored as a culture-formatted string under NextCIRCallTime_ plus the user id. A
                // missing or unparsable value reads as null, and assigning null deletes the key.
                get { return GetNullableDateTimeValue(NEXT_CIR_CALL_TIME + CoreServicesModel.CoreUserID); }
                set { SetNullableDateTimeValue(NEXT_CIR_CALL_TIME + CoreServicesModel.CoreUserID, value); }
            }

            /// <summary>
            /// Last event time for the calling, determines when the prompt must be shown, or not.
            /// </summary>
            public static DateTime? LastEventTime
            {
                // Same storage rules as NextDisplaytime, under the LastCallCIREventTime_ prefix.
                get { return GetNullableDateTimeValue(LAST_EVENT_TIME + CoreServicesModel.CoreUserID); }
                set { SetNullableDateTimeValue(LAST_EVENT_TIME + CoreServicesModel.CoreUserID, value); }
            }
        }

        #endregion 

        #region Call to Action Promo Screens.

        /// <summary>
        /// Per-user next-display times for promo screens. Each is a nullable DateTime kept as a
        /// string under its prefix plus CoreUserID, and is read and written through
        /// GetNullableDateTimeValue and SetNullableDateTimeValue.
        /// </summary>
        public class PromoSettings
        {
            // Core will automatically append _<userid>
            private const string PSMG_PROMO_NEXT_DISPLAY_TIME = "psmgPromoNextDisplayTime_";
            private const string CONTACT_PHOTOS_NEXT_DISPLAY_TIME = "Promo_ContactPhotosNextDisplayTime_";
            private const string SHARE_TEXT_NEXT_DISPLAY_TIME = "Promo_ShareTextNextDisplayTime_";

            /// <summary>
            /// Users with no My Phone have access to a PSMG domain sign up.
            /// This popup provides a reminder to sign up.
            /// The popup has a NEVER option to reject the promo forever.
            /// </summary>
            public static DateTime? PsmgNextDisplayTime
            {
                // With CoreUserID 42 the key is "psmgPromoNextDisplayTime_42". Null means either
                // that no time was ever stored or that it was cleared.
                get { return GetNullableDateTimeValue(PSMG_PROMO_NEXT_DISPLAY_TIME + CoreServicesModel.CoreUserID); }
                set { SetNullableDateTimeValue(PSMG_PROMO_NEXT_DISPLAY_TIME + CoreServicesModel.CoreUserID, value); }
            }

            /// <summary>
            /// Promote use of contact photos. Toggled on/off.
            /// </summary>
            public static DateTime? ContactPhotosNextDisplayTime
            {
                // Assigning null removes the Promo_ContactPhotosNextDisplayTime_ key for this
                // user.
                get { return GetNullableDateTimeValue(CONTACT_PHOTOS_NEXT_DISPLAY_TIME + CoreServicesModel.CoreUserID); }
                set { SetNullableDateTimeValue(CONTACT_PHOTOS_NEXT_DISPLAY_TIME + CoreServicesModel.CoreUserID, value); }
            }

            public static DateTime? ShareTextNextDisplayTime
            {
                // Same pattern, under the Promo_ShareTextNextDisplayTime_ prefix.
                get { return GetNullableDateTimeValue(SHARE_TEXT_NEXT_DISPLAY_TIME + CoreServicesModel.CoreUserID); }
                set { SetNullableDateTimeValue(SHARE_TEXT_NEXT_DISPLAY_TIME + CoreServicesModel.CoreUserID, value); }
            }
        }
        #endregion

        #region Call List & Contact List

        /// <summary>
        /// Receives the list of unviewed missed calls each time the count may have changed; see
        /// RaiseUpdateMissedCallCount.
        /// </summary>
        public static event Action<List<CallListItemVM>> UpdateMissedCallCount;

        /// <summary>
        /// Queries GetUnviewedMissedCalls only when someone is subscribed, so no list is built when
        /// nothing is listening.
        /// </summary>
        internal static void RaiseUpdateMissedCallCount()
        {
            if (UpdateMissedCallCount != null)
            {
                var value = CallListManager.Instance.CallHistory.GetUnviewedMissedCalls();
                UpdateMissedCallCount(value);
            }
        }

        /// <summary>
        /// Built once and cached in _defaultTordelorVRSContact, so every caller gets the same
        /// instance. The name is localized only when the instance is first built. IsHidden and
        /// IsHiddenFromFastSearch are rewritten from IsHearingMode on every read, which changes the
        /// shared instance for anyone already holding it.
        /// </summary>
        public static CallListItem DefaultTordelorVRSContact
        {
            get
            {
                if (_defaultTordelorVRSContact == null)
                {
                    _defaultTordelorVRSContact = new CallListItem();
                    _defaultTordelorVRSContact.Name = Localize.GetString(LocalizationNames.DefaultTordelorVRSContact);
                    // Negative ItemIds keep the built-in contacts apart from Core items, and each
                    // default contact here uses a different one. SaveCallListItem treats only ids
                    // above zero as edits.
                    _defaultTordelorVRSContact.ItemId = -1;
                    _defaultTordelorVRSContact.ImageId = "TordelorVRS";
                    _defaultTordelorVRSContact.ImageDate = DateTime.UtcNow;
                    _defaultTordelorVRSContact.PhoneNumberSet(PhoneNumberType.Home, DialStringTordelorVRS);
                    _defaultTordelorVRSContact.DialString = DialStringTordelorVRS;
                    _defaultTordelorVRSContact.RelayLanguage = "English";
                    _defaultTordelorVRSContact.Type = CallListType.Contact;
                    // Among the built-in contacts that set SecondarySortOrder, this one has 1, the
                    // Spanish entry 2, and the CIR and VRI entries 3.
                    _defaultTordelorVRSContact.SecondarySortOrder = 1;
                }

                _defaultTordelorVRSContact.IsHidden = EnabledUserSettingsVM.Instance.IsHearingMode;
                _defaultTordelorVRSContact.IsHiddenFromFastSearch = EnabledUserSettingsVM.Instance.IsHearingMode;

                return _defaultTordelorVRSContact;
            }
        }

        /// <summary>
        /// Cached like DefaultTordelorVRSContact, with its visibility recomputed on every read.
        /// </summary>
        public static CallListItem DefaultTordelorVRS_SpanishContact
        {
            get
            {
                if (_defaultTordelorVRS_SpanishContact == null)
                {
                    _defaultTordelorVRS_SpanishContact = new CallListItem();
                    _defaultTordelorVRS_SpanishContact.Name = Localize.GetString(LocalizationNames.DefaultTordelorVRSContact_Spanish);
                    _defaultTordelorVRS_SpanishContact.ItemId = -7;
                    _defaultTordelorVRS_SpanishContact.ImageId = "FENRETEC Español";
                    _defaultTordelorVRS_SpanishContact.ImageDate = DateTime.UtcNow;
                    _defaultTordelorVRS_SpanishContact.PhoneNumberSet(PhoneNumberType.Home, DialStringTordelorVRS_Spanish);
                    _defaultTordelorVRS_SpanishContact.DialString = DialStringTordelorVRS_Spanish;
                    _defaultTordelorVRS_SpanishContact.RelayLanguage = "Spanish";
                    _defaultTordelorVRS_SpanishContact.Type = CallListType.Contact;
                    _defaultTordelorVRS_SpanishContact.SecondarySortOrder = 2;
                }

                // && binds tighter than ||, so the entry is visible only when the mode is Advanced
                // or AdvancedBasic and SpanishFeatures is "ES". For example, AdvancedBasic with
                // "ES" is visible, while Advanced with any other SpanishFeatures value is hidden.
                bool isHidden = EnabledUserSettingsVM.Instance.UserInterfaceMode != InterfaceMode.Advanced &&
                                EnabledUserSettingsVM.Instance.UserInterfaceMode != InterfaceMode.AdvancedBasic ||
                                PropertyManager.SpanishFeatures.Value != "ES";
                _defaultTordelorVRS_SpanishContact.IsHidden = isHidden;
                _defaultTordelorVRS_SpanishContact.IsHiddenFromFastSearch = isHidden;

                return _defaultTordelorVRS_SpanishContact;
            }
        }

        /// <summary>
        /// Unlike the cached contacts, this builds and localizes a fresh CallListItem on every
        /// read, so changes made to one returned item never reach the next.
        /// </summary>
        public static CallListItem DefaultCIRContact
        {
            get
            {
                CallListItem item = new CallListItem
                {
                    Name = Localize.GetString(LocalizationNames.DefaultCIRContact),
                    ItemId = -3,
                    ImageId = "CIR",
                    ImageDate = DateTime.UtcNow
                };
                item.PhoneNumberSet(PhoneNumberType.Home, DialStringCIR);
                item.DialString = DialStringCIR;
                item.RelayLanguage = "English";
                item.Type = CallListType.Contact;
                item.SecondarySortOrder = 3;
                return item;
            }
        }

        /// <summary>
        /// Hidden from both lists and fast search, but carries the same CIR name and image as
        /// DefaultCIRContact for its older dial string.
        /// </summary>
        public static CallListItem DefaultDeprecatedCIRContact0
        {
            get
            {
                CallListItem item = new CallListItem
                {
                    Name = Localize.GetString(LocalizationNames.DefaultCIRContact),
                    ItemId = -5,
                    ImageId = "CIR",
                    ImageDate = DateTime.UtcNow
                };
                item.PhoneNumberSet(PhoneNumberType.Home, DialStringCirDeprecated0);
                item.DialString = DialStringCirDeprecated0;
                item.Type = CallListType.Contact;
                item.IsHidden = true;
                item.RelayLanguage = "English";
                item.IsHiddenFromFastSearch = true;
                return item;
            }
        }

        /// <summary>
        /// Same as DefaultDeprecatedCIRContact0, but for the second older dial string and ItemId
        /// -9.
        /// </summary>
        public static CallListItem DefaultDeprecatedCIRContact1
        {
            get
            {
                CallListItem item = new CallListItem
                {
                    Name = Localize.GetString(LocalizationNames.DefaultCIRContact),
                    ItemId = -9,
                    ImageId = "CIR",
                    ImageDate = DateTime.UtcNow
                };
                item.PhoneNumberSet(PhoneNumberType.Home, DialStringCirDeprecated1);
                item.DialString = DialStringCirDeprecated1;
                item.Type = CallListType.Contact;
                item.IsHidden = true;
                item.RelayLanguage = "English";
                item.IsHiddenFromFastSearch = true;
                return item;
            }
        }

        /// <summary>
        /// Always hidden from lists. It appears in fast search only while
        /// InterfaceModeAllowsVrsCalls is true, and its RelayLanguage is null, as for the 411 and
        /// VRI entries.
        /// </summary>
        public static CallListItem Default911Contact
        {
            get
            {
                CallListItem item = new CallListItem
                {
                    Name = Localize.GetString(LocalizationNames.Default911Contact),
                    ItemId = -4,
                    ImageId = "Emergency911",
                    ImageDate = DateTime.UtcNow
                };
                item.PhoneNumberSet(PhoneNumberType.Home, DialString911);
                item.DialString = DialString911;
                item.Type = CallListType.Contact;
                item.RelayLanguage = null;
                item.IsHidden = true;
                item.IsHiddenFromFastSearch = !EnabledUserSettingsVM.Instance.InterfaceModeAllowsVrsCalls;
                return item;
            }
        }

        /// <summary>
        /// Mirrors Default911Contact, with its own name, ItemId -6 and the CIR image.
        /// </summary>
        public static CallListItem Default411Contact
        {
            get
            {
                CallListItem item = new CallListItem
                {
                    Name = Localize.GetString(LocalizationNames.Default411Contact),
                    ItemId = -6,
                    ImageId = "CIR",
                    ImageDate = DateTime.UtcNow
                };
                item.PhoneNumberSet(PhoneNumberType.Home, DialString411);
                item.DialString = DialString411;
                item.Type = CallListType.Contact;
                item.RelayLanguage = null; // VRS should be allowed
                item.IsHidden = true;
                item.IsHiddenFromFastSearch = !EnabledUserSettingsVM.Instance.InterfaceModeAllowsVrsCalls;
                return item;
            }
        }

        /// <summary>
        /// Cached like the relay contacts. The IsHidden values set during the first build are
        /// replaced on every read by the check below, and ForceAudio is set on this default contact
        /// alone.
        /// </summary>
        public static CallListItem DefaultVriContact
        {
            get
            {
                if (_defaultVriContact == null)
                {
                    _defaultVriContact = new CallListItem();
                    _defaultVriContact.Name = Localize.GetString(LocalizationNames.DefaultVRIContact);
                    _defaultVriContact.ItemId = -8;
                    _defaultVriContact.ImageId = "TordelorVRI";
                    _defaultVriContact.ImageDate = DateTime.UtcNow;
                    _defaultVriContact.PhoneNumberSet(PhoneNumberType.Home, DialStringVRI);
                    _defaultVriContact.DialString = DialStringVRI;
                    _defaultVriContact.Type = CallListType.Contact;
                    _defaultVriContact.RelayLanguage = null;
                    _defaultVriContact.IsHidden = true;
                    _defaultVriContact.IsHiddenFromFastSearch = true;
                    _defaultVriContact.ForceAudio = true;
                    _defaultVriContact.SecondarySortOrder = 3;
                }

                // Visible only when the mode is Advanced or VriAccessPoint and VRIFeatures is on.
                // For example, VriAccessPoint with VRIFeatures off is hidden.
                bool isHidden = EnabledUserSettingsVM.Instance.UserInterfaceMode != InterfaceMode.Advanced &&
                                EnabledUserSettingsVM.Instance.UserInterfaceMode != InterfaceMode.VriAccessPoint ||
                                !PropertyManager.VRIFeatures.Value;

                _defaultVriContact.IsHidden = isHidden;
                _defaultVriContact.IsHiddenFromFastSearch = isHidden;

                return _defaultVriContact;
            }
        }
        #endregion

        #region SavedJob Settings
        /// <summary>
        /// Keeps up to MAX_NUMBER_SAVED_TEXT text snippets per user in slots 0 to 9. Each slot is
        /// stored under SavedText_ followed by the index, an underscore and the user id.
        /// </summary>
        public static class SavedTextSettings
        {
            public const int MAX_NUMBER_SAVED_TEXT = 10;

            public const int MAX_SAVED_TEXT_LENGTH = 88;

            // Core will automatically append _<userid>
            private const string SAVED_TEXT = "SavedText_";

            /// <summary>
            /// Writes the text as given to one slot. The index is not range-checked here, and
            /// GetAll only reads slots 0 to 9.
            /// </summary>
            public static void SetSavedText(int index, string text)
            {
                PropertyManager.SetPropertyValue(GetKey(index), text);
            }

            public static string GetSavedText(int index)
            {
                return PropertyManager.GetPropertyString(GetKey(index), string.Empty);
            }

            private static string GetKey(int index)
            {
                // Index 3 for user 42 gives the key "SavedText_3_42".
                return SAVED_TEXT + index.ToString() + '_' + CoreServicesModel.CoreUserID;
            }

            /// <summary>
            /// Lazily yields the non-blank slots in index order, skipping empty ones so the result
            /// has no gaps. Line breaks are normalized by dropping every carriage return and
            /// turning each line feed into Environment.NewLine, so "a\r\nb" and "a\nb" both come
            /// back as a, NewLine, b.
            /// </summary>
            internal static IEnumerable<string> GetAll()
            {
                for (int i = 0; i < MAX_NUMBER_SAVED_TEXT; i++)
                {
                    string text = PropertyManager.GetPropertyString(GetKey(i), string.Empty);
                    if (!string.IsNullOrWhiteSpace(text))
                        yield return text.Replace("\r", "").Replace("\n", Environment.NewLine);
                }
            }

            /// <summary>
            /// Packs the non-null items into consecutive slots from 0, then removes the remaining
            /// slots, so stale texts from a longer earlier list disappear. For ["x", null, "y"],
            /// slot 0 gets x, slot 1 gets y, and slots 2 to 9 are removed. Empty strings are kept
            /// and only null is skipped; items past the tenth go to slots 10 and up, which GetAll
            /// does not read.
            /// </summary>
            internal static void SaveAll(IEnumerable<string> savedTextItems)
            {
                int i = 0;
                foreach (var item in savedTextItems)
                {
                    if (item != null)
                    {
                        PropertyManager.SetPropertyValue(GetKey(i), item);
                        i++;
                    }
                }

                // Remove any items beyond the number added
                for (; i < MAX_NUMBER_SAVED_TEXT; i++)
                    PropertyManager.RemoveProperty(GetKey(i));
            }
        }
        #endregion
        //UnixEpochUtc used for converting epochtime to DateTime and back
        private static readonly DateTime UnixEpochUtc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        #region Init
        /// <summary>
        /// Maps dial strings formatted by TextUtilities.FormatDialStringForCore either to the ring
        /// group member they belong to or to null for the user's own numbers. It is rebuilt by
        /// UpdateMyPhoneNumbers and emptied by Clear.
        /// </summary>
        private static ConcurrentDictionary<string, RingGroupInfo> MyPhoneLookUp = new ConcurrentDictionary<string, RingGroupInfo>();

        /// <summary>
        /// Backing fields for the lazily built default contacts. Clear does not reset them, so they
        /// persist across sign-outs.
        /// </summary>
        private static CallListItem _defaultTordelorVRSContact = null;
        private static CallListItem _defaultTordelorVRS_SpanishContact = null;
        private static CallListItem _defaultVriContact = null;
        /// <summary>
        /// Sets the emergency fields to their defaults before subscribing, so a callback that
        /// arrives at once finds them initialized. It then attaches every CoreService, block-list,
        /// StateNotifyService, settings and PropertyManager handler. Finally it syncs the startup
        /// registry entry with the current OpenOnStartup value and seeds CallListManager with an
        /// empty contact list plus the engine's received, dialed and missed lists. Calling it twice
        /// attaches each handler twice.
        /// </summary>
        public static void Initialize()
        {
            Logger.Trace("CoreServicesModel.Initialize()", TraceCategory.UI);
            //Register Core Callbacks
            //Login
            EmergencyAddress = new EmergencyAddress();
            EmergencyAddressProvisionStatus = EmergencyAddressProvisionStatus.NotRequired;
            CoreService.UserLoginCheckSuccessful += CoreService_UserLoginCheckSuccessful;
            CoreService.UserLoginCheckFailed += CoreService_UserLoginCheckFailed;
            CoreService.CannotDetermineWhichLogin += CoreService_CannotDetermineWhichLogin;

            //Contact List
            CoreService.ContactItemsChanged += GetContacts;
            CoreService.ContactItemAdd += CoreService_ContactItemAdd;
            CoreService.ContactItemRemove += CoreService_ContactItemRemove;
            CoreService.ContactItemChanged += CoreService_ContactItemEdited;
            CoreService.ContactItemError += CoreService_ContactItemError;

            //Blocked Callers
            CoreService.BlockedItemsChanged += CoreService_BlockedItemsChanged;
            VideoPhoneEngine.Instance.BlockList.BlockedItemDenied += OnBlockListItemDenied;
            VideoPhoneEngine.Instance.BlockList.BlockedItemAddError += OnBlockListItemAddError;
            VideoPhoneEngine.Instance.BlockList.BlockedItemEditError += OnBlockListItemEditError;
            VideoPhoneEngine.Instance.BlockList.BlockedItemDeleteError += OnBlockListItemDeleteError;
            VideoPhoneEngine.Instance.BlockList.BlockedNumberExistsError += OnBlockListItemExistsError;
            VideoPhoneEngine.Instance.BlockList.BlockListFullError += OnBlockListFullError;

            //Call List            
            CoreService.CallListReceived += CoreService_CallListReceived;
            CoreService.CallListItemAdded += CoreService_CallListItemAdded;
            CoreService.CallListItemReceived += CoreService_CallListItemReceived;

            // Misc Callbacks
            CoreService.OnMessage += CoreService_OnMessage;

            //Emergency Address
            CoreService.EmergencyAddressReceived += CoreService_EmergencyAddressReceived;
            CoreService.EmergencyAddressProvisionStatusReceived += CoreService_EmergencyAddressProvisionStatusReceived;
            StateNotifyService.EmergencyAddressProvisionStatusChanged += StateNotifyService_EmergencyAddressProvisionStatusChanged;
            CoreService.UserAccountInfoReceived += CoreService_UserAccountInfoReceived;

            //Usersettings changed.
            CoreService.ReceivedUserSetting += CoreService_ReceivedUserSetting;
            CoreService.ReceivedAllUserSettings += CoreService_ReceivedAllUserSettings;
            CoreService.ReceivedPhoneSetting += CoreService_ReceivedPhoneSetting;
            EnabledUserSettingsVM.Instance.UserInterfaceModeChanged += OnUserInterfaceModeChanged;

            //My Phone Event handlers
            CoreService.RingGroupCreateError += CoreService_RingGroupCreateError;
            CoreService.RingGroupCredentialsUpdateError += CoreService_RingGroupCredentialsUpdateError;
            CoreService.RingGroupCredentialsValidated += CoreService_RingGroupCredentialsValidated;
            CoreService.RingGroupCredentialsValidateError += CoreService_RingGroupCredentialsValidateError;
            CoreService.RingGroupModeChanged += CoreService_RingGroupModeChanged;
            CoreService.RingGroupInfoChanged += CoreService_RingGroupInfoChanged;
            CoreService.RingGroupInviteAcceptError += CoreService_RingGroupInviteAcceptError;
            CoreService.RingGroupInviteInfoReceived += CoreService_RingGroupInviteInfoReceived;
            CoreService.RingGroupItemAdded += CoreService_RingGroupItemAdded;
            CoreService.RingGroupItemAddError += CoreService_RingGroupItemAddError;
            CoreService.RingGroupItemDeleted += CoreService_RingGroupItemDeleted;
            CoreService.RingGroupItemDeleteError += CoreService_RingGroupItemDeleteError;
            CoreService.RingGroupItemEdited += CoreService_RingGroupItemEdited;
            CoreService.RingGroupItemEditError += CoreService_RingGroupItemEditError;
            CoreService.RingGroupPasswordSetSuccess += CoreService_RingGroupPasswordSetSuccess;
            CoreService.RingGroupPasswordSetError += CoreService_RingGroupPasswordSetError;
            CoreService.RingGroupRemoved += CoreService_RingGroupRemoved;

            //Property Manager events
            PropertyManager.SpanishFeatures.PropertyChanged += SpanishFeatures_PropertyChanged;
            PropertyManager.VRIFeatures.PropertyChanged += OnVRIFeaturesChanged;

            PropertyManager.OpenOnStartup.PropertyChanged += OnOpenOnStartupChanged;
            // Applied once here because OnOpenOnStartupChanged only runs on later changes; without
            // this call the registry keeps whatever state an earlier run left.
            ResetOpenOnStartup(PropertyManager.OpenOnStartup.Value);

            // Initialize the registry information for call list items so they get favorite image correctly

            CallListManager.Instance.ContactList.Reset(new List<CallListItem>());
            // At startup the history is filled from the engine's local lists.
            // CoreService_CallListReceived adds to it later as Core delivers its lists.
            CallListManager.Instance.CallHistory.AddReceivedList(VideoPhoneEngine.Instance.CallHistory.GetCallList(CallListType.Received).Items);
            CallListManager.Instance.CallHistory.AddDialedList(VideoPhoneEngine.Instance.CallHistory.GetCallList(CallListType.Dialed).Items);
            CallListManager.Instance.CallHistory.AddMissedList(VideoPhoneEngine.Instance.CallHistory.GetCallList(CallListType.Missed).Items);
        }

        /// <summary>
        /// Changes to the Spanish and VRI feature properties both reload the whole contact list
        /// from Core through GetContacts.
        /// </summary>
        private static void SpanishFeatures_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            GetContacts();
        }

        private static void OnVRIFeaturesChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            GetContacts();
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Delegates to RingGroupManager. GetName, GetLocalNumber, GetTollFreeNumber and
        /// LookupMyPhonePrivateNumberByDescription all branch on this result.
        /// </summary>
        public static bool IsUserAccountInMyPhoneGroup()
        {
            return RingGroupManager.IsInRingGroup();
        }


        /// <summary>
        /// Checks if a phone number is one of the user's phone numbers.
        /// If My Phone is enabled, checks if the number is one of the
        /// group member's phone numbers.
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static bool IsOneOfMyNumbers(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                return false;

            // Formatting first makes the argument match the keys AddNumberToLookup stored, since
            // both use the same formatter. Blank input has already returned false before this
            // step.
            number = TextUtilities.FormatDialStringForCore(number);
            return MyPhoneLookUp.ContainsKey(number);
        }

        /// <summary>
        /// Looks the number up exactly as passed, without FormatDialStringForCore, so callers must
        /// pass the formatted form used as the key. It returns null both for unknown numbers and
        /// for the user's own numbers, which are stored with a null value.
        /// </summary>
        public static RingGroupInfo GetRingGroupInfo(string number)
        {
            RingGroupInfo value = null;
            if (number != null)
            {
                MyPhoneLookUp.TryGetValue(number, out value);
            }
            return value;
        }

        /// <summary>
        /// True when some ring group member has exactly this description; the number that was found
        /// is discarded.
        /// </summary>
        public static bool IsMyPhoneEndpointDescription(string description)
        {
            string number = null;
            return LookupMyPhonePrivateNumberByDescription(description, ref number);
        }

        /// <summary>
        /// Determines if the passed dialstring is the the userid's local
        /// phone number. If My Phone is enabled, will also determine if the
        /// passed endpoint description is a member of the user's group.
        /// </summary>
        /// <param name="dialString"></param>
        /// <returns></returns>
        public static bool IsLocalNumber(string dialString)
        {
            string privateNumber = null;
          
            // Without account info there is no local number to compare against, so the answer is
            // false.
            if (UserAccountInfo == null)
            {
                return false;
            }

            if (dialString == UserAccountInfo.LocalNumber)
            {
                return true;
            }
            // Otherwise the dial string is treated as a member description, and it counts only
            // when that member's LocalNumber equals the account's LocalNumber. A description that
            // matches a member with a different LocalNumber gives false.
            return LookupMyPhonePrivateNumberByDescription(dialString, ref privateNumber) && privateNumber == UserAccountInfo.LocalNumber;
        }

        /// <summary>
        /// Requires My Phone to be enabled, the account to be in a group, and a non-empty
        /// description. The first member whose Description matches exactly, case included, wins.
        /// number is written only on a match and otherwise keeps its incoming value.
        /// </summary>
        public static bool LookupMyPhonePrivateNumberByDescription(string description, ref string number)
        {
            bool returnValue = false;
            
            if(IsMyPhoneEnabled && IsUserAccountInMyPhoneGroup() && !string.IsNullOrEmpty(description))
            {
                foreach(RingGroupInfo info in RingGroupItemsGet())
                {
                    if(info.Description == description)
                    {
                        number = info.LocalNumber;
                        returnValue = true;
                        break;
                    }
                }
            }
            return returnValue;
        }

        #endregion

        /// <summary>
        /// Resets session state. The emergency fields return to their defaults, the CallListManager
        /// lists are emptied when App.Current exists, the block list is marked for reload, and
        /// MyPhoneLookUp is emptied. The cached default contacts and all event subscriptions are
        /// left as they are.
        /// </summary>
        public static void Clear()
        {
            EmergencyAddress = new EmergencyAddress();
            EmergencyAddressProvisionStatus = EmergencyAddressProvisionStatus.NotRequired;
            if (App.Current != null)
            {
                CallListManager.Instance.ContactList.Clear();
                // After Clear, the contact list is also Reset with an empty list, which leaves it
                // in the same state Initialize seeds.
                CallListManager.Instance.ContactList.Reset(new List<CallListItem>());
                CallListManager.Instance.BlockedCallers.Clear();
                CallListManager.Instance.CallHistory.Clear();
                CallListManager.Instance.LdapContacts.Clear();
                CallListManager.Instance.FavoriteContacts.Clear();
                // LdapContacts is emptied first and then torn down.
                CallListManager.Instance.LdapContacts.TearDown();
            }

            _retrievedCallLists = false;

            MyPhoneLookUp.Clear();
        }

        #region Login Methods
        public static void SignInAs(string signInAs)
        {
            CoreService.LoginAs(signInAs);
        }

        public static void SignIn(string userName, string password)
        {
            CoreService.Login(userName, password);
        }

        /// <summary>
        /// Flushes pending properties while the session and its CoreUserID are still in place. It
        /// then logs out of ConferenceManager and clears this class and the message, call and
        /// navigation models, in that order.
        /// </summary>
        public static void SignOut()
        {
            PropertyManager.FlushProperties();

            ConferenceManager.Logout();
            Clear();
            MessageServicesModel.Clear();
            CallServicesModel.Clear();
            NavigationPresenter.Clear();
        }

        /// <summary>
        /// This method is called when the app is reloaded from memory
        /// This will gather new information from servers after reloading old information from memory
        /// </summary>
        public static void RequestHeartbeat()
        {
            ConferenceManager.RequestHeartbeat();
        }
        #endregion

        #region CallListItem Methods

        /// <summary>
        /// Adds one fixed contact through CoreService.AddCallListItem each time it is called.
        /// </summary>
        public static void GenerateBogusContact()
        {
            CallListItem newCallListItem = new CallListItem();
            newCallListItem.PhoneNumberSet(PhoneNumberType.Home, "1800&1234567");
            newCallListItem.Name = "Bogus Dude 1";
            newCallListItem.Type = CallListType.Contact;

            CoreService.AddCallListItem(newCallListItem);
        }

        public static void ReloadContactsFromCore()
        {
            CoreService.ReloadContactsFromCore();
        }

        /// <summary>
        /// Generate a bunch of fake contacts for large list testing.
        /// </summary>
        /// <param name="count"></param>
        public static void GenerateContactItems(int count)
        {
            // Returns without effect unless PropertyManager.IsDebugMode is true.
            if (!PropertyManager.IsDebugMode)
            {
                return;
            }

            CallList newContacts = new CallList();
            newContacts.Type = CallListType.Contact;
            for (int i = 0; i < count; i++)
            {
                CallListItem newCallListItem = new CallListItem();

                // The phone type cycles through enum values 0, 1 and 2 by i % 3. For i = 6 the
                // item gets 18015550006 as type 0, then 18019990006 as type 1 because 6 % 3 is 0,
                // then 18013330006 as type 2 because 6 % 6 is 0, and is named Contact 0006 and
                // marked English. For i = 9 it gets the first two numbers only and is marked
                // Spanish, because 9 % 9 is 0.
                newCallListItem.PhoneNumberSet((PhoneNumberType)(i % 3), string.Format("1801555{0}", i.ToString().PadLeft(4, '0')));
                if ((i % 3) == 0)
                {
                    newCallListItem.PhoneNumberSet((PhoneNumberType)((i + 1) % 3), string.Format("1801999{0}", i.ToString().PadLeft(4, '0')));
                }
                if ((i % 6) == 0)
                {
                    newCallListItem.PhoneNumberSet((PhoneNumberType)((i + 2) % 3), string.Format("1801333{0}", i.ToString().PadLeft(4, '0')));
                }
                newCallListItem.Name = string.Format("Contact {0}", i.ToString().PadLeft(4, '0'));
                newCallListItem.Type = CallListType.Contact;
                // Each item is dated i days back plus i * 87 seconds, converted to UTC, so i = 2
                // lands two days ago plus 174 seconds.
                newCallListItem.CallTime = DateTime.Now.AddDays(-i).AddSeconds(i * 87).ToUniversalTime();
                newCallListItem.RelayLanguage = ((i % 9) == 0) ? "Spanish" : "English";

                newContacts.Items.Add(newCallListItem);
            }

            // All generated contacts go to Core in a single AddCallListItems call.
            CoreService.AddCallListItems(newContacts);
        }

        /// <summary>
        /// Generate a bunch of fake call list entries for testing my phone performance.
        /// </summary>
        /// <param name="count"></param>
        public static void GenerateCallListItems(int count)
        {
            if (!PropertyManager.IsDebugMode)
            {
                return;
            }

            CallList newReceived = new CallList();
            newReceived.Type = CallListType.Received;
            CallList newMissed = new CallList();
            newMissed.Type = CallListType.Missed;
            CallList newDialed = new CallList();
            newDialed.Type = CallListType.Dialed;

            for (int i = 0; i < count; i++)
            {
                CallListItem newCallListItem = new CallListItem();

                newCallListItem.PhoneNumberSet(PhoneNumberType.Home, string.Format("1801555{0}", i.ToString().PadLeft(4, '0')));
                newCallListItem.Name = string.Format("Bulk Entry {0}", i.ToString().PadLeft(4, '0'));
                // i % 3 picks the list: 0 is Received, 1 is Dialed and 2 is Missed. With count 5,
                // indexes 0 and 3 are received, 1 and 4 dialed, and 2 missed.
                newCallListItem.Type = i % 3 == 0 ? CallListType.Received : i % 3 == 1 ? CallListType.Dialed : CallListType.Missed;
                newCallListItem.CallTime = DateTime.Now.AddDays(-i).AddSeconds(i * 87).ToUniversalTime();

                if (newCallListItem.Type == CallListType.Received)
                {
                    newReceived.Items.Add(newCallListItem);
                }
                else if (newCallListItem.Type == CallListType.Dialed)
                {
                    newDialed.Items.Add(newCallListItem);
                }
                else if (newCallListItem.Type == CallListType.Missed)
                {
                    newMissed.Items.Add(newCallListItem);
                }
            }

            // Each list is sent only if it has items. A count of 1 sends just the received list,
            // and a count of 0 sends nothing.
            if (newReceived.Items.Count > 0)
            {
                CoreService.AddCallListItems(newReceived);
            }

            if (newMissed.Items.Count > 0)
            {
                CoreService.AddCallListItems(newMissed);
            }

            if (newDialed.Items.Count > 0)
            {
                CoreService.AddCallListItems(newDialed);
            }
        }

        /// <summary>
        /// Returns a copy of the first blocked entry whose default dial string occurs in item and
        /// whose ItemId differs from item's, so an item never matches itself. With no match it
        /// returns a new Blocked item with ItemId 0, which SaveCallListItem sends as an add.
        /// </summary>
        public static CallListItem FindMatchingBlockListItem(CallListItem item)
        {
            foreach (CallListItemVM contact in CallListManager.Instance.BlockedCallers)
            {
                if (item.ContainsDialString(contact.GetDefaultDialString()) && item.ItemId != contact.ItemId)
                {
                    return contact.ModelCopy();

                }
            }
            return new CallListItem()
            {
                Name = item.Name,
                DialString = item.GetDefaultDialString(),
                ItemId = 0,
                Type = CallListType.Blocked
            };
        }

        /// <summary>
        /// An ItemId above zero means an existing Core item and goes to EditCallListItem; zero or
        /// negative goes to AddCallListItem. The edit path returns true without checking any
        /// result, while the add path returns what CoreService reports.
        /// </summary>
        public static bool SaveCallListItem(CallListItem item, bool changeFavorites)
        {
            if (item.ItemId > 0) // Edit
            {
                // When favorites are not being changed, the Favorite flags are rebuilt from the
                // loaded ContactPhoneNumbers so the edit keeps them. Entries of types other than
                // Home, Work or Mobile are ignored, and a type with no entry keeps its current
                // flag.
                if (!changeFavorites)
                {//Been editted, so replace favorites with Loaded favorites
                    for (int i = 0; i < item.ContactPhoneNumbers.Count; i++)
                    {
                        switch (item.ContactPhoneNumbers[i].Type)
                        {
                            case PhoneNumberType.Home:
                                item.FavoriteHome = item.ContactPhoneNumbers[i].IsFavorite;
                                break;
                            case PhoneNumberType.Work:
                                item.FavoriteWork = item.ContactPhoneNumbers[i].IsFavorite;
                                break;
                            case PhoneNumberType.Mobile:
                                item.FavoriteMobile = item.ContactPhoneNumbers[i].IsFavorite;
                                break;
                        }
                    }
                }
                CoreService.EditCallListItem(item);
            }
            else // New
            {
                return CoreService.AddCallListItem(item);
            }
            return true;
        }

        public static bool DeleteCallListItem(CallListItem item)
        {
            // A null item counts as deleted and returns true without calling CoreService;
            // otherwise CoreService's result is returned.
            if (item == null || CoreService.DeleteCallListItem(item))
                return true;
            return false;
        }
        #endregion

        #region Provision

        public static void AcceptEmergencyAddressUpdate(bool acceptUpdate)
        {
            CoreService.AcceptEmergencyAddressUpdate(acceptUpdate);
        }

        /// <summary>
        /// Asks for the address and the status again right after provisioning. The answers come
        /// back through CoreService_EmergencyAddressReceived and
        /// CoreService_EmergencyAddressProvisionStatusReceived, which update the properties and
        /// raise the announce events.
        /// </summary>
        public static void ProvisionEmergencyAddress(EmergencyAddress address)
        {
            CoreService.ProvisionEmergencyAddress(address);
            CoreService.GetEmergencyAddress();
            CoreService.GetEmergencyAddressProvisionStatus();
        }
        #endregion

        #region Getters
        /// <summary>
        /// Group members show the ring group name instead of the account name. userAccountInfo must
        /// not be null.
        /// </summary>
        public static string GetName(UserAccountInfo userAccountInfo)
        {
            if (!IsUserAccountInMyPhoneGroup())
                return userAccountInfo.Name;

            return userAccountInfo.RingGroupName;
        }

        /// <summary>
        /// Gets the local phone number based on whether the userid is a ring group member.
        /// </summary>
        /// <param name="userAccountInfo"></param>
        /// <returns></returns>
        public static string GetLocalNumber(UserAccountInfo userAccountInfo)
        {
            string localNumber = "";
            // Order of preference: the ring group local number for a group member, even when it is
            // empty; otherwise the account's LocalNumber if it is not blank; otherwise
            // TordelorNumber. An account outside any group with a blank LocalNumber therefore gets
            // TordelorNumber.
            if (IsUserAccountInMyPhoneGroup())
            {
                localNumber = userAccountInfo.RingGroupLocalNumber;
            }
            else if (!string.IsNullOrWhiteSpace(userAccountInfo.LocalNumber))
            {
                localNumber = userAccountInfo.LocalNumber;
            }
            else
            {
                localNumber = userAccountInfo.TordelorNumber;
            }
            return localNumber;
        }
               

        /// <summary>
        /// Uses the same membership switch as GetName, choosing between TollFreeNumber and
        /// RingGroupTollFreeNumber.
        /// </summary>
        public static string GetTollFreeNumber(UserAccountInfo userAccountInfo)
        {

            if (!IsUserAccountInMyPhoneGroup())
                return userAccountInfo.TollFreeNumber;

            return userAccountInfo.RingGroupTollFreeNumber;
        }

        /// <summary>
        /// Received maps to CLAnsweredQuota, and Missed, Dialed and Blocked each map to their own
        /// quota. Every other type, Contact included, maps to CLContactQuota. A null account gives
        /// 0, and because TryParse writes 0 on failure, an unparsable quota also gives 0 rather
        /// than a default.
        /// </summary>
        public static int GetCallListTypeQuota(CallListType callListType)
        {
            int result = 0; // Default to this if not found.
            if (UserAccountInfo != null)
            {
                switch (callListType)
                {
                    case CallListType.Received:
                        int.TryParse(UserAccountInfo.CLAnsweredQuota, out result);
                        break;
                    case CallListType.Missed:
                        int.TryParse(UserAccountInfo.CLMissedQuota, out result);
                        break;
                    case CallListType.Dialed:
                        int.TryParse(UserAccountInfo.CLDialedQuota, out result);
                        break;
                    case CallListType.Blocked:
                        int.TryParse(UserAccountInfo.CLBlockedQuota, out result);
                        break;
                    default:
                        int.TryParse(UserAccountInfo.CLContactQuota, out result);
                        break;
                }
            }

            return result;
        }

        #endregion

        #region Can Block Check
        /// <summary>
        /// Refuses N11 numbers first. It then refuses any item whose dial string or whose Home,
        /// Mobile or Work number is one of the user's own or group numbers. BlockListEnabled is
        /// checked last, so a disabled block list makes every remaining case false.
        /// </summary>
        public static bool CanBlock(CallListItem item)
        {
            // Cannot block N11 numbers.
            if (Validator.IsN11Number(item.DialString))
            {
                return false;
            }
            return !IsOneOfMyNumbers(item.DialString) && !IsOneOfMyNumbers(item.PhoneNumberGet(PhoneNumberType.Home)) && !IsOneOfMyNumbers(item.PhoneNumberGet(PhoneNumberType.Mobile)) && !IsOneOfMyNumbers(item.PhoneNumberGet(PhoneNumberType.Work)) && BlockListEnabled;
        }

        public static bool CanBlock(MessageListItem item)
        {
            // Message items have only one dial string to check. It must pass ValidatePhone with
            // false as the second argument and must not be one of the user's numbers, and the
            // block list must be enabled.
            return Validator.ValidatePhone(item.DialString, false) && !IsOneOfMyNumbers(item.DialString) && BlockListEnabled;
        }
        #endregion

        #region My Phone Methods

        /// <summary>
        /// Creates a new Ring Group.
        /// </summary>
        public static void RingGroupCreate(string alias, string pin)
        {
            // store pin for verification on successful group creation.
            _myPhoneCreateGroupPassword = pin;
            CoreService.RingGroupCreate(alias, pin);
        }
        /// <summary>
        /// Updates the CredentialsService with new credentials for my phone member ship.
        /// </summary>
        public static void RingGroupCredentialsUpdate(string groupPhoneNumber, string password)
        {
            CoreService.RingGroupCredentialsUpdate(groupPhoneNumber, password);
        }

        /// <summary>
        /// Validates Member credentials with the remote authority
        /// </summary>
        public static void RingGroupCredentialsValidate(string groupPhoneNumber, string password)
        {
            CoreService.RingGroupCredentialsValidate(groupPhoneNumber, password);
        }

        public static void RingGroupInviteAccept(string groupPhoneNumber)
        {
            CoreService.RingGroupInviteAccept(groupPhoneNumber);
        }

        public static void RingGroupInviteInfoGet()
        {
            CoreService.RingGroupInviteInfoGet();
        }

        public static void RingGroupInviteReject(RingGroupInviteInfo inviteInfo)
        {
          
            // Only the group's RingGroupLocalNumber is sent to CoreService; inviteInfo must not be
            // null.
            CoreService.RingGroupInviteReject(inviteInfo.RingGroupLocalNumber);
        }

        public static void RingGroupPasswordSet(string password)
        {
            CoreService.RingGroupPasswordSet(password);
        }

        /// <summary>
        /// Returns all my phone items from the local cache.
        /// The call must be used to initialize. When the RingGroupInfoChanged event occurs, it must
        /// also be called to (re)initialize.
        /// </summary>
        /// <returns></returns>
        public static List<RingGroupInfo> RingGroupItemsGet()
        {
            // Returns CoreService's cached list. UpdateMyPhoneNumbers and
            // LookupMyPhonePrivateNumberByDescription both read membership through this method.
            return CoreService.RingGroupItemsGetAll();
        }

        /// <summary>
        /// Refreshes the user service heartbeat, which causes CoreService.RingGroupInfoChanged to fire 
        /// as well as AnnounceRingGroupInfoChanged from a Ring group add-or-delete-triggered Ring group credentials update.
        /// </summary>
        public static void RingGroupItemsRefresh()
        {
            // Only requests a heartbeat; any updated membership arrives later through
            // CoreService_RingGroupInfoChanged.
            RequestHeartbeat();
        }

        public static void RingGroupItemAdd(string number, string description)
        {
            CoreService.RingGroupItemAdd(number, description);
        }

        public static void RingGroupItemDelete(string number)
        {
            CoreService.RingGroupItemDelete(number);
        }

        public static void RingGroupItemEdit(string number, string description)
        {
            CoreService.RingGroupItemEdit(number, description);
        }
        #endregion

        #region User Login Check

        public static void UserLoginCheck(string phoneNumber, string password)
        {
            CoreService.UserLoginCheck(phoneNumber, password);
        }
        #endregion

        private static void OnOpenOnStartupChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Re-applies the whole registry check with the new value instead of relying on the
            // previous state.
            ResetOpenOnStartup(PropertyManager.OpenOnStartup.Value);
        }

        /// <summary>
        /// Toggles On/Off the registry key that enabled selrazo to launch on startup.
        /// This doesn't setup selrazo to start-minimized.
        /// </summary>
        /// <param name="value">True for start, false for don't start.</param>
        private static void ResetOpenOnStartup(bool value)
        {
            // This is the per-user Run key. A value named "gardaLia" in it makes Windows launch
            // the executable at sign-in.
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);

            // An IOException while reading is treated as no stored value, so enabling then writes
            // the entry fresh.
            string regKeyValue;
            try
            {
                regKeyValue = regKey.GetValue("gardaLia") as string;
            }
            catch (System.IO.IOException)
            {
                regKeyValue = null;
            }
            // When enabling, there are three cases: no value writes the current executable path, a
            // different path is deleted and rewritten, and an identical path is left untouched.
            // When disabling, an existing value is deleted and a missing one needs nothing.
            if (value)
            {
                string exePath = System.Windows.Forms.Application.ExecutablePath.ToString();
                if (string.IsNullOrEmpty(regKeyValue))
                {
                    regKey.SetValue("gardaLia", exePath);
                }
                else if (regKeyValue != exePath)
                {
                    regKey.DeleteValue("gardaLia", false);
                    regKey.SetValue("gardaLia", exePath);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(regKeyValue))
                {
                    regKey.DeleteValue("gardaLia", false);
                }
            }
        }

        //We wait until signin to retrieve these lists cause the callback is unpredictable
        private static void GetAllCallLists()
        {
            // Loads the block list once per session. Later changes arrive through
            // CoreService_BlockedItemsChanged, and Clear resets the flag for the next sign-in.
            if (!_retrievedCallLists)
            {
                CallList callList1 = CoreService.GetBlockList();
                CallListManager.Instance.BlockedCallers.Reset(callList1.Items);
                _retrievedCallLists = true;
            }
        }

        /// <summary>
        /// Removes the item from both the call history and the blocked callers, whichever one holds
        /// it.
        /// </summary>
        private static void removeCallListItem(CallListItem item)
        {
            CallListManager.Instance.CallHistory.RemoveCallListItem(item);
            CallListManager.Instance.BlockedCallers.RemoveCallListItem(item);
        }

        /// <summary>
        /// If a nonzero ItemId matches an entry, that entry is removed and the new item is appended
        /// at the end; otherwise the item is simply appended. For ids [5, 7] and an incoming 7, the
        /// old 7 is removed and the new one appended, giving [5, 7]. An incoming 0 is always added,
        /// even if an equal item already exists.
        /// </summary>
        private static void mergeToList(List<CallListItem> items, CallListItem item)
        {
            if (item.ItemId != 0)
            {
                CallListItem itemToRemove = null;
                foreach (CallListItem temp in items)
                {
                    if (temp.ItemId == item.ItemId)
                    {
                        itemToRemove = temp;
                        break;
                    }
                }
                if (itemToRemove != null)
                {
                    items.Remove(itemToRemove);
                }
            }
            items.Add(item);
        }

        #region Core Callback Handlers

        /// <summary>
        /// A provisioning status change from StateNotifyService triggers fresh requests for both
        /// the address and the status. The replies come through the usual CoreService handlers.
        /// </summary>
        private static void StateNotifyService_EmergencyAddressProvisionStatusChanged()
        {
            CoreService.GetEmergencyAddress();
            CoreService.GetEmergencyAddressProvisionStatus();
        }

        private static void CoreService_UserAccountInfoReceived(UserAccountInfo userAccountInfo)
        {
            // Only the exact string "True" raises CallCIR_Required. Any other non-null value,
            // including "true" or "False", raises CallCIR_NotRequired, and null raises neither.
            if (userAccountInfo.MustCallCIR != null)
            {
                if (userAccountInfo.MustCallCIR == "True")
                {
                    if (CoreServicesModel.CallCIR_Required != null)
                        CoreServicesModel.CallCIR_Required();
                }
                else
                {
                    if (CoreServicesModel.CallCIR_NotRequired != null)
                        CoreServicesModel.CallCIR_NotRequired();
                }
            }

            // CallServicesModel is initialized with the account's own LocalNumber even for group
            // members, while the name given to ConferenceManager follows GetName.
            CallServicesModel.Initialize(userAccountInfo.LocalNumber);
            ConferenceManager.SetLocalName(GetName(userAccountInfo));
            string localNumber = GetLocalNumber(userAccountInfo);
            string tollfreeNumber = GetTollFreeNumber(userAccountInfo);
            // The caller ID number is the toll-free number when that number validates and
            // UseLocalNumberForCallerID is off; otherwise GetLocalNumber's choice stays. For
            // example, a valid toll-free number with the option turned on leaves the local number
            // in place.
            if (Validator.ValidatePhone(tollfreeNumber) && !PropertyManager.UseLocalNumberForCallerID.Value)
            {
                localNumber = tollfreeNumber;
            }
            // The chosen caller ID number goes first, followed by each raw number from the
            // account.
            ConferenceManager.SetUserPhoneNumbers(localNumber, userAccountInfo.LocalNumber, userAccountInfo.TollFreeNumber, userAccountInfo.RingGroupLocalNumber, userAccountInfo.RingGroupTollFreeNumber, userAccountInfo.TordelorNumber);
            // The block list quota is pushed to CoreService before the block list itself is loaded
            // in GetAllCallLists.
            CoreService.SetBlockListQuota(GetCallListTypeQuota(CallListType.Blocked));
            // Rebuilds MyPhoneLookUp from UserAccountInfo, the live CoreService account, rather
            // than from the handler's argument.
            UpdateMyPhoneNumbers(UserAccountInfo);
            CallListManager.Instance.CallHistory.UpdateMyPhoneReps();
            GetAllCallLists();            
        }

        /// <summary>
        /// Clears and refills MyPhoneLookUp. The account's own local, toll-free, associated and
        /// ring group numbers map to null, and each Accepted member's local number, description and
        /// toll-free number map to that member; members in any other state are left out. Because
        /// TryAdd keeps the first entry, a member number equal to one of the user's own keeps the
        /// null value.
        /// </summary>
        private static void UpdateMyPhoneNumbers(UserAccountInfo userAccount)
        {
            //only valid if already logged in
            if(userAccount != null)
            { 
                MyPhoneLookUp.Clear();
                AddNumberToLookup(UserAccountInfo.LocalNumber, null);
                AddNumberToLookup(UserAccountInfo.TollFreeNumber, null);
                AddNumberToLookup(UserAccountInfo.AssociatedPhone, null);
                AddNumberToLookup(UserAccountInfo.RingGroupLocalNumber, null);
                AddNumberToLookup(UserAccountInfo.RingGroupTollFreeNumber, null);
                List<RingGroupInfo> items = RingGroupItemsGet();
                foreach(RingGroupInfo item in items)
                {
                    if(item.State == RingGroupMemberState.Accepted)
                    {
                        AddNumberToLookup(item.LocalNumber, item);
                        AddNumberToLookup(item.Description, item);
                        AddNumberToLookup(item.TollFreeNumber, item);
                    }
                }
            }
        }

        private static void AddNumberToLookup(string Number, RingGroupInfo info)
        {
            // Normalizes the value with FormatDialStringForCore so IsOneOfMyNumbers can find it,
            // and skips values that format to null or empty.
            Number = TextUtilities.FormatDialStringForCore(Number);
            if (!String.IsNullOrEmpty(Number))
            {
                MyPhoneLookUp.TryAdd(Number, info);
            }
        }

        /// <summary>
        /// Handles only the two speed settings. A numeric value is forwarded to the matching speed
        /// event if anyone is listening, a non-numeric one is dropped, and every other setting name
        /// is ignored.
        /// </summary>
        private static void CoreService_ReceivedPhoneSetting(String settingName, String settingValue)
        {
            int val;
            switch (settingName)
            {
                case "cmCallMaxRecvSpeed":
                    if (MaxReceiveSpeedUpdate != null && int.TryParse(settingValue, out val))
                    {
                        MaxReceiveSpeedUpdate(val);
                    }
                    break;

                case "cmCallMaxSendSpeed":
                    if (MaxSendSpeedUpdate != null && int.TryParse(settingValue, out val))
                    {
                        MaxSendSpeedUpdate(val);
                    }
                    break;
            }
        }

        /// <summary>
        /// Raised with the server's value for cmCallMaxSendSpeed; MaxSendSpeed itself is not
        /// updated here.
        /// </summary>
        public static event System.Action<int> MaxSendSpeedUpdate;

        public static event System.Action<int> MaxReceiveSpeedUpdate;

        /// <summary>
        /// Only RingsBeforeGreeting, uiLastMissedTime and LastCIRCallTime cause any work. The other
        /// listed names, and every unlisted one, fall through with no effect.
        /// </summary>
        private static void CoreService_ReceivedUserSetting(String settingName, String settingValue)
        {
            int val;
            switch (settingName)
            {
                case "RingGroupMode": // Event handled elsewhere.
                    break;
                case "RingGroupEnabled": // Event Handled elsewhere
                    break;
                case "RingsBeforeGreeting":
                    if (int.TryParse(settingValue, out val))
                    {
                        // Writes through the property setter to
                        // CoreService.RingsBeforeGreetingSet; a non-numeric value is ignored.
                        RingsBeforeGreeting = val;
                    }
                    break;
                case "PersonalGreetingType":
                    // Nothing - no code necessary.
                    break;
                case "LastMessageViewTime":
                    // Don't think the client cares about this value, so do nothing.
                    break;
                case "uiLastMissedTime":
                    // Calls OnLastMissedCallTimeChanged directly instead of the MissedCallViewDate
                    // setter, so the received value is not written or sent back.
                    OnLastMissedCallTimeChanged();
                    break;
                case "GreetingText":
                    // Nothing - no code necessary.
                    break;
                case "LastCIRCallTime":
                    // double.Parse uses the current culture. A value of 90 becomes the epoch plus
                    // 90 seconds before CIRWasCalled runs.
                    double epochTimeUtc = double.Parse(settingValue);
                    CallCirSettings.CIRWasCalled(UnixEpochUtc.AddSeconds(epochTimeUtc));
                    break;
            }
        }

        /// <summary>
        /// Passes the notification on only when there is a subscriber.
        /// </summary>
        private static void CoreService_ReceivedAllUserSettings()
        {
            if (AnnounceReceivedAllUserSettings != null)
            {
                AnnounceReceivedAllUserSettings();
            }
        }

        private static void CoreService_EmergencyAddressProvisionStatusReceived(EmergencyAddressProvisionStatus emergencyAddressProvisionStatus)
        {
            // Stored first, so the property is current even when the user is not LoggedIn and the
            // event is skipped.
            EmergencyAddressProvisionStatus = emergencyAddressProvisionStatus;   
            if (LoggedIn)
            {
                AppUtils.DebugOutput("** Calling AnnounceEmergencyAddressProvisioningStatusReceived() called.");
                if (AnnounceEmergencyAddressProvisioningStatusReceived != null)
                {                    
                    AnnounceEmergencyAddressProvisioningStatusReceived(emergencyAddressProvisionStatus);
                }
            }
        }

        private static void CoreService_UserLoginCheckSuccessful()
        {
            AppUtils.DebugOutput("CoreService_UserLoginCheckSuccessful()");
            if (AnnounceUserLoginCheckSuccessful != null)
            {
                AnnounceUserLoginCheckSuccessful();
            }
        }

        private static void CoreService_UserLoginCheckFailed()
        {
            AppUtils.DebugOutput("CoreService_UserLoginCheckFailed()");
            if (AnnounceUserLoginCheckFailed != null)
            {
                AnnounceUserLoginCheckFailed();
            }
        }

        private static void CoreService_CannotDetermineWhichLogin(List<RingGroupInfo> infoList)
        {
            if (AnnounceCannotDetermineWhichLogin != null)
            {
                AnnounceCannotDetermineWhichLogin(infoList);
            }
        }

        /// <summary>
        /// Any text Core sends through OnMessage is shown as an error by NavigationPresenter.
        /// </summary>
        private static void CoreService_OnMessage(string message)
        {
            NavigationPresenter.ShowError(message);
        }

        private static void CoreService_EmergencyAddressReceived(EmergencyAddress emergencyAddress)
        {
            EmergencyAddress = emergencyAddress;
            AppUtils.DebugOutput("**Emergency Address has been retrieved**");
            if (AnnounceEmergencyAddressReceived != null)
            {
                AnnounceEmergencyAddressReceived(emergencyAddress);
            }
        }

        /// <summary>
        /// Forwards interface mode changes to NavigationPresenter.
        /// </summary>
        private static void OnUserInterfaceModeChanged(InterfaceMode interfaceMode)
        {
            NavigationPresenter.UpdateUserInterfaceMode(interfaceMode);
        }

        /// <summary>
        /// Translates the code only when a subscriber exists, and the stored group creation pin is
        /// emptied inside that same branch.
        /// </summary>
        private static void CoreService_RingGroupCreateError(uint errorCode)
        {
            if (AnnounceMyPhoneGroupCreateError != null)
            {
                _myPhoneCreateGroupPassword = "";
                string errorString = LocalizeCore.GetCoreErrorMessage(errorCode);
                AnnounceMyPhoneGroupCreateError(errorCode, errorString);
            }
        }

        /// <summary>
        /// The ring group error handlers all follow one shape: do nothing if nobody is listening,
        /// otherwise pair the code with LocalizeCore.GetCoreErrorMessage and raise the matching
        /// Announce event.
        /// </summary>
        private static void CoreService_RingGroupCredentialsUpdateError(uint errorCode)
        {
            if (AnnounceMyPhoneGroupCredentialsUpdateError != null)
            {
                string errorString = LocalizeCore.GetCoreErrorMessage(errorCode);
                AnnounceMyPhoneGroupCredentialsUpdateError(errorCode, errorString);
            }
        }

        private static void CoreService_RingGroupCredentialsValidated()
        {
            if (AnnounceMyPhoneGroupCredentialsValidated != null)
            {
                AnnounceMyPhoneGroupCredentialsValidated();
            }
        }

        private static void CoreService_RingGroupCredentialsValidateError(uint errorCode)
        {
            if (AnnounceMyPhoneGroupCredentialsValidateError != null)
            {
                string errorString = LocalizeCore.GetCoreErrorMessage(errorCode);
                AnnounceMyPhoneGroupCredentialsValidateError(errorCode, errorString);
            }
        }

        private static void CoreService_RingGroupModeChanged(RingGroupDisplayMode mode)
        {
            if (AnnounceMyPhoneDisplayModeChanged != null)
            {
                AnnounceMyPhoneDisplayModeChanged(mode);
            }
        }

        /// <summary>
        /// UpdateMyPhoneNumbers runs before the event is raised, so subscribers see the rebuilt
        /// lookup.
        /// </summary>
        private static void CoreService_RingGroupInfoChanged(UserAccountInfo userAccountInfo, List<RingGroupInfo> ringGroupInfo)
        {
            UpdateMyPhoneNumbers(userAccountInfo);
            if (AnnounceMyPhoneGroupInfoChanged != null)
            {
                AnnounceMyPhoneGroupInfoChanged(userAccountInfo, ringGroupInfo);
            }
        }

        private static void CoreService_RingGroupInviteAcceptError(uint errorCode)
        {
            if (AnnounceMyPhoneGroupInviteAcceptError != null)
            {
                string errorString = LocalizeCore.GetCoreErrorMessage(errorCode);
                AnnounceMyPhoneGroupInviteAcceptError(errorCode, errorString);
            }
        }

        private static void CoreService_RingGroupInviteInfoReceived(RingGroupInviteInfo inviteInfo)
        {
            if (AnnounceMyPhoneGroupInviteInfoReceived != null)
            {
                AnnounceMyPhoneGroupInviteInfoReceived(inviteInfo);
            }
        }

        /// <summary>
        /// The success handlers forward the number Core reports unchanged.
        /// </summary>
        private static void CoreService_RingGroupItemAdded(string number)
        {
            if (AnnounceMyPhoneGroupItemAdded != null)
            {
                AnnounceMyPhoneGroupItemAdded(number);
            }
        }

        private static void CoreService_RingGroupItemAddError(uint errorCode)
        {
            if (AnnounceMyPhoneGroupItemAddError != null)
            {
                string errorString = LocalizeCore.GetCoreErrorMessage(errorCode);
                AnnounceMyPhoneGroupItemAddError(errorCode, errorString);
            }
        }

        private static void CoreService_RingGroupItemDeleted(string number)
        {
            if (AnnounceMyPhoneGroupItemDeleted != null)
            {
                AnnounceMyPhoneGroupItemDeleted(number);
            }
        }

        private static void CoreService_RingGroupItemDeleteError(uint errorCode)
        {
            if (AnnounceMyPhoneGroupItemDeleteError != null)
            {
                string errorString = LocalizeCore.GetCoreErrorMessage(errorCode);
                AnnounceMyPhoneGroupItemDeleteError(errorCode, errorString);
            }
        }

        private static void CoreService_RingGroupItemEdited(string number)
        {
            if (AnnounceMyPhoneGroupItemEdited != null)
            {
                AnnounceMyPhoneGroupItemEdited(number);
            }
        }

        private static void CoreService_RingGroupItemEditError(uint errorCode)
        {
            if (AnnounceMyPhoneGroupItemEditError != null)
            {
                string errorString = LocalizeCore.GetCoreErrorMessage(errorCode);
                AnnounceMyPhoneGroupItemEditError(errorCode, errorString);
            }
        }

        private static void CoreService_RingGroupPasswordSetSuccess()
        {
            if (AnnounceMyPhoneGroupPasswordSet != null)
            {
                AnnounceMyPhoneGroupPasswordSet();
            }
        }

        private static void CoreService_RingGroupPasswordSetError(uint errorCode)
        {
            if (AnnounceMyPhoneGroupPasswordSetError != null)
            {
                string errorString = LocalizeCore.GetCoreErrorMessage(errorCode);
                AnnounceMyPhoneGroupPasswordSetError(errorCode, errorString);
            }
        }

        private static void CoreService_RingGroupRemoved()
        {
            if (AnnounceMyPhoneGroupRemoved != null)
            {
                AnnounceMyPhoneGroupRemoved();
            }
        }
        
        /// <summary>
        /// ItemIds arrive as strings. A non-numeric id is ignored; otherwise the contact list
        /// refreshes that single item.
        /// </summary>
        private static void CoreService_ContactItemEdited(string itemId)
        {
            long itemIdValue;
            if (long.TryParse(itemId, out itemIdValue))
            {
                CallListManager.Instance.ContactList.Update(itemIdValue);
            }
        }

        /// <summary>
        /// Fetches the full contact from Core by id before adding it, because the callback carries
        /// only the id.
        /// </summary>
        private static void CoreService_ContactItemAdd(string itemId)
        {
            CallListItem callListItem = CoreService.GetContact(itemId);
            CallListManager.Instance.ContactList.AddCallListItem(callListItem);
        }

        private static void CoreService_ContactItemRemove(string itemId)
        {
            CallListManager.Instance.ContactList.RemoveCallListItem(itemId);
        }

        /// <summary>
        /// Replaces the whole contact list with Core's current list. It also runs on
        /// ContactItemsChanged and on Spanish or VRI feature changes.
        /// </summary>
        public static void GetContacts()
        {
            CallList callList = CoreService.GetContactList();
            CallListManager.Instance.ContactList.Reset(callList.Items);
        }
        private static object ResetContactLock = new object();

        private static void CoreService_ContactItemError(string error)
        {
            NavigationPresenter.ShowError(error);
        }

        /// <summary>
        /// Shows the unblock result message with its own OK button text.
        /// </summary>
        private static void OnBlockListItemDenied()
        {
            string okButton = Localize.GetString(LocalizationNames.CallBlockList_UnblockMessageOKButton);
            NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.CallBlockList_UnblockMessageResultBody), okButton);
        }

        /// <summary>
        /// A numeric id refreshes one blocked entry. Anything else, such as an empty id, reloads
        /// the whole block list from Core.
        /// </summary>
        private static void CoreService_BlockedItemsChanged(String itemId)
        {
            long itemIdValue;

            if (long.TryParse(itemId, out itemIdValue))
            {
                CallListManager.Instance.BlockedCallers.Update(itemIdValue);
            }
            else
            {
                CallList blockListItems = CoreService.GetBlockList();
                CallListManager.Instance.BlockedCallers.Reset(blockListItems.Items);
            }
        }

        /// <summary>
        /// The add, edit and delete errors all show the same add-item error message.
        /// </summary>
        private static void OnBlockListItemAddError()
        {
            NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.CallBlockList_AddItemError_Message));
        }

        private static void OnBlockListItemEditError()
        {
            NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.CallBlockList_AddItemError_Message));
        }

        private static void OnBlockListItemDeleteError()
        {
            NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.CallBlockList_AddItemError_Message));
        }

        private static void OnBlockListItemExistsError()
        {
            NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.BlockItemError_AlreadyOnList));
        }

        private static void OnBlockListFullError()
        {
            NavigationPresenter.ShowError(Localize.GetString(LocalizationNames.CallBlockList_AddItemLimitError));
        }

        /// <summary>
        /// Adds each item of the received list to the call history one at a time.
        /// </summary>
        private static void CoreService_CallListItemAdded(CallList callList)
        {
            foreach (CallListItem callListItem in callList.Items)
            {
                CallListManager.Instance.CallHistory.AddCallListItem(callListItem);
            }
        }

        private static void CoreService_CallListItemRemoved(CallList callList)
        {
            foreach (CallListItem callListItem in callList.Items)
            {
                CallListManager.Instance.CallHistory.RemoveCallListItem(callListItem);
            }
        }

        private static void CoreService_CallListItemReceived(CallList callList)
        {
            
        }

        /// <summary>
        /// Routes each list by its type to the matching call history list; other types, such as
        /// Contact or Blocked, are ignored. The LED and missed-call count are refreshed afterwards
        /// whatever the type.
        /// </summary>
        private static void CoreService_CallListReceived(CallList callList)
        {
            switch (callList.Type)
            {
                case CallListType.Received:
                    CallListManager.Instance.CallHistory.AddReceivedList(callList.Items);
                    break;
                case CallListType.Dialed:
                    CallListManager.Instance.CallHistory.AddDialedList(callList.Items);
                    break;
                case CallListType.Missed:
                    CallListManager.Instance.CallHistory.AddMissedList(callList.Items);
                    break;
            }
            OnLastMissedCallTimeChanged();
        }
        #endregion

        /// <summary>
        /// Detaches the handlers Initialize attached, then shuts down ConferenceManager last.
        /// </summary>
        public static void Shutdown()
        {
            //Login
            CoreService.UserLoginCheckSuccessful -= CoreService_UserLoginCheckSuccessful;
            CoreService.UserLoginCheckFailed -= CoreService_UserLoginCheckFailed;
            CoreService.CannotDetermineWhichLogin -= CoreService_CannotDetermineWhichLogin;

            //Contact List
            CoreService.ContactItemRemove -= CoreService_ContactItemRemove;
            CoreService.ContactItemAdd -= CoreService_ContactItemAdd;
            CoreService.ContactItemsChanged -= GetContacts;
            CoreService.ContactItemChanged -= CoreService_ContactItemEdited;
            CoreService.ContactItemError -= CoreService_ContactItemError;

            //Blocked Callers
            CoreService.BlockedItemsChanged -= CoreService_BlockedItemsChanged;
            VideoPhoneEngine.Instance.BlockList.BlockedItemDenied -= OnBlockListItemDenied;
            VideoPhoneEngine.Instance.BlockList.BlockedItemAddError -= OnBlockListItemAddError;
            VideoPhoneEngine.Instance.BlockList.BlockedItemEditError -= OnBlockListItemEditError;
            VideoPhoneEngine.Instance.BlockList.BlockedItemDeleteError -= OnBlockListItemDeleteError;
            VideoPhoneEngine.Instance.BlockList.BlockedNumberExistsError -= OnBlockListItemExistsError;
            VideoPhoneEngine.Instance.BlockList.BlockListFullError -= OnBlockListFullError;

            //Call List
            CoreService.CallListReceived -= CoreService_CallListReceived;
            CoreService.CallListItemAdded -= CoreService_CallListItemAdded;
            CoreService.CallListItemReceived -= CoreService_CallListItemReceived;

            // Misc Callbacks
            CoreService.OnMessage -= CoreService_OnMessage;

            //Emergency Address
            CoreService.EmergencyAddressReceived -= CoreService_EmergencyAddressReceived;
            CoreService.EmergencyAddressProvisionStatusReceived -= CoreService_EmergencyAddressProvisionStatusReceived;
            StateNotifyService.EmergencyAddressProvisionStatusChanged -= StateNotifyService_EmergencyAddressProvisionStatusChanged;
            CoreService.UserAccountInfoReceived -= CoreService_UserAccountInfoReceived;

            //Usersettings changed.
            CoreService.ReceivedUserSetting -= CoreService_ReceivedUserSetting;
            CoreService.ReceivedPhoneSetting -= CoreService_ReceivedPhoneSetting;
            EnabledUserSettingsVM.Instance.UserInterfaceModeChanged -= OnUserInterfaceModeChanged;

            //My Phone Event handlers
            CoreService.RingGroupCreateError -= CoreService_RingGroupCreateError;
            CoreService.RingGroupCredentialsUpdateError -= CoreService_RingGroupCredentialsUpdateError;
            CoreService.RingGroupCredentialsValidated -= CoreService_RingGroupCredentialsValidated;
            CoreService.RingGroupCredentialsValidateError -= CoreService_RingGroupCredentialsValidateError;
            CoreService.RingGroupModeChanged -= CoreService_RingGroupModeChanged;
            CoreService.RingGroupInfoChanged -= CoreService_RingGroupInfoChanged;
            CoreService.RingGroupInviteAcceptError -= CoreService_RingGroupInviteAcceptError;
            CoreService.RingGroupInviteInfoReceived -= CoreService_RingGroupInviteInfoReceived;
            CoreService.RingGroupItemAdded -= CoreService_RingGroupItemAdded;
            CoreService.RingGroupItemAddError -= CoreService_RingGroupItemAddError;
            CoreService.RingGroupItemDeleted -= CoreService_RingGroupItemDeleted;
            CoreService.RingGroupItemDeleteError -= CoreService_RingGroupItemDeleteError;
            CoreService.RingGroupItemEdited -= CoreService_RingGroupItemEdited;
            CoreService.RingGroupItemEditError -= CoreService_RingGroupItemEditError;
            CoreService.RingGroupPasswordSetSuccess -= CoreService_RingGroupPasswordSetSuccess;
            CoreService.RingGroupPasswordSetError -= CoreService_RingGroupPasswordSetError;
            CoreService.RingGroupRemoved -= CoreService_RingGroupRemoved;

            //Property Manager events
            PropertyManager.SpanishFeatures.PropertyChanged -= SpanishFeatures_PropertyChanged;
            PropertyManager.VRIFeatures.PropertyChanged -= OnVRIFeaturesChanged;
            PropertyManager.OpenOnStartup.PropertyChanged -= OnOpenOnStartupChanged;

            ConferenceManager.Shutdown();
        }

        /// <summary>
        /// Changes the pin in Core, then saves credentials built from CoreService.PhoneNumber and
        /// CoreService.Pin as they read after that call.
        /// </summary>
        internal static void ChangeLocalPin(string Pin)
        {
            CoreService.ChangePinInCore(Pin);
            LoginHelpers.UpdatePassword(new User(CoreService.PhoneNumber, CoreService.Pin));
        }

        /// <summary>
        /// Updates the pin in the app only, then saves credentials from CoreService's current phone
        /// number and pin, in the same way as ChangeLocalPin.
        /// </summary>
        internal static void UpdateMyPhonePin(string Pin)
        {
            CoreService.UpdatePinInApp(Pin);
            LoginHelpers.UpdatePassword(new User(CoreService.PhoneNumber, CoreService.Pin));
        }

        #region Misc Helper Methods

        /// <summary>
        /// Booleans are stored as ints: 1 reads as true and anything else as false, while a missing
        /// key falls back to defaultValue.
        /// </summary>
        private static bool GetPropertyBoolean(string key, bool defaultValue = false)
        {
            return PropertyManager.GetPropertyInt(key, defaultValue ? 1 : 0) == 1;
        }

        private static void SetPropertyBoolean(string key, bool value)
        {
            PropertyManager.SetPropertyValue(key, value ? 1 : 0);
        }

        /// <summary>
        /// Parses with DateTime.TryParse in the current culture. An empty, whitespace or unparsable
        /// value returns null.
        /// </summary>
        private static DateTime? GetNullableDateTimeValue(string key)
        {
            DateTime dateTimeValue;
            string stringValue = PropertyManager.GetPropertyString(key, String.Empty);
            if (!string.IsNullOrWhiteSpace(stringValue) && DateTime.TryParse(stringValue, out dateTimeValue))
                return dateTimeValue;

            return null;
        }

        /// <summary>
        /// Null deletes the key, so a later read returns null. Other values are written with the
        /// default DateTime.ToString, which drops fractions of a second and depends on the current
        /// culture.
        /// </summary>
        private static void SetNullableDateTimeValue(string key, DateTime? value)
        {
            if (value == null)
                PropertyManager.RemoveProperty(key);
            else
                PropertyManager.SetPropertyValue(key, value.Value.ToString());
        }

        /// <summary>
        /// Extension method giving fractional seconds since the Unix epoch. DateTime subtraction
        /// ignores Kind, so a local time is measured as if it were UTC.
        /// </summary>
        public static double ToUnixTimestampSeconds(this DateTime @this)
        {
            return (@this - UnixEpochUtc).TotalSeconds;
        }
        #endregion
    }
}
