/*
 * Two call-status enums; in DhviCallState zero is NotAvailable, aliased as Disabled, and
 * CONNECTING equals Connecting.
 */
namespace gardaLia.Engine
{
public enum DhviCallState
{
NotAvailable = 0,
Capable = 1,
Connecting = 2,
Connected = 3,
Failed = 4,
NEW = 5,
WILL_PLACE = 6,
IN_QUEUE = 7,
CONNECTING = Connecting,
Enabled = Capable,
Disabled = NotAvailable,
}
public enum HearingCallStatus
{
Disconnected = 0,
Connecting = 1,
Connected = 2,
}
}
#pragma warning disable 1591
#pragma warning restore 1591
