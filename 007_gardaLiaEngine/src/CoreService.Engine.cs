/*
 * Carries the program's sign-in, account, list and ring-group requests to the engine and turns the
 * engine's answers into CoreService events. Signal callbacks set up in ConnectSignals run the
 * sign-in, account-info and emergency-address handlers. CoreResponse and ring-group notifications,
 * forwarded from ConferenceManager.AppNotifyCallBack, arrive at HandleCoreResponse and
 * HandleRingGroupNotify. There each payload is fetched from Host by its handle and is either a
 * CallList or a pair of request id and result. The number and PIN kept by Login are shared with
 * LoginAs and ChangePinInCore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using StandIn;

namespace gardaLia.Engine
{
    // Sign-in, account, lists and the core requests the program makes, and the engine's answers
    // (signals and CoreResponse notifications) turned into CoreService events.
    public unsafe partial class CoreService
    {
        /// <summary>
        /// Starts as "" and PublicIpSet turns null into "", so PublicIp is never null.
        /// </summary>
        private static string publicIp = "";

        internal static string PublicIp { get { return publicIp; } }

        internal static void PublicIpSet(string address) { publicIp = address ?? ""; }

        /// <summary>Connects the sign-in, account and emergency-address callbacks to the engine's signals.</summary>
        internal static void ConnectSignals()
        {
            // The authorization object is created once and kept across repeated calls.
            if (userAuthorization == null)
                userAuthorization = new UserAuthorization();
            // The pointer is used without a null check, so this must run after the engine is
            // created, as ConferenceManager.Initialize does.
            IstiVideophoneEngine* engine = VideoPhoneEngine.Pointer();
            clientAuthenticateSignal = (IntPtr)engine->ClientAuthenticateSignalGet()->Connect(Marshal.GetFunctionPointerForDelegate(clientAuthenticationCallbackWrapper));
            userAccountInfoReceivedSignal = (IntPtr)engine->UserAccountInfoReceivedSignalGet()->Connect(Marshal.GetFunctionPointerForDelegate(userAccountInfoCallbackWrapper));
            emergencyAddressReceivedSignal = (IntPtr)engine->EmergencyAddressReceivedSignalGet()->Connect(Marshal.GetFunctionPointerForDelegate(emergencyAddressCallbackWrapper));
            emergencyAddressStatusReceivedSignal = (IntPtr)engine->EmergencyAddressStatusReceivedSignalGet()->Connect(Marshal.GetFunctionPointerForDelegate(emergencyAddressStatusWrapper));
        }

        #region Sign-in
        public static void Login(string number, string pin)
        {
            // The number and PIN are remembered before signing in, so LoginAs can reuse the PIN
            // and ChangePinInCore can replace it.
            phoneNumber = number;
            accountPin = pin;
            Host.Login(number, pin);
        }

        /// <summary>Signs in as one of the ring-group numbers offered by CannotDetermineWhichLogin, with the same PIN.</summary>
        public static void LoginAs(string number)
        {
            Login(number, accountPin);
        }

        /// <summary>
        /// Signs in with the remembered credentials when they are those of the last successful sign-in
        /// the engine kept; false, without a sign-in, when they are not, or when they are refused.
        /// </summary>
        public static bool LogInUsingCache(string number, string pin)
        {
            // An empty number or PIN, or credentials Host did not keep, return false without any
            // sign-in attempt.
            if (string.IsNullOrEmpty(number) || string.IsNullOrEmpty(pin) || !Host.IsKeptSignIn(number, pin))
                return false;
            Login(number, pin);
            // Returns the sign-in state as it stands when Login returns.
            return m_loggedIn;
        }

        public static void UserLoginCheck(string number, string pin)
        {
            Core.LoginCheck(number, pin);
        }

        /// <summary>Status "0" is an accepted sign-in; any other code a refused one.</summary>
        private static void clientAuthenticateHandle(global::std.istring* statusCode)
        {
            int status;
            // A status that is not a number counts as a failed sign-in, just like any code other
            // than NoErrorCore.
            bool parsed = int.TryParse(Strings.Read(statusCode), out status);
            if (parsed && status == (int)CoreErrorEnum.CannotDetermineWhichLogin)
            {
                // The number is shared by several accounts: the user picks one, and LoginAs signs it in.
                raise_CannotDetermineWhichLogin(Host.LoginChoices);
                return;
            }
            if (!parsed || status != (int)CoreErrorEnum.NoErrorCore)
            {
                HandleLoginFailed(LoginFailureReason.InvalidCredentials);
                return;
            }
            // On success the connection state and account data are set before
            // HandleLoginSuccessful runs. The agreement, update and emergency-address requests
            // that follow answer later through HandleCoreResponse and the signals.
            ConferenceManager.UserAuthenticatedUtcTime = DateTime.UtcNow;
            ConferenceManager.IsCoreConnected = true;
            CoreVersion = Core.ServiceVersion;
            Host.SendUserAccountInfo();
            PropertyManager.HasSuccessfulLogin.Value = true;
            HandleLoginSuccessful();
            Core.AgreementStatusGet();
            Core.UpdateVersionCheck();
            Host.SendEmergencyAddress();
        }

        private static void userAccountInfoReceivedHandle(IstiUser* rsUser)
        {
            UserAccountInfo info = new UserAccountInfo(rsUser->AccountInfoGet());
            userAccountInfo = info;
            raise_UserAccountInfoReceived(info);
        }

        private static void emergencyAddressReceivedHandle(IstiEmergencyAddress* rsEmergencyAddress)
        {
            emergencyAddressCurrent = new EmergencyAddress(rsEmergencyAddress->AddressGet());
            raise_EmergencyAddressReceived(emergencyAddressCurrent);
        }

        private static void emergencyAddressStatusReceivedHandle(global::std.istring* status)
        {
            int value;
            // A status that cannot be parsed leaves 0, which is reported as NotSubmitted.
            int.TryParse(Strings.Read(status), out value);
            raise_EmergencyAddressProvisionStatusReceived((EmergencyAddressProvisionStatus)value);
        }

        private static void UpdateCoreAuthenticationPin(string pin)
        {
            Core.PinSet(pin);
        }

        public static void ChangePinInCore(string pin)
        {
            // The remembered PIN changes only when the core accepts the new one, so a refused
            // change leaves LoginAs using the old PIN.
            if (Core.PinSet(pin))
                accountPin = pin;
        }

        public static void GetUserAccountInfo() { Host.SendUserAccountInfo(); }

        public static void GetAllUserSettings() { Core.UserSettingsGet(); }
        #endregion

        #region Call lists and contacts
        /// <summary>Adds a contact, blocked number or history entry (by its Type); false when the engine refuses it.</summary>
        public static bool AddCallListItem(CallListItem item)
        {
            // Lists.Add returns 0 when the engine refuses the item.
            return Lists.Add(item) != 0;
        }

        public static void AddCallListItems(CallList callList)
        {
            foreach (CallListItem item in callList.Items)
            {
                // Items with no type take the list's type; items with their own type keep it. Each
                // result is ignored.
                if (item.Type == CallListType.Unknown)
                    item.Type = callList.Type;
                Lists.Add(item);
            }
        }

        public static bool EditCallListItem(CallListItem item)
        {
            return Lists.Edit(item);
        }

        public static bool DeleteCallListItem(CallListItem item)
        {
            // A null item returns false without touching the lists.
            return item != null && Lists.Delete(item.ItemId);
        }

        public static void DeleteCallListItems(List<CallListItem> items)
        {
            foreach (CallListItem item in items)
                DeleteCallListItem(item);
        }

        public static void ClearCallHistory()
        {
            Lists.Clear(CallListType.Recent);
        }

        public static CallListItem GetContact(string itemId)
        {
            int id;
            // A non-numeric id returns null. "12" looks up item 12.
            return int.TryParse(itemId, out id) ? GetContact(id) : null;
        }

        public static CallListItem GetContact(int itemId)
        {
            CallListItem item = Lists.Find(itemId);
            // An item found under that id but of another type, such as a blocked number, is not
            // returned.
            return item != null && item.Type == CallListType.Contact ? item : null;
        }

        public static CallList GetContactList()
        {
            return new CallList { Type = CallListType.Contact, Items = Lists.Get(CallListType.Contact) };
        }

        public static CallList GetBlockList()
        {
            return new CallList { Type = CallListType.Blocked, Items = Lists.Get(CallListType.Blocked) };
        }

        public static void ReloadContactsFromCore()
        {
            raise_ContactItemsChanged();
        }

        /// <summary>Copies the contacts of another account (its number and PIN); ContactListImportComplete gives the count.</summary>
        public static void ImportContacts(string number, string pin)
        {
            Lists.Import(number, pin);
        }

        public static bool BlockListEnabledGet()
        {
            // Treated as enabled when the property is not set.
            return PropertyManager.GetPropertyBool("BlockListEnabled", true);
        }

        public static void SetBlockListQuota(int quota)
        {
            PropertyManager.SetPropertyValue("BlockListQuota", quota);
        }
        #endregion

        #region Account requests
        public static void GetAgreementStatus() { Core.AgreementStatusGet(); }

        internal static void AgreementStatusSet(string agreementPublicId, bool accepted) { Core.AgreementStatusSet(agreementPublicId, accepted); }

        public static void GetEmergencyAddress() { Host.SendEmergencyAddress(); }

        public static void GetEmergencyAddressProvisionStatus() { Host.SendEmergencyAddress(); }

        public static void ProvisionEmergencyAddress(EmergencyAddress address) { Core.EmergencyAddressProvision(address); }

        public static void AcceptEmergencyAddressUpdate(bool accept)
        {
            Core.EmergencyAddressUpdateAccept(accept);
            Host.SendEmergencyAddress();
        }

        public static void ImageDownloadURLGetImageID(string imageId, out uint requestId) { requestId = Core.ImageDownloadUrl(imageId); }

        public static void ImageDownloadURLGetPhone(List<string> phoneNumbers, out uint requestId)
        {
            // Only the last request's id is returned. For ["A", "B"] that is B's id, and an empty
            // list gives 0.
            requestId = 0;
            foreach (string number in phoneNumbers)
                requestId = Core.ImageDownloadUrl(number);
        }

        public static void ImageUploadURLGet(out uint requestId) { requestId = Core.ImageUploadUrl(); }

        public static void ImageRemoveFromServer(out uint requestId) { requestId = Core.ImageDelete(); }

        public static void SetProfilePhotoID(string imageId) { LocalUserSettingChanged("ProfileImageId", imageId); }

        public static void RemoteLogEventSend(string eventText) { Core.Log(eventText); }

        /// <summary>
        /// 8 rings when the setting has never been stored.
        /// </summary>
        public static int RingsBeforeGreetingGet() { return PropertyManager.GetPropertyInt("RingsBeforeGreeting", 8); }

        public static void RingsBeforeGreetingSet(int rings)
        {
            // The value is stored first and then sent as a user setting, so the stored value is
            // what gets sent.
            PropertyManager.SetPropertyValue("RingsBeforeGreeting", rings);
            PropertyManager.SendUserSetting("RingsBeforeGreeting");
        }

        /// <summary>Core keeps the settings; the user record brings them back.</summary>
        public static void SetSignMailEmailPreferences(bool enabled, string email, string secondaryEmail, bool setEmail)
        {
            Core.SignMailEmailSet(enabled, email, secondaryEmail, setEmail);
        }

        /// <summary>Core keeps the data and clears the requirement; none of it is logged.</summary>
        public static void SetUserRegistrationInfo(DateTime birthday, string lastFourSsn, bool hasSsn)
        {
            // The last four digits go only when hasSsn is true; otherwise null is sent.
            Core.UserRegistrationSet(birthday, hasSsn ? lastFourSsn : null);
        }
        #endregion

        #region Ring group
        public static List<string> GetRingGroupLocalNumbers() { return Core.RingGroupItems().Select(g => g.LocalNumber).ToList(); }
        public static List<RingGroupInfo> RingGroupItemsGetAll() { return Core.RingGroupItems(); }
        public static void RingGroupCreate(string alias, string pin) { Core.RingGroupCreate(alias, pin); }
        public static void RingGroupCredentialsUpdate(string number, string pin) { Core.RingGroupCredentialsUpdate(number, pin); }
        public static void RingGroupCredentialsValidate(string number, string pin) { Core.RingGroupCredentialsValidate(number, pin); }
        public static void RingGroupInviteAccept(string groupNumber) { Core.RingGroupInviteAnswer(groupNumber, true); }
        public static void RingGroupInviteReject(string groupNumber) { Core.RingGroupInviteAnswer(groupNumber, false); }
        public static void RingGroupInviteInfoGet() { Core.RingGroupInviteInfoGet(); }
        public static void RingGroupItemAdd(string number, string description) { Core.RingGroupItemAdd(number, description); }
        public static void RingGroupItemDelete(string number) { Core.RingGroupItemDelete(number); }
        public static void RingGroupItemEdit(string number, string description) { Core.RingGroupItemEdit(number, description); }
        public static void RingGroupPasswordSet(string pin) { Core.RingGroupPasswordSet(pin); }

        internal static void HandleRingGroupNotify(CCIAppNotifyEnum message, uint eventParam, uint pParam)
        {
            // pParam 0 carries no number, and the item events then receive null.
            string number = pParam == 0 ? null : Host.Take<string>(pParam);
            switch (message)
            {
                case CCIAppNotifyEnum.RingGroupInfoChanged: HandleRingGroupInfoChanged(); break;
                case CCIAppNotifyEnum.RingGroupRemoved: raise_RingGroupRemoved(); break;
                case CCIAppNotifyEnum.RingGroupModeChanged: raise_RingGroupModeChanged(RingGroupManager.ModeGet()); break;
                case CCIAppNotifyEnum.RingGroupItemAdded: raise_RingGroupItemAdded(number); break;
                case CCIAppNotifyEnum.RingGroupItemEdited: raise_RingGroupItemEdited(number); break;
                case CCIAppNotifyEnum.RingGroupItemDeleted: raise_RingGroupItemDeleted(number); break;
                case CCIAppNotifyEnum.RingGroupItemAddError: raise_RingGroupItemAddError(eventParam); break;
                case CCIAppNotifyEnum.RingGroupItemEditError: raise_RingGroupItemEditError(eventParam); break;
                case CCIAppNotifyEnum.RingGroupItemDeleteError: raise_RingGroupItemDeleteError(eventParam); break;
            }
        }
        #endregion

        /// <summary>The answers of the core, each paired with the request id it was sent with.</summary>
        internal static void HandleCoreResponse(CoreResponseEnum response, uint pParam)
        {
            // For this response pParam holds the imported contact count itself rather than a
            // handle, so it is handled before Host.Take is used.
            if (response == CoreResponseEnum.ServiceContactsGetResult)
            {
                raise_ContactListImportComplete((int)pParam);
                return;
            }
            object payload = Host.Take<object>(pParam);
            CallList list = payload as CallList;
            if (list != null)
            {
                HandleCallListResponse(response, list);
                return;
            }
            // Any other payload must be an object array holding the request id first and the
            // result second; payloads of any other shape are dropped.
            object[] pair = payload as object[];
            if (pair == null)
                return;
            uint requestId = (uint)pair[0];
            object result = pair[1];
            // A uint result is an error code, and any other result counts as success (0). So a
            // RingGroupInviteInfo result gives error 0.
            uint error = result is uint ? (uint)result : 0u;
            switch (response)
            {
                case CoreResponseEnum.UserSettingsGetResult:
                    // Every setting is raised one by one before ReceivedAllUserSettings, so
                    // handlers of the final event, including ConferenceManager's, see all of them
                    // applied.
                    foreach (KeyValuePair<string, string> setting in (Dictionary<string, string>)result)
                        raise_ReceivedUserSetting(setting.Key, setting.Value);
                    raise_ReceivedAllUserSettings();
                    break;
                case CoreResponseEnum.PhoneSettingsGetResult:
                    foreach (KeyValuePair<string, string> setting in (Dictionary<string, string>)result)
                        raise_ReceivedPhoneSetting(setting.Key, setting.Value);
                    break;
                case CoreResponseEnum.UserLoginCheckResult:
                    if ((bool)result) raise_UserLoginCheckSuccessful(); else raise_UserLoginCheckFailed();
                    break;
                case CoreResponseEnum.AgreementStatusGetResult:
                    List<AgreementInfo> agreements = (List<AgreementInfo>)result;
                    if (userAuthorization != null)
                        userAuthorization.UnacceptedAgreementCount = (uint)agreements.Count(a => a.Status != AgreementStatus.Accepted);
                    raise_AgreementStatusReceived(agreements);
                    // Only agreements that need acceptance are raised individually, each with its
                    // id and content.
                    foreach (AgreementInfo agreement in agreements.Where(a => a.Status == AgreementStatus.NeedsAcceptance))
                        raise_AgreementReceived(agreement.AgreementPublicId, agreement.AgreementContent);
                    break;
                case CoreResponseEnum.UpdateVersionCheckResult:
                    raise_ReceivedApplicationUpdateInfo((ApplicationUpdate)result);
                    break;
                case CoreResponseEnum.AgreementStatusSetResult:
                    raise_AgreementStatusSetResult((bool)result);
                    break;
                case CoreResponseEnum.ImageDownloadURLGet:
                    string[] download = (string[])result;
                    // The result must hold at least five strings, passed in order after the
                    // request id.
                    raise_ImageURLDownloadGet(requestId, download[0], download[1], download[2], download[3], download[4]);
                    break;
                case CoreResponseEnum.ImageUploadURLGet:
                    string[] upload = (string[])result;
                    raise_ImageURLUploadGet(requestId, upload[0], upload[1], upload[2]);
                    break;
                case CoreResponseEnum.RingGroupCreateResult:
                    // Error 0 runs the creation handling, and any other code raises the error
                    // event with that code.
                    if (error == 0) HandleRingGroupCreated(); else raise_RingGroupCreateError(error);
                    break;
                case CoreResponseEnum.RingGroupCredentialsValidateResult:
                    if (error == 0) raise_RingGroupCredentialsValidated(); else raise_RingGroupCredentialsValidateError(error);
                    break;
                case CoreResponseEnum.RingGroupCredentialsUpdateResult:
                    // A successful credentials update raises no specific event, only the general
                    // ring-group response below.
                    if (error != 0) raise_RingGroupCredentialsUpdateError(error);
                    break;
                case CoreResponseEnum.RingGroupPasswordSetResult:
                    if (error == 0) raise_RingGroupPasswordSetSuccess(); else raise_RingGroupPasswordSetError(error);
                    break;
                case CoreResponseEnum.RingGroupInviteAcceptResult:
                    if (error == 0) raise_RingGroupInviteAccepted(); else raise_RingGroupInviteAcceptError(error);
                    break;
                case CoreResponseEnum.RingGroupInviteInfoGetResult:
                    if (result != null) raise_RingGroupInviteInfoReceived((RingGroupInviteInfo)result);
                    break;
            }
            // Runs after the switch for every response from 37 to 47, so the specific event fires
            // first and the general one second, with success meaning error 0.
            if (response >= CoreResponseEnum.RingGroupCreateResult && response <= CoreResponseEnum.RingGroupUserRemoveResult)
                raise_ReceivedRingGroupResponse(response, error == 0, result, (CoreErrorEnum)error);
        }

        private static void HandleCallListResponse(CoreResponseEnum response, CallList list)
        {
            // The first item's id stands for the change; an empty list gives "".
            string id = list.Count > 0 ? list.Items[0].ItemId.ToString() : string.Empty;
            if (list.Type == CallListType.Contact)
            {
                if (response == CoreResponseEnum.CallListItemAddResult) raise_ContactItemAdd(id);
                else if (response == CoreResponseEnum.CallListItemEditResult) raise_ContactItemChanged(id);
                else if (response == CoreResponseEnum.CallListItemRemoveResult) raise_ContactItemRemove(id);
                else raise_ContactItemsChanged();
            }
            else if (list.Type == CallListType.Blocked)
                RaiseBlockedItemsChanged(id);
            else if (response == CoreResponseEnum.CallListItemAddResult)
                raise_CallListItemAdded(list);
            else if (response == CoreResponseEnum.CallListItemEditResult)
                raise_CallListItemEdited(list);
            else
                raise_CallListReceived(new CallList { Type = list.Type, Items = Lists.Get(list.Type) });
        }
    }
}

namespace gardaLia.Engine
{
    public partial class CoreService
    {
        internal static void RaiseVideoMessagesChanged(string itemId) { raise_VideoMessagesChanged(itemId); }
    }

    public partial class ConferenceManager
    {
        internal static void RaiseSignMailGreetingInfo(SignMailGreetingInfoItem defaultGreeting, SignMailGreetingInfoItem personalGreeting)
        {
            SignMailGreetingInfoReceived?.Invoke(defaultGreeting, personalGreeting);
        }

        internal static void RaiseGreetingInfoRequestFailed() { GreetingInfoRequestFailed?.Invoke(); }
    }
}
