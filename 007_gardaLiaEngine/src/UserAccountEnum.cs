/*
 * Enums for interface mode, phone number type and logout reason; many names are aliases of earlier
 * values.
 */
namespace gardaLia.Engine
{
#pragma warning disable 1591
public enum InterfaceMode
{
StandardMode = 0,
PublicMode = 1,
KioskMode = 2,
InterpreterMode = 3,
TechSupportMode = 4,
VRIMode = 5,
AbusiveCallerMode = 6,
PortedMode = 7,
HearingMode = 8,
Standard = StandardMode,
Kiosk = KioskMode,
Hearing = HearingMode,
/// <summary>
/// Values 18, 19, 24 and 30 have no member; InterpreterMedical, Regular and Unrestricted alias
/// existing modes instead.
/// </summary>
NoIntMode = 9,
Advanced = 10,
AdvancedBasic = 11,
CatChannel = 12,
Connecting = 13,
Default = 14,
Developer = 15,
Guest = 16,
Interactive = 17,
InterpreterMedical = VRIMode,
InterpreterVRS = InterpreterMode,
MediumPad = 20,
MyPhoneApp = 21,
Ohana = 22,
OnPhone = 23,
Regular = StandardMode,
RemoteInterpreter = 25,
Selrazo = 26,
Simplified = 27,
TordelorOnly = 28,
Unknown = 29,
Unrestricted = StandardMode,
VPI = 31,
VriAccessPoint = 32,
}
public enum PhoneNumberType
{
/// <summary>
/// None and Unknown are -1, so the default 0 means Home.
/// </summary>
None = -1,
Home = 0,
Work = 1,
Cell = 2,
Mobile = Cell,
C = Cell,
M = Cell,
VP = Home,
V = VP,
Voice = 3,
TTY = 4,
Unknown = None,
}
public enum LogoutReasonEnum 
{
ReasonUnknown = 0,
LoggedInSamePhone = 1,
LoggedInNewPhone = 2
}
#pragma warning restore 1591
}
