/*
 * Enums shared with the engine, whose numeric values matter: engine notifications arrive as
 * integers and are cast straight to CoreResponseEnum, and parsed integers become
 * EmergencyAddressProvisionStatus. PropertyType has aliases: System and SelraZoPhone equal Phone
 * (1), while Implementation and Local equal LocalDevice (2).
 */
namespace gardaLia.Engine
{
public enum PropertyType
{
User,
Phone,
LocalDevice,
LocalUser,
System = Phone,
Implementation = LocalDevice,
Local = LocalDevice,
SelraZoPhone = Phone,
Call = 4,
Unknown = 5,
}
public enum PropertyStorageLocation
{
Persistent,
Temporary,
User = 2,
}
public enum StorageLocation
{
Persistent,
Temporary,
}
public enum EmergencyAddressProvisionStatus
{
NotSubmitted = 0,
Submitted = 1,
VPUserVerify = 2,
Unknown = 3,
NotRequired = 4,
ChangedAddressNotValidated = 5,
}
public enum CoreResultEnum
{
Ok = 0,
/// <summary>
/// The high bit is set, so an unchecked cast is needed and the value is negative as an int.
/// </summary>
Error = unchecked ((int) 0x8000004F), //-2147483569
TimeOutExpired = unchecked ((int) 0x8000005C), //-2147483556
}
public enum CoreResponseEnum
{
ResponseUnknown = 0,
ResponseError,
AgreementGetResult,
AgreementStatusGetResult,
AgreementStatusSetResult,
CallListCountGetResult,
CallListGetResult,
CallListItemAddResult,
CallListItemEditResult,
CallListItemGetResult,
CallListItemRemoveResult,
CallListSetResult,
/// <summary>
/// The explicit values skip numbers, 12 here, so later members keep their fixed codes.
/// </summary>
ClientLogoutResult = 13,
DirectoryResolveResult = 14,
EmergencyAddressDeprovisionResult,
EmergencyAddressGetResult,
EmergencyAddressProvisionResult,
EmergencyAddressProvisionStatusGetResult,
EmergencyAddressUpdateAcceptResult,
EmergencyAddressUpdateRejectResult,
ImageDeleteResult = 26,
ImageDownloadURLGet,
ImageUploadURLGet,
MissedCallAddResult = 29,
PhoneAccountCreateResult,
PhoneOnlineResult,
PhoneSettingsGetResult,
PhoneSettingsSetResult,
PrimaryUserExistsResult,
PublicIpGetResult,
/// <summary>
/// CoreService treats RingGroupCreateResult through RingGroupUserRemoveResult (37 to 47) as one
/// range, so members must not be added or moved inside it.
/// </summary>
RingGroupCreateResult = 37,
RingGroupCredentialsUpdateResult,
RingGroupCredentialsValidateResult,
RingGroupInfoGetResult,
RingGroupInfoSetResult,
RingGroupInviteAcceptResult,
RingGroupInviteInfoGetResult,
RingGroupInviteRejectResult,
RingGroupPasswordSetResult,
RingGroupUserInviteResult,
RingGroupUserRemoveResult,
ServiceContactsGetResult,
ServiceContactResult,
SignMailRegisterResult,
TimeGetResult,
TrainerValidateResult,
UserAccountAssociateResult = 54,
UserAccountInfoGetResult,
UserAccountInfoSetResult,
UserInterfaceGroupGetResult,
UserLoginCheckResult,
UserSettingsGetResult,
UserSettingsSetResult,
UpdateVersionCheckResult,
UserDefaultsResult = 65,
}
}
