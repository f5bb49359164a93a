/*
 * Turns the native video-phone engine into static managed calls and events. Initialize opens the
 * property store, creates the engine with a callback that queues its notifications, connects the
 * signals and network handlers, and then starts it. Each queued notification comes back through
 * AppNotifyCallBack, which passes it on to the Call it concerns, to CoreService, MessageService or
 * StateNotifyService, or to the favorites list. The remaining members keep the user's settings in
 * PropertyManager and push them to the media layer or the core. Dialing and the other engine calls
 * do nothing useful until Initialize has created the engine. maxCalls, autoReject and the block
 * list together decide whether an incoming call is turned away.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using gardaLia.Devices;
using StandIn;

namespace gardaLia.Engine
{
    // Engine start-up, the AppNotify message pump and the conference settings the program calls.
    public partial class ConferenceManager
    {
        public static bool _useVco;
        public static VCOTypes _vcoType;
        public static string _vcoCallbackNumber;

        /// <summary>
        /// Held in a static field and pinned with a GCHandle so the delegate stays alive for as
        /// long as native code keeps its function pointer; a delegate that only a local referred to
        /// could be collected.
        /// </summary>
        private static VideoPhoneEngine.EngineCallBackDelegate engineCallback;
        private static bool autoReject;
        /// <summary>
        /// Starts at 2. The call-waiting handler later sets it to 2 or 1, and the MaxCalls setter
        /// to any value of at least 1; IncomingCallsBlocked compares the live call count against
        /// it.
        /// </summary>
        private static int maxCalls = 2;
        private static string localName = "";
        /// <summary>
        /// Starts as an empty array so that UserPhoneNumbers is never null before
        /// SetUserPhoneNumbers runs.
        /// </summary>
        private static string[] userPhoneNumbers = new string[0];

        /// <summary>Opens the property store, creates and starts the engine and hooks the network events.</summary>
        public static unsafe void Initialize(Version softwareVersion)
        {
            // A repeat call returns only when the engine also exists. If Initialized is true but
            // the engine pointer is null, the whole setup runs again.
            if (Initialized && VideoPhoneEngine.Pointer() != null)
                return;
            PropertyManager.Initialize(softwareVersion);
            engineCallback = new VideoPhoneEngine.EngineCallBackDelegate(EnqueueAppNotifyMessage);
            // Pins the delegate object. The handle lives in conferenceManagerCallbackHandle and is
            // not freed here.
            conferenceManagerCallbackHandle = GCHandle.Alloc(engineCallback);
            VideoPhoneEngine.Instance.Create(engineCallback);
            CoreService.ConnectSignals();
            VideoPhoneEngine.Pointer()->SignalsConnect(Marshal.GetFunctionPointerForDelegate(sharedContactReceivedSignal),
                Marshal.GetFunctionPointerForDelegate(serviceOutageCallback), Marshal.GetFunctionPointerForDelegate(externalCameraUseSignal));
            // A one-shot 2-second timer: with AutoReset false it fires once each time it is
            // started. When it fires it flags UpdateIpAddress and reapplies the network settings.
            networkChangeTimer = new System.Timers.Timer(2000) { AutoReset = false };
            networkChangeTimer.Elapsed += (s, e) => { UpdateIpAddress = true; NetworkUtility.UpdateNetworkSettings(); };
            NetworkChange.NetworkAddressChanged += hNetworkAddressChanged;
            NetworkChange.NetworkAvailabilityChanged += hNetworkAvailabilityChanged;
            PropertyManager.CallWaitingEnabled.PropertyChanged += hCallWaitingEnabledChanged;
            // Each handler is removed before it is added, so a repeated Initialize does not
            // subscribe it twice and run it twice per event.
            CoreService.ReceivedAllUserSettings -= OnReceivedAllUserSettings;
            CoreService.ReceivedAllUserSettings += OnReceivedAllUserSettings;
            CoreService.UserLoggedIn -= OnUserLoggedIn;
            CoreService.UserLoggedIn += OnUserLoggedIn;
            // Initialized is set before Startup. Startup's completion arrives later as
            // ConferenceManagerStartupComplete, and that is when Started becomes true.
            Initialized = true;
            VideoPhoneEngine.Pointer()->Startup();
        }

        /// <summary>
        /// The message pump: each engine notification, posted through the event queue, becomes the
        /// managed event it stands for. pParam carries a 32-bit handle of the call or result.
        /// </summary>
        public static unsafe int AppNotifyCallBack(int messageParam, uint eventParam, uint pParam)
        {
            // Values outside the enum still get here. They fall to the default branch, where only
            // the favorites range is handled.
            CCIAppNotifyEnum message = (CCIAppNotifyEnum)messageParam;
            switch (message)
            {
                case CCIAppNotifyEnum.ConferenceManagerStartupComplete:
                    Started = true;
                    ConferencingReadyStateChanged?.Invoke(true);
                    break;
                case CCIAppNotifyEnum.ConferenceManagerCriticalError:
                    ConferencingReadyStateChanged?.Invoke(false);
                    break;
                case CCIAppNotifyEnum.IncomingCall:
                case CCIAppNotifyEnum.Dialing:
                case CCIAppNotifyEnum.AnsweringCall:
                case CCIAppNotifyEnum.Conferencing:
                case CCIAppNotifyEnum.HeldCallLocal:
                case CCIAppNotifyEnum.HeldCallRemote:
                case CCIAppNotifyEnum.ResumedCallLocal:
                case CCIAppNotifyEnum.ResumedCallRemote:
                case CCIAppNotifyEnum.LeaveMessage:
                case CCIAppNotifyEnum.DirectoryResolveResult:
                case CCIAppNotifyEnum.Transferring:
                case CCIAppNotifyEnum.TransferFailed:
                case CCIAppNotifyEnum.Disconnecting:
                case CCIAppNotifyEnum.Disconnected:
                case CCIAppNotifyEnum.CallInformationChanged:
                    // pParam is narrowed to an int handle. GetCall can return null for a handle it
                    // does not know, and then the message is dropped.
                    Call call = Call.GetCall(Handles.Ptr<IstiCall>((int)pParam));
                    if (call != null)
                        call.OnAppNotify(message, eventParam);
                    // A SignMail call hung up: recording has stopped and the message is sent.
                    if (message == CCIAppNotifyEnum.Disconnecting && call != null && call.IsSignMailInitiated)
                        SignMailHangUp?.Invoke();
                    break;
                case CCIAppNotifyEnum.RecordMessage:
                    StartVideoRecord?.Invoke(new VideoSettings());
                    break;
                case CCIAppNotifyEnum.RemoteRingCount:
                    Call.OnRemoteRingCountChanged((int)eventParam);
                    break;
                case CCIAppNotifyEnum.Ringing:
                    Call.OnLocalRingCountChanged((int)eventParam);
                    LocalRingCountChanged?.Invoke((int)eventParam);
                    break;
                case CCIAppNotifyEnum.FlashLightRing:
                    LocalLightRingFlash?.Invoke();
                    break;
                case CCIAppNotifyEnum.MailboxFull:
                    RemoteMailBoxFull?.Invoke();
                    break;
                case CCIAppNotifyEnum.CbDtmfRecvd:
                    DtmfReceived?.Invoke(eventParam);
                    break;
                case CCIAppNotifyEnum.CbPublicIpResolved:
                    // Here pParam is a handle to a string, which Host.Take resolves.
                    CoreService.PublicIpSet(Host.Take<string>(pParam));
                    break;
                case CCIAppNotifyEnum.CoreServiceConnected:
                case CCIAppNotifyEnum.CoreServiceReconnected:
                case CCIAppNotifyEnum.CoreServiceAuthenticated:
                    // Connected, reconnected and authenticated all count as connected; connecting
                    // and not-authenticated count as disconnected. Other core-service states leave
                    // the flag as it is.
                    IsCoreConnected = true;
                    break;
                case CCIAppNotifyEnum.CoreServiceConnecting:
                case CCIAppNotifyEnum.CoreServiceNotAuthenticated:
                    IsCoreConnected = false;
                    break;
                case CCIAppNotifyEnum.CoreResponse:
                    CoreService.HandleCoreResponse((CoreResponseEnum)eventParam, pParam);
                    break;
                case CCIAppNotifyEnum.FilePlayState:
                    CoreService.RaiseMessageFilePlayStateNotify((IstiMessageViewer.EState)eventParam);
                    break;
                case CCIAppNotifyEnum.MessageResponse:
                    MessageService.HandleMessageResponse((MessageResponseEnum)eventParam, pParam);
                    break;
                case CCIAppNotifyEnum.StateNotifyResponse:
                    StateNotifyService.HandleResponse((StateNotifyResponseEnum)eventParam, Host.Take<string>(pParam));
                    break;
                case CCIAppNotifyEnum.RingGroupInfoChanged:
                case CCIAppNotifyEnum.RingGroupRemoved:
                case CCIAppNotifyEnum.RingGroupModeChanged:
                case CCIAppNotifyEnum.RingGroupItemAdded:
                case CCIAppNotifyEnum.RingGroupItemEdited:
                case CCIAppNotifyEnum.RingGroupItemDeleted:
                case CCIAppNotifyEnum.RingGroupItemAddError:
                case CCIAppNotifyEnum.RingGroupItemEditError:
                case CCIAppNotifyEnum.RingGroupItemDeleteError:
                    CoreService.HandleRingGroupNotify(message, eventParam, pParam);
                    break;
                case CCIAppNotifyEnum.RadvisionTcpConnectionStateChanged:
                    HandleRadvisionConnStateChanged((RvSipTransportConnectionState)eventParam);
                    break;
                default:
                    // Messages from estiMSG_FAVORITE_ADDED through estiMSG_FAVORITE_LIST_SET go to
                    // the favorites list, when it exists, and its result is returned to the
                    // engine. Every other message returns 0.
                    if (messageParam >= (int)EstiCmMessage.estiMSG_FAVORITE_ADDED && messageParam <= (int)EstiCmMessage.estiMSG_FAVORITE_LIST_SET
                        && VideoPhoneEngine.Instance.Favorites != null)
                        return (int)VideoPhoneEngine.Instance.Favorites.AppNotifyCallback((EstiCmMessage)messageParam, eventParam, pParam);
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Places a call. A dial string the engine cannot dial raises CallCannotBeDialed (a relay
        /// call the servers refuse, VrsCallNotAllowed) and returns null; the engine's prompts while
        /// dialing come through OnDialPrompt.
        /// </summary>
        public static unsafe Call DialCall(string dialString, string relayLanguage, DialSource dialSource, bool forceEncryption, string nameFromCallList)
        {
            // An invalid string or a missing engine raises CallCannotBeDialed and returns null
            // before the engine is asked.
            if (!IsDialStringValid(dialString) || VideoPhoneEngine.Pointer() == null)
            {
                CallCannotBeDialed?.Invoke();
                return null;
            }
            // The call is marked as SignMail only for DialSource.DirectSignMail. Encryption is
            // forced when the caller asks for it or when the stored secure mode is Required. A
            // null name is passed as "".
            IstiCall* pCall = VideoPhoneEngine.Pointer()->CallDial(dialString, nameFromCallList ?? "",
                dialSource == DialSource.DirectSignMail, forceEncryption || PropertyManager.SecureCallMode.Value == SecureCallMode.Required, out CallResult refused);
            if (pCall == null)
            {
                (refused == CallResult.VRSCallNotAllowed ? VrsCallNotAllowed : CallCannotBeDialed)?.Invoke();
                return null;
            }
            Call call = Call.GetCall(pCall);
            // The call receives the name exactly as given, which may be null, unlike the "" passed
            // to the engine.
            call.Dialed(dialString, nameFromCallList, relayLanguage);
            return call;
        }

        /// <summary>
        /// The engine waits on a dialing call until the user answers its prompt: the public-phone
        /// warning (PromptUserForVrsCall; a decline hangs up), self-certification, or a redirect to a
        /// new number; the answer calls ContinueDial or BeginHangUp.
        /// </summary>
        internal static void OnDialPrompt(Call call, IstiCall.DialPrompt prompt)
        {
            switch (prompt)
            {
                case IstiCall.DialPrompt.PublicPhone:
                    // The handler is copied to a local so the null check and the call see the same
                    // delegate. With no subscriber the dial continues; when the prompter returns
                    // false, nothing happens here.
                    Func<Call, bool> prompter = PromptUserForVrsCall;
                    if (prompter == null || prompter(call))
                        call.ContinueDial();
                    break;
                case IstiCall.DialPrompt.SelfCertification:
                    SelfCertificationRequired?.Invoke(call);
                    break;
                case IstiCall.DialPrompt.Redirected:
                    call.RaiseRedirected();
                    break;
            }
        }

        /// <summary>The message service's answer to sending the SignMail recorded on a call.</summary>
        internal static void OnSignMailSendResult(bool sent)
        {
            (sent ? SignMailSentSuccessfully : SignMailMessageSendFailed)?.Invoke();
        }

        public static bool IsPhoneNumberValid(string phoneNumber)
        {
            // Only the true/false result is wanted; the reformatted number is discarded.
            return PhoneNumberReformat(phoneNumber, out _);
        }

        /// <summary>A phone number, or a SIP/IP address of allowed characters, within MAX_DIAL_STRING_LENGTH.</summary>
        public static bool IsDialStringValid(string dialString)
        {
            // Null, blank, or longer than MAX_DIAL_STRING_LENGTH fails before either check.
            if (string.IsNullOrWhiteSpace(dialString) || dialString.Length > MAX_DIAL_STRING_LENGTH)
                return false;
            return IsPhoneNumberValid(dialString) || dialString.All(c => char.IsLetterOrDigit(c) || ".-_@:&+*#".IndexOf(c) >= 0);
        }

        /// <summary>
        /// Brings a North American number to its 11-digit form "1NXXNXXXXXX"; punctuation is
        /// dropped and a missing leading 1 added. False when the digits do not make such a number.
        /// </summary>
        public static bool PhoneNumberReformat(string phoneNumber, out string reformatted)
        {
            reformatted = null;
            // Any letter rejects the number, so a number spelled with letters such as
            // "1-800-FLOWERS" returns false.
            if (string.IsNullOrWhiteSpace(phoneNumber) || phoneNumber.Any(c => char.IsLetter(c)))
                return false;
            string digits = new string(phoneNumber.Where(char.IsDigit).ToArray());
            // Example: "(801) 555-1234" keeps the digits "8015551234"; with ten digits a 1 is
            // prefixed, giving "18015551234".
            if (digits.Length == 10)
                digits = "1" + digits;
            // Eleven digits starting with 1 are needed, and the first digit of the area code
            // (index 1) and of the exchange (index 4) must each be 2 or more. For instance
            // "10115551234" fails because index 1 is '0'.
            if (digits.Length != 11 || digits[0] != '1' || digits[1] < '2' || digits[4] < '2')
                return false;
            reformatted = digits;
            return true;
        }

        public static bool AudioPrivacy
        {
            get { return PropertyManager.AudioPrivacy.Value; }
            set
            {
                // Setting the current value again changes nothing and raises no
                // AudioPrivacyChanged.
                if (PropertyManager.AudioPrivacy.Value == value)
                    return;
                PropertyManager.AudioPrivacy.Value = value;
                Host.Media.AudioPrivacy = value;
                AudioPrivacyChanged?.Invoke();
            }
        }

        public static bool GetVideoPrivacy()
        {
            return PropertyManager.VideoPrivacy.Value;
        }

        public static void SetVideoPrivacy(bool enabled)
        {
            // Returns early only when the stored value and the media state both already match. If
            // they disagree, setting the same value brings them back in line and raises the event
            // again.
            if (PropertyManager.VideoPrivacy.Value == enabled && Host.Media.VideoPrivacy == enabled)
                return;
            PropertyManager.VideoPrivacy.Value = enabled;
            Host.Media.VideoPrivacy = enabled;
            VideoLink.RaiseLocalVideoPrivacy(enabled);
        }

        /// <summary>While any object holds a block, or auto-reject is on, incoming calls are turned away.</summary>
        public static void AddIncomingCallBlock(object blocker)
        {
            // ScopeLock guards the list, which IncomingCallsBlocked also reads. A blocker already
            // present is not added again, so one RemoveIncomingCallBlock clears it however often
            // it was added.
            using (new ScopeLock(incomingCallBlockingObjects))
                if (!incomingCallBlockingObjects.Contains(blocker))
                    incomingCallBlockingObjects.Add(blocker);
        }

        public static void RemoveIncomingCallBlock(object blocker)
        {
            using (new ScopeLock(incomingCallBlockingObjects))
                incomingCallBlockingObjects.Remove(blocker);
        }

        public static void AutoRejectSet(bool enabled)
        {
            autoReject = enabled;
        }

        /// <summary>Whether an incoming call is to be rejected at once (auto-reject, a block, or no free line).</summary>
        internal static bool IncomingCallsBlocked
        {
            get
            {
                int calls;
                // The count is read under SimCall.All's own lock, and that lock is released before
                // the block list is locked, so the two locks are never held together.
                lock (SimCall.All)
                    calls = SimCall.All.Count;
                using (new ScopeLock(incomingCallBlockingObjects))
                    return autoReject || incomingCallBlockingObjects.Count > 0 || calls > maxCalls;
            }
        }

        public static string MachineID
        {
            get { return PropertyManager.GetPropertyString("MacAddress", ""); }
        }

        public static string PublicIpAddress
        {
            get { return CoreService.PublicIp; }
        }

        public static int MaxCalls
        {
            get { return maxCalls; }
            // Values below 1 are raised to 1, so 0 or -3 give 1. A later call-waiting change
            // overwrites whatever value is set here.
            set { maxCalls = Math.Max(1, value); }
        }

        public static int MaxSendSpeed
        {
            get { return PropertyManager.MaxSendSpeed.Value; }
        }

        public static int MaxReceiveSpeed
        {
            get { return PropertyManager.MaxReceiveSpeed.Value; }
        }

        /// <summary>Stores and sends both speeds; false when either is not a positive rate.</summary>
        public static bool SetMaxSpeeds(int maxSendSpeed, int maxReceiveSpeed)
        {
            // Nothing is stored or sent unless both speeds are positive.
            if (maxSendSpeed <= 0 || maxReceiveSpeed <= 0)
                return false;
            PropertyManager.MaxSendSpeed.Value = maxSendSpeed;
            PropertyManager.MaxSendSpeed.Send();
            PropertyManager.MaxReceiveSpeed.Value = maxReceiveSpeed;
            PropertyManager.MaxReceiveSpeed.Send();
            // The event carries the current auto-speed setting, not the two speeds just stored.
            AutoSpeedSettingChanged?.Invoke(PropertyManager.AutoSpeedSetting.Value);
            return true;
        }

        public static void SetSecureCallMode(SecureCallMode mode)
        {
            PropertyManager.SecureCallMode.Value = mode;
            PropertyManager.SecureCallMode.Send();
        }

        public static void SetDeviceLocationType(DeviceLocationType type)
        {
            PropertyManager.DeviceLocationType.Value = type;
            PropertyManager.DeviceLocationType.Send();
        }

        public static void SetLocalName(string name)
        {
            localName = name ?? "";
            LocalAlternateNameChanged?.Invoke(localName);
        }

        internal static string LocalName { get { return localName; } }

        /// <summary>The numbers this endpoint answers to, in the order the program gives them.</summary>
        public static void SetUserPhoneNumbers(string preferredNumber, string localNumber, string tollFreeNumber, string ringGroupLocalNumber, string ringGroupTollFreeNumber, string providerNumber)
        {
            // Null and empty entries are removed, and duplicates keep only their first position.
            // If the preferred number equals the local number, for example, it appears once,
            // first.
            userPhoneNumbers = new[] { preferredNumber, localNumber, tollFreeNumber, ringGroupLocalNumber, ringGroupTollFreeNumber, providerNumber }
                .Where(n => !string.IsNullOrEmpty(n)).Distinct().ToArray();
        }

        internal static string[] UserPhoneNumbers { get { return userPhoneNumbers; } }

        /// <summary>Asks the core for the current state: account, settings, lists and messages are sent again.</summary>
        public static unsafe void RequestHeartbeat()
        {
            // Does nothing unless the engine exists and the user is signed in.
            if (VideoPhoneEngine.Pointer() != null && CoreService.LoggedIn)
            {
                CoreService.GetUserAccountInfo();
                CoreService.GetAllUserSettings();
            }
        }

        public static void SetAgreementAccepted(bool accepted, string agreementPublicId)
        {
            CoreService.AgreementStatusSet(agreementPublicId, accepted);
        }

        /// <summary>Debug aid: reports a native crash to the NativeCrash subscribers.</summary>
        public static void TestCrash()
        {
            VideoPhoneEngine.RaiseNativeCrash(new SEHException("TestCrash"));
        }

        public static unsafe void Logout()
        {
            if (VideoPhoneEngine.Pointer() != null)
                VideoPhoneEngine.Pointer()->Logout();
            // The logged-out state is recorded even when there is no engine to log out.
            CoreService.LoggedOutSet(UserLoggedOutReason.UserLoggedOut);
        }

        public static void SetCurrentCaptureAttributes(CameraAttributes attributes)
        {
            // A null argument is ignored.
            if (attributes != null)
                VideoLink.RaiseCaptureSize(attributes.Width, attributes.Height);
        }

        private static void OnCallWaitingEnabledChanged(object sender, PropertyChangedEventArgs e)
        {
            // Call waiting on allows 2 calls and off allows 1. This replaces any value set through
            // MaxCalls.
            maxCalls = PropertyManager.CallWaitingEnabled.Value ? 2 : 1;
        }

        /// <summary>At sign-in the account's call-waiting setting decides the number of calls too.</summary>
        private static void OnUserLoggedIn()
        {
            // The handler ignores its sender and arguments, so null is passed for both.
            OnCallWaitingEnabledChanged(null, null);
        }

        private static unsafe void HandleServiceOutageMessage(std_string* message)
        {
            // A null pointer leaves an empty message text rather than null.
            ServiceOutageMessageText = message == null ? "" : Strings.Read(message);
        }

        private static unsafe void TunnelApplicationEventSet(IstiTunnelManager.EApplicationState state)
        {
            if (VideoPhoneEngine.Pointer() != null)
                VideoPhoneEngine.Pointer()->TunnelApplicationEventSet(state);
            // The network counts as connected only when the tunnel reports NETWORK_UP and SIP is
            // connected. Every other tunnel state clears the flag.
            IsNetworkConnected = state == IstiTunnelManager.EApplicationState.estiTUNNEL_STATE_NETWORK_UP && _isSipConnected;
        }
    }
}
