/*
 * Declares state-notification codes, their error codes and the callbacks that carry them;
 * StateNotifyServiceResponseEvent pairs a StateNotifyResponseEnum with a string value, while the
 * other delegates carry nothing, a notification text or a call-list type.
 */
namespace gardaLia.Engine
{
#pragma warning disable 1591
#pragma warning restore 1591
#pragma warning disable 1591
// The enumeration of InterProcessCoreService state notifications generated from within the InterProcessCore
public enum StateNotifyResponseEnum
{
/// <summary>
/// Members count up from 0 with LoggedOut at 9; 10 and 38 have no member because NewMessageReceived
/// and DisplayRingGroupWizard restart the count.
/// </summary>
ResponseUnkown,
ResponseError,
AllowNumberChange,
CallListChanged,
ClientReauthenticate,
EmergencyProvisionStatusChange,
EmergencyAddressUpdateVerify,
GroupChanged,
HeartbeatResult,
LoggedOut,
NewMessageReceived = 11,
MessageListChanged,
PasswordChanged,
PublicIpAddressChanged,
PublicIpSettingsChanged,
PublicIpGetResult,
PhoneSettingChanged,
RebootPhone,
RouterRevalidate,
ServiceContactResult,
TimeChanged,
TimeGetResult,
UpdateVersionCheckForce,
UserAccountInfoSettingChanged,
UserDisassociated,
UserSettingChanged,
SetCurrentUserPrimary,
DisplayProviderAgreement,
DisplayRegistrationWizard,
UserInterfaceGroupChanged,
CallListItemAdd,
CallListItemEdit,
CallListItemRemove,
RingGroupCreated,
RingGroupInvite,
RingGroupRemoved,
/// <summary>
/// Inserting a member among the implicit ones shifts every later implicit value; two insertions
/// above would move RingGroupInfoChanged from 37 to 39, colliding with DisplayRingGroupWizard.
/// </summary>
RingGroupInfoChanged,
DisplayRingGroupWizard = 39,
AgreementChanged = 40,
UserNotification = 41,
ProfileImageChanged = 42,
ServerShutDown = 43,
AgreementUpdated = AgreementChanged,
ACDRoutingChanged = 44,
BackToDefaultProfilePhoto = 45,
UserAssociated = 46,
}
/// <summary>
/// Uses the same numbers as CoreErrorEnum for -5 to 14, but has no ConnectionError and names zero
/// NoError.
/// </summary>
public enum StateNotifyResponseErrorEnum
{
NoError = 0,
NotLoggedIn = 1,
UsernameOrPasswordInvalid = 2,
PhoneNumberNotFound = 3,
DuplicatePhoneNumber = 4,
ErrorCreatingUser = 5,
ErrorAssociatingPhoneNumber = 6,
CannotAssociatePhoneNumber = 7,
ErrorDisassociatingPhoneNumber = 8,
CannotDisassociatePhoneNumber = 9,
ErrorUpdatingUser = 10,
UniqueIdUnrecognized = 11,
PhoneNumberNotRegistered = 12,
DuplicateUniqueId = 13,
ConnectionToSignMailDown = 14,
DatabaseConnectionError = -5,
XmlValidationError = -4,
XmlFormatError = -3,
GenericServerError = -2,
UnknownError = -1,
}
#pragma warning restore 1591
#pragma warning disable 1591
#pragma warning restore 1591
public delegate void StateNotifyServiceResponseEvent(StateNotifyResponseEnum responseEnum, string responseValue);
public delegate void StateNotifyServiceEvent();
/// <summary>
/// User notification event
/// </summary>
/// <param name="responseValue">Text version of the user notification</param>
public delegate void StateNotifyServiceUserNotificationEvent(string responseValue);
public delegate void StateNotifyServiceCallListEvent(CallListType callListType);
#pragma warning restore 1591
#pragma warning disable 1591
#pragma warning restore 1591
}
