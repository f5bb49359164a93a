/*
 * Keeps the engine's static connection state (core, SIP, network) and the events the UI subscribes
 * to, and forwards engine callbacks to those events. Setters raise their change event only when
 * the stored value actually differs. A SIP state change feeds the network flag, which raises
 * NetworkConnectionStateChanged and logs. Operating-system network notifications are filtered
 * through a hash of the usable interfaces and restart networkChangeTimer, while availability
 * changes go straight to the tunnel state. Shutdown unhooks those notifications and stops the
 * event queue before tearing down the engine, video and audio.
 */
using System.Diagnostics;
using gardaLia.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Management;
using gardaLia.Devices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Timers;
using System.Threading;
using System.Linq;

namespace gardaLia.Engine
{
    public partial class ConferenceManager
    {
        #region Events
        /// <summary>
        /// Boxes the three values into an object array in the order AppNotifyCallBack takes them
        /// (int, uint, uint) and posts that callback to EventQueue. It returns success at once, so
        /// the result says nothing about how the callback later runs.
        /// </summary>
        public static stiHResult EnqueueAppNotifyMessage(int messageParam, uint eventParam, uint pParam)
        {
            object[] parms = new object[3];
            parms[0] = messageParam;
            parms[1] = eventParam;
            parms[2] = pParam;
            EventQueue.Instance.PostEvent(new Func<int, uint, uint, int>(AppNotifyCallBack), parms);
            return stiHResult.stiRESULT_SUCCESS;
        }

        #region Event delegates
        public delegate stiHResult ConferenceManagerDelegate(int n32MessageParam, UInt32 EventParam, UInt32 pParam);

        private unsafe delegate void ReceivedSharedContactDelegate(SstiSharedContact* sharedContact);
        private unsafe delegate void ServiceOutageMessageDelegate(std_string* message);
        /// <summary>
        /// The bool is marshalled as a single byte rather than the default four-byte BOOL.
        /// </summary>
        private delegate void ExternalCameraUseDelegate([MarshalAs(UnmanagedType.U1)]bool inUse);
        /// <summary>
        /// Each delegate is created once and held in a static readonly field, so the instance stays
        /// referenced for the life of the process. That matters if it is handed to native code as a
        /// function pointer.
        /// </summary>
        private static unsafe readonly ReceivedSharedContactDelegate sharedContactReceivedSignal =
            new ReceivedSharedContactDelegate(HandleReceivedSharedContact);
        private static unsafe readonly ServiceOutageMessageDelegate serviceOutageCallback =
            new ServiceOutageMessageDelegate(HandleServiceOutageMessage);
        private static readonly ExternalCameraUseDelegate externalCameraUseSignal =
            new ExternalCameraUseDelegate(HandleExternalCameraUse);

        // called when SignMail info bubble info is received
        public delegate void SignMailGreetingInfo(SignMailGreetingInfoItem newItem, SignMailGreetingInfoItem existingItem);
        #endregion

        // called when a video playback id is received
        public static event System.Action<VideoSettings> StartVideoPlayback;

        // called when a video record id is received
        public static event System.Action<VideoSettings> StartVideoRecord;

        public static event Action<int> LocalRingCountChanged;

        //called when there is an incoming call to flash the light ring
        public static event Action LocalLightRingFlash;

        // called when a dtmf message is received
        public static event System.Action<uint> DtmfReceived;

        // called when SignMail info bubble info is received.
        public static event SignMailGreetingInfo SignMailGreetingInfoReceived;

        public static event AudioLink.ReceiveAudioPacketDelegate AudioPlaybackPacket;

        public static event System.Action RemoteMailBoxFull;


        // called when the VPE's network connection changes
        public static event System.Action<bool> NetworkConnectionStateChanged;


        /// <summary>
        /// Called when the conferencing ready state changes
        /// </summary>
        public static event System.Action<bool> ConferencingReadyStateChanged;

        /// <summary>
        /// Called when a VRS call is not allowed
        /// </summary>
        public static event System.Action VrsCallNotAllowed;

        public static event System.Action CallCannotBeDialed;

        public static event Action<AutoSpeed> AutoSpeedSettingChanged;

        public static event Action AudioPrivacyChanged;

        public static event Action GvcCreateRoomFailed;

        public static event Action<Call> SelfCertificationRequired;

        /// <summary>
        /// A plain delegate field rather than an event, so assigning it replaces any earlier
        /// handler and only one prompt can be registered.
        /// </summary>
        public static Func<Call, bool> PromptUserForVrsCall;

        public static event Action<SharedContact> ShareContactReceive;
        public static event Action SignMailMessageSendFailed;
        public static event Action GreetingInfoRequestFailed;
        public static event Action PleaseWaitMessageReceived;

        public static event Action<string> ServiceOutageMessageTextChanged;

        public static event Action<bool> IsCoreConnectedChanged;

        public static event Action<string> LocalAlternateNameChanged;

        public static event Action<bool> VrclConnectionStateChanged;
        public static event Action SignMailHangUp;
        public static event Action SignMailSentSuccessfully;
        public static event Action<string> SharedTextDisplayUpdate;
        public static event Action<string> VrsAnnnounceShow;
        public static event Action VrsAnnounceClear;
        public static event Action<bool> ExternalCameraUseChanged;
        #endregion

        private static GCHandle conferenceManagerCallbackHandle;

        #region VariableName
        /// <summary>
        /// Every access in this file locks on the list instance itself through ScopeLock.
        /// </summary>
        private static List<object> incomingCallBlockingObjects = new List<object>();
        #endregion

        private static readonly PropertyChangedEventHandler hCallWaitingEnabledChanged = new PropertyChangedEventHandler(OnCallWaitingEnabledChanged);

        internal static NetworkAddressChangedEventHandler hNetworkAddressChanged = OnNetworkAddressChanged;

        internal static NetworkAvailabilityChangedEventHandler hNetworkAvailabilityChanged = OnNetworkAvailabilityChanged;

        private static int connectedInterfaceHash;
        private static System.Timers.Timer networkChangeTimer;

        public static Boolean Initialized { get; set; }
        public static Boolean Started { get; set; }
        public static Boolean UpdateIpAddress { get; set; }

        private static bool _isVRCLConnected = false;

        static DateTime? userAuthenticatedUtcTime;
        public static DateTime? UserAuthenticatedUtcTime { get { return userAuthenticatedUtcTime; } set { userAuthenticatedUtcTime = value; } }
        public static int MAX_DIAL_STRING_LENGTH = 50;

        private static Boolean _isCoreConnected = false;
        /// <summary>
        /// Raises IsCoreConnectedChanged only when the value actually flips, so setting the same
        /// value twice notifies once.
        /// </summary>
        public static Boolean IsCoreConnected
        {
            get { return _isCoreConnected; }
            set
            {
                if (_isCoreConnected != value)
                {
                    _isCoreConnected = value;
                    if (IsCoreConnectedChanged != null)
                        IsCoreConnectedChanged(value);
                }
            }
        }

        /// <summary>
        /// Locks the list so a clear cannot interleave with other code that locks the same
        /// instance.
        /// </summary>
        public static void ClearIncomingCallBlocks()
        {
            using (new ScopeLock(incomingCallBlockingObjects))
                incomingCallBlockingObjects.Clear();
        }


        #region OS Version
        private static gardaLia.Devices.Camera CurrentCaptureDevice = null;
        #endregion



        /// <summary>
        /// Forwards the raw pointer unchanged. With no subscribers the packet is simply dropped.
        /// </summary>
        internal static void ReceiveAudioPacket(IntPtr sharedPtr)
        {
            if (AudioPlaybackPacket != null)
                AudioPlaybackPacket(sharedPtr);
        }

        /// <summary>
        /// Starts as true, so no change event fires until a disconnection is first observed.
        /// </summary>
        private static bool _isNetworkConnected = true;

        public static bool IsNetworkConnected
        {
            get
            {
                return _isNetworkConnected;
            }
            private set
            {
                if (_isNetworkConnected != value)
                {
                    _isNetworkConnected = value;
                    if (NetworkConnectionStateChanged != null)
                        NetworkConnectionStateChanged(_isNetworkConnected);
                    Logger.Trace("Network Connected Changed: " + _isNetworkConnected);
                }

            }
        }

        private static bool _isSipConnected = true;

        /// <summary>
        /// The only route by which SIP state reaches the network flag. A change here sets
        /// IsNetworkConnected, which raises its own event and trace.
        /// </summary>
        public static bool IsSipConnected
        {
            get
            {
                return _isSipConnected;
            }
            private set
            {
                if (_isSipConnected != value)
                {
                    _isSipConnected = value;
                    IsNetworkConnected = _isSipConnected;
                }
            }
        }

        /// <summary>
        /// Queries WMI and returns the Version property of the first Win32_OperatingSystem object,
        /// for example "10.0.19045" becomes major 10, minor 0, build 19045. It returns null if the
        /// query yields nothing or throws, including a malformed version string, which is caught
        /// and logged.
        /// </summary>
        public static Version GetOSVersion()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem");
                foreach (ManagementObject mo in searcher.Get())
                {
                    return new Version((string)mo.Properties["Version"].Value);
                }
            }
            catch (Exception ex)
            {
                Logger.Trace("GetOSVersion: " + ex.Message, TraceCategory.Error);
            }
            return null;
        }

        /// <summary>
        /// A null version is sent as an empty string, so SystemVersion is always assigned and sent.
        /// </summary>
        public static void SendOSVersion()
        {
            Version ver = GetOSVersion();
            string OSVersion = (ver == null) ? string.Empty : ver.ToString();
            PropertyManager.SystemVersion.Value = OSVersion;
            PropertyManager.SystemVersion.Send();
        }

        /// <summary>
        /// Passing null clears the stored device without pushing any capture attributes.
        /// </summary>
        public static void SetCurrentCaptureDevice(gardaLia.Devices.Camera currentCaptureDevice)
        {
            CurrentCaptureDevice = currentCaptureDevice;
            if (currentCaptureDevice != null)
                SetCurrentCaptureAttributes(currentCaptureDevice.CurrentAttribute);
        }

        public static void SetTestReceiveVideoCodec(SMVideoCodec codec)
        {
            VideoLink.TestReceiveCodecSet((EstiVideoCodec)codec);
        }

        public static void SetTestSendVideoCodec(SMVideoCodec codec)
        {
            VideoLink.TestSendCodecSet((EstiVideoCodec)codec);
        }

        /// <summary>
        /// Reads the stored preference, falling back to "English" when none is set. The setter
        /// stores the value locally first and then reports it to the core service.
        /// </summary>
        public static string RelayLanguagePreference
        {
            get { return PropertyManager.GetPropertyString("RelayLanguagePreference", "English"); }
            set
            {
                PropertyManager.SetPropertyValue("RelayLanguagePreference", value);
                CoreService.LocalUserSettingChanged("RelayLanguagePreference", value);
            }
        }

        /// <summary>
        /// Delegates to the five-argument overload with false for its fourth argument and returns
        /// the Call it produces.
        /// </summary>
        public static Call DialCall(string dialString, string relayLanguage, DialSource dialSource, string nameFromCallList)
        {
            return DialCall(dialString, relayLanguage, dialSource, false, nameFromCallList);
        }
        /// <summary>
        /// Uses the stored relay language preference and discards the resulting Call.
        /// </summary>
        public static void DialCall(string dialString, DialSource dialSource, string nameFromCallList)
        {
            string relayLanguage = RelayLanguagePreference;
            DialCall(dialString, relayLanguage, dialSource, false, nameFromCallList);
        }

        private static string _serviceOutageMessageText = "";
        public static string ServiceOutageMessageText
        {
            get { return _serviceOutageMessageText; }
            private set
            {
                if (_serviceOutageMessageText != value)
                {
                    _serviceOutageMessageText = value;
                    if (ServiceOutageMessageTextChanged != null)
                        ServiceOutageMessageTextChanged(value);
                }
            }
        }

        public static bool VRCLIsConnected
        {
            get { return _isVRCLConnected; }
        }

        /// <summary>
        /// Network and call-waiting handlers are removed first so none fire during teardown, then
        /// the event queue stops. The engine, video and audio are torn down only when the native
        /// engine pointer is non-null. Returns true on every path.
        /// </summary>
        public static unsafe bool Shutdown()
        {
            NetworkChange.NetworkAddressChanged -= hNetworkAddressChanged;
            NetworkChange.NetworkAvailabilityChanged -= hNetworkAvailabilityChanged;
            PropertyManager.CallWaitingEnabled.PropertyChanged -= hCallWaitingEnabledChanged;

            EventQueue.Instance.Shutdown();

            if ((IntPtr)VideoPhoneEngine.Pointer() != IntPtr.Zero)
            {
                VideoPhoneEngine.Instance.Destroy();
                VideoLink.TearDown();
                AudioLink.TearDown();
            }
            return true;
        }

        /// <summary>
        /// TCP_CONNECTED sets the SIP flag true. TERMINATED sets it false only while logged in;
        /// when logged out it forces true, so a dropped connection after logout is not reported as
        /// a network loss. Any other state leaves the flag unchanged.
        /// </summary>
        public static stiHResult HandleRadvisionConnStateChanged(RvSipTransportConnectionState state)
        {
            Logger.Trace("Radvision TCP Connection state changed to: " + state.ToString());
            if (state == RvSipTransportConnectionState.RVSIP_TRANSPORT_CONN_STATE_TCP_CONNECTED)
            {
                IsSipConnected = true;
            }
            else if (state == RvSipTransportConnectionState.RVSIP_TRANSPORT_CONN_STATE_TERMINATED)
            {
                if (CoreService.LoggedIn)
                    IsSipConnected = false;
                else
                    IsSipConnected = true;
            }
            return stiHResult.stiRESULT_SUCCESS;
        }

        /// <summary>
        /// True only when every bit of testFlag is set in flags. For flags 6 (0110), testFlag 4
        /// gives true, while testFlag 3 gives false because bit 0 is clear. A testFlag of 0 is
        /// always true.
        /// </summary>
        internal static bool CheckFlag(int flags, int testFlag)
        {
            return (flags & testFlag) == testFlag;
        }

        /// <summary>
        /// Re-syncs the network flag from the SIP flag; the setter still suppresses the event if
        /// nothing changed.
        /// </summary>
        private static void UpdateNetworkConnectedState()
        {
            IsNetworkConnected = _isSipConnected;
        }

        /// <summary>
        /// Re-sends the locally held relay language and Spanish features settings to the core
        /// service.
        /// </summary>
        private static void OnReceivedAllUserSettings()
        {
            CoreService.LocalUserSettingChanged("RelayLanguagePreference", RelayLanguagePreference);
            CoreService.LocalUserSettingChanged("SpanishFeatures", PropertyManager.SpanishFeatures.Value);
        }

        /// <summary>
        /// Ignored until the native engine exists. A hash of 0 (no usable interface, or hashes
        /// cancelling out) is skipped, as is an unchanged hash. Otherwise the new hash is saved and
        /// the timer is stopped and started, restarting its interval so a burst of address changes
        /// yields one elapsed tick.
        /// </summary>
        private static unsafe void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            if ((IntPtr)VideoPhoneEngine.Pointer() != IntPtr.Zero)
            {
                int connectedInterfacesHash = GetConnectedInterfacesHash();

                if (connectedInterfacesHash != 0 && connectedInterfaceHash != connectedInterfacesHash)
                {
                    connectedInterfaceHash = connectedInterfacesHash;
                    networkChangeTimer.Stop();
                    networkChangeTimer.Start();
                }
            }
        }

        /// <summary>
        /// Maps the availability flag directly onto the tunnel's network-up or network-down state,
        /// with no debouncing.
        /// </summary>
        private static void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
            {
                TunnelApplicationEventSet(IstiTunnelManager.EApplicationState.estiTUNNEL_STATE_NETWORK_UP);
            }
            else
            {
                TunnelApplicationEventSet(IstiTunnelManager.EApplicationState.estiTUNNEL_STATE_NETWORK_DOWN);
            }
        }

        /// <summary>
        /// XORs the hash of the first unicast address of each interface that is up, Ethernet or
        /// Wi-Fi, and not receive-only. XOR makes the result independent of interface order. With
        /// hashes A and B the result is A^B. No qualifying interface, or two addresses whose hashes
        /// are equal, gives 0, which the caller treats as no change.
        /// </summary>
        static private int GetConnectedInterfacesHash()
        {
            int hash = 0;
            var allInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            for (int i = 0; i < allInterfaces.Length; ++i)
            {
                NetworkInterface thisInterface = allInterfaces[i];
                bool connectedAndReady =
                           (thisInterface.OperationalStatus == OperationalStatus.Up &&
                            (thisInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                             thisInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) &&
                            !thisInterface.IsReceiveOnly);
                if (!connectedAndReady) continue;

                // An interface with no unicast addresses contributes nothing to the hash.
                IPInterfaceProperties props = thisInterface.GetIPProperties();
                if (props.UnicastAddresses.Count > 0)
                    hash ^= props.UnicastAddresses[0].Address.GetHashCode();
            }


            return hash;
        }

        /// <summary>
        /// Builds the managed SharedContact from the pointer even when there are no subscribers,
        /// then raises ShareContactReceive.
        /// </summary>
        private static unsafe void HandleReceivedSharedContact(SstiSharedContact* sharedContact)
        {
            SharedContact str = new SharedContact(sharedContact);
            if (ShareContactReceive != null)
                ShareContactReceive(str);
        }

        /// <summary>
        /// Relays the engine's in-use flag to subscribers; nothing is stored.
        /// </summary>
        private static void HandleExternalCameraUse(bool inUse)
        {
            if (ExternalCameraUseChanged != null)
                ExternalCameraUseChanged(inUse);
        }
    }
}
