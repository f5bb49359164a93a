/*
 * Lists core-service error codes: zero means no error, -1 to -5 are general failures, and positive
 * values are specific request errors with gaps that no member covers, such as 16 and 44 to 59.
 */
namespace gardaLia.Engine
{
#pragma warning disable 1591
public enum CoreErrorEnum
{
NoErrorCore = 0,
GenericServerError = -2,
XmlFormatError = -3,
XmlValidationError = -4,
DatabaseConnectionError = -5,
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
NoInformationSent = 15,
UniqueIdEmpty = 17,
RealNumberListReleaseFailed = 22,
ReleaseNumbersNotSpecified = 23,
CountAttributeInvalid = 25,
RealNumberListGetFailed = 26,
RealNumberServiceUnavailable = 27,
NotPrimaryUserOnPhone = 28,
PrimaryUserOnAnotherPhone = 29,
ProvisionRequestFailed = 30,
NoCurrentEmergencyStatusFound = 31,
NoCurrentEmergencyAddressFound = 32,
EmergencyAddressDataBlank = 33,
DeprovisionRequestFailed = 34,
UnableToContactDatabase = 35,
NoRealNumberAvailable = 36,
UnableToAcquireNumber = 37,
NoPendingNumberAvailable = 38,
RouterInfoNotCleared = 39,
NoPhoneInfoFound = 40,
QicDoesNotExist = 41,
QicCannotBeReached = 42,
QicNotDeclared = 43,
CannotDetermineWhichLogin = 60,
LoginValueInvalid = 61,
ErrorUpdadingAlias = 62,
ErrorCreatingGroup = 63,
InvalidPin = 64,
UserCannotCreateRingGroup = 65,
EndpointNotRinggroupCapable = 66,
/// <summary>
/// ConnectionError and UnknownError share -1, so turning -1 back into a name may give either one;
/// compare by value, not by name string.
/// </summary>
ConnectionError = -1,
UnknownError = -1,
}
#pragma warning restore 1591
}
