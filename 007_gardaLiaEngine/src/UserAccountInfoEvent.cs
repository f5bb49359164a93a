/*
 * Declares the account-info callback and two reason enums for logouts and failed logins.
 */
namespace gardaLia.Engine
{
/// <summary>
/// Hooks the OnUserAccountInfo event.
/// </summary>
public delegate void UserAccountInfoEvent(UserAccountInfo userAccountInfo);
#pragma warning disable 1591
public enum UserLoggedOutReason
{
Unknown = 0,
UserLoggedOut = 1,
InvalidCredentials = 2,
LoggedInOnAnotherDevice = 3,
PasswordChanged = 4,
DuplicateLogin = LoggedInOnAnotherDevice,
UserCredentialsUpdated = PasswordChanged,
}
/// <summary>
/// InvalidCredentials is 0, so an unset value reads as that reason.
/// </summary>
public enum LoginFailureReason
{
InvalidCredentials = 0,
Offline = 1,
}
#pragma warning restore 1591
}
