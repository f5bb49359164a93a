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
HearingMode = 8
}
/// <summary>
/// None is -1, so a default of zero reads as Home.
/// </summary>
public enum PhoneNumberType
{
None = -1,
Home = 0,
Work = 1,
Cell = 2
}
public enum LogoutReasonEnum 
{
ReasonUnknown = 0,
LoggedInSamePhone = 1,
LoggedInNewPhone = 2
}
#pragma warning restore 1591
}
