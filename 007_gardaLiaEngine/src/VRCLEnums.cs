/*
 * Declares setting, message, count and mailbox-URL callbacks plus SecureCallMode, whose Secure and
 * UseAbsolutely alias Required.
 */
namespace gardaLia.Engine
{
public delegate void SettingEvent(string settingName, string settingValue);
public delegate void MessageEvent(string message);
public delegate void CountEvent(int callListCount);
/// <summary>
/// mailboxFull is marshalled as a single byte.
/// </summary>
public delegate void SignMailURLEvent([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool mailboxFull, string signMailURL);
public enum SecureCallMode
{
NotPreferred = 0,
Preferred = 1,
Required =2,
Secure = Required,
UseAbsolutely = Required,
SecoreRegistered = 3,
}
}
#pragma warning restore 1591
