namespace gardaLia.Engine
{
/// <summary>
/// Corresponds to NotifyMessageCodes
/// </summary>
public enum CCIAppNotifyEnum
{
/// <summary>
/// Values are the native message codes, not a sequence; FilePlayState is 83 though listed second,
/// so never cast from a position.
/// </summary>
ConferenceManagerStartupComplete = 0,
FilePlayState = 83,
ConferenceManagerCriticalError = 1,
Dialing = 2,
IncomingCall = 4,
Ringing = 7,
RemoteRingCount = 8,
LeaveMessage = 10,
MailboxFull = 19,
RecordMessage = 21,
AnsweringCall = 28,
EstablishingConference = 29,
HeldCallLocal = 30,
HeldCallRemote = 31,
ResumedCallLocal = 32,
ResumedCallRemote = 33,
ResolvingName = 34,
DirectoryResolveResult = 35,
Conferencing = 36,
Disconnecting = 39,
Transferring = 40,
TransferFailed = 41,
Disconnected = 42,
CallInformationChanged = 44,
Printscreen = 45,
CbErrorReport = 46,
CbPublicIpResolved = 47,
CbCurrentTimeSet = 48,
CbServiceShutdown = 49,
CbVideoPlaybackMuted = 50,
CbVideoPlaybackUnmuted = 51,
CbDtmfRecvd = 52,
DnsError = 54,
CoreServiceAuthenticated = 55,
CoreServiceNotAuthenticated = 56,
CoreServiceConnected = 57,
CoreServiceConnecting = 58,
CoreServiceReconnected = 59,
CoreResponse = 60, // Indicates to the GUI that a registered CoreService command completed and thus it can rely on the call of the success or falure callback
CoreRequestRemoved = 61, // Indicates to the GUI that a registered CoreService command stopped running before the requested task could complete.
CoreServiceSslFailover = 62,
/// <summary>
/// Comes before the final notify message and is paired with it, so the two are handled together.
/// </summary>
CoreAsyncRequestId = 63, // Indicates to the GUI that a registered CoreService command completed and thus it can rely on the call of the success or failure callback. This will be prepended to the final CCIAppNotify message and paired with it
CoreAsyncRequestFailed = 64, // Indicates to the GUI that a registered CoreService command completed and the provided request will not be processed. This will be prepended to the final CCIAppNotify message and paired with it
StateNotifyServiceConnected = 65,
StateNotifyServiceConnecting = 66,
StateNotifyServiceReconnected = 67,
StateNotifyResponse = 68,
StateNotifySslFailover = 69,
MessageServiceConnected = 70,
MessageServiceConnecting = 71,
MessageServiceReconnected = 72,
MessageResponse = 73,
MessageRequestRemoved = 74,
MessageServiceSslFailover = 75,
FlashLightRing = 82,
RequestGuid = 85,
RebootDevice = 89,
NetworkStateChange = 91,
NetworkSettingsChanged = 92,
RingGroupInfoChanged = 147,
RingGroupRemoved = 148,
RingGroupModeChanged = 149,
RingGroupItemAdded = 153,
RingGroupItemEdited = 154,
RingGroupItemDeleted = 155,
RingGroupItemAddError = 161,
RingGroupItemEditError = 162,
RingGroupItemDeleteError = 163,
/// <summary>
/// Highest code at 176; new codes must keep the native value.
/// </summary>
RadvisionTcpConnectionStateChanged = 176,
}
}
#pragma warning restore 1591
