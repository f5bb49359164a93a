/*
 * Implicit members follow the previous one: DirectoryService is 1, VideoRelayServiceWithVCO 4,
 * UnknownWithVCO 11 and VrsDisconnected 12.
 */
namespace gardaLia.Engine
{
public enum DialMethod
{
DialString = 0,
DirectoryService,
VideoRelayService = 3,
VideoRelayServiceWithVCO,
Unknown = 8,
OtherVRSProvider = 10,
UnknownWithVCO,
VrsDisconnected,
VRS = VideoRelayService,
VrsVi = VideoRelayServiceWithVCO,
Relay = 13,
FreePhone = 14,
EmergencyCall = 15,
}
}
