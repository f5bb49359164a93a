/*
 * Defines call lifecycle and outcome codes: CallState and CallSubState use single-bit values,
 * CallResult gives why a call ended, and smaller enums cover device location, transfer failure,
 * direction, protocol and encryption. None of them carries a Flags attribute.
 */
namespace gardaLia.Engine
{
#pragma warning disable 1591
public enum CallState
{
Unknown = 0,
Idle = 1 << 0,
Connecting = 1 << 1,
Connected = 1 << 2,
HoldLocal = 1 << 3,
HoldRemote = 1 << 4,
/// <summary>
/// HoldBoth is its own bit (32), not HoldLocal | HoldRemote, which would be 24.
/// </summary>
HoldBoth = 1 << 5,
Disconnecting = 1 << 6,
Disconnected = 1 << 7,
CriticalError = 1 << 8,
InitiatingTransfer = 1 << 9, // This state should be temporary as the Core decides if the number is valid to initiate a transfer, this allows us to sequence icon state changes along with initiateTransfer method calls
Transfering = 1 << 10, // This state should be temporary as the Core decides if the transfer is completed
Setup = 1 << 11,
Incoming = 1 << 12,
/// <summary>
/// Aliases share a value, so Enum.GetName or ToString may return either name, for example
/// Disconnected for Terminated.
/// </summary>
Terminated = Disconnected,
ACTIVE = Connected,
WAIT = Connecting,
CLOSE = Disconnecting,
CimNotificationReceived = 1 << 13,
CreatedCirCallSession = 1 << 14,
OnHold = HoldLocal,
RemoteOnHold = HoldRemote,
LocalAndRemoteOnHold = HoldBoth,
Finished = 1 << 15,
}
public enum CallSubState
{
None = 0,
// Outgoing Call State
Calling = 1 << 0,
Answering = 1 << 1,
ResolveName = 1 << 2,
WaitingForRemoteResponse = 1 << 3,
// Incoming Call State
WaitingForUserResponse = 1 << 4,
// Connected Call State
Establishing = 1 << 5,
Conferencing = 1 << 6,
NegotiatingLocalHold = 1 << 7,
NegotiatingRemoteHold = 1 << 8,
NegotiatingLocalResume = 1 << 9,
NegotiatingRemoteResume = 1 << 10,
Held = 1 << 11,
// Common Call State
Unknown = 1 << 12,
Busy = 1 << 13,
Reject = 1 << 14,
Unreachable = 1 << 15,
/// <summary>
/// Bit 16 is skipped: Unreachable is 1 &lt;&lt; 15 and LocalHangup is 1 &lt;&lt; 17.
/// </summary>
LocalHangup = 1 << 17,
RemoteHangup = 1 << 18,
ShuttingDown = 1 << 19,
ErrorOccured = 1 << 20,
// VRCL Substates
LeaveMessage = 1 << 21,
MessageComplete = 1 << 22,
// VRI
TransportConnected = 1 << 23,
}
public enum CallResult
{
Unknown = 0,
CallSuccessful,

LocalSystemRejected, // Answering
LocalSystemBusy,
NotFoundInDirectory, // ResolveName
DirectoryFindFailed,

RemoteSystemRejected, // Calling
RemoteSystemBusy,
RemoteSystemUnreachable,
RemoteSystemUnregistered,
RemoteSystemBlocked,
DialingSelf,
LostConnection,
/// <summary>
/// Implicit members run 1 to 12 above, then 15 and 16 follow here; 13, 17, 26 and 27 are unused.
/// </summary>
NoAssociatedPhone = 14,
NoPointToPointExtensions,
RemoteSystemOutOfNetwork,
VRSCallNotAllowed = 18,
TransferFailed,
InadequateSecurity,
AnonymousCallNotAllowed,
DirectSignMailUnavailable = 24,
AnonymousDirectSignMailNotAllowed,
/// <summary>
/// Declared after 24 and 25 but numbered 22 and 23, so no value repeats.
/// </summary>
LocalHangupBeforeAnswer = 22,
LocalHangupBeforeDirectoryResolve,
EncryptionRequired = 28,
LocalHangup = LocalHangupBeforeAnswer,
RemoteHangup = 29,
Rejected = RemoteSystemRejected,
Busy = RemoteSystemBusy,
CallTransferring = 30,
CallRedirectSignMail = 31,
DialStringUnreachable = RemoteSystemUnreachable,
Unlicensed = 32,
InvalidAddress = 33,
MustSignOut = 34,
RegistrationFailure = 35,
SmartConnectError = 36,
BadCredential = 37,
AddressInUse = 38,
EncryptionNotAllowed = 39,
EncryptionDialStringError = 40,
AccessDenied = 41,
NotOnNetwork = RemoteSystemOutOfNetwork,
NotRegistered = RemoteSystemUnregistered,
PersonalIdUnavailable = 42,
}
public enum DeviceLocationType
{
NotSet = -1,
Update = 0,
SharedWorkspace,
PrivateWorkspace,
SharedLivingSpace,
PrivateLivingSpace,
WorkIssuedMobileDevice,
OtherSharedSpace,
OtherPrivateSpace,
Prison,
Restricted,
/// <summary>
/// Implicit members give SharedWorkspace 1 through Restricted 9; Home aliases PrivateLivingSpace,
/// which is 4.
/// </summary>
Campus = 10,
Home = PrivateLivingSpace,
Federal = 11,
School = 12,
Hospital = 13,
Government = 14,
State = 15,
Enterprise = 16,
Community = 17,
Local = 18,
Undefined = 19,
Unset = NotSet,
CurrentLocation = Update,
RemoteSte = 20,
}
public enum TransferFailedReason
{
Unspecified = 0,
/// <summary>
/// UnableToTransferTo911 is 1 by implicit numbering.
/// </summary>
UnableToTransferTo911,
UnableToConnectCall = 2,
UnableToTransferCall = 3,
}
public enum CallDirection
{
/// <summary>
/// No member is zero, so a default CallDirection has no name.
/// </summary>
Incoming = 1 << 0,
Outgoing = 1 << 1,
INBOUND = Incoming,
}
public enum CallProtocol
{
Unknown = 0,
/// <summary>
/// SIP is 2 (1 &lt;&lt; 1); 1 has no name.
/// </summary>
SIP = 1 << 1,
}
public enum EncryptionState
{
None = 0,
AES_128 = 1,
AES_256 = 2,
}
#pragma warning restore 1591
}
