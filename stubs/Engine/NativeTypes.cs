// Stand-in for the native videophone engine's types (IstiVideophoneEngine, IstiCall, the managers,
// CstiSignal, the core/message records, the WillowPM property store, Vp200Ui). Opaque engine objects
// are `struct { int _h; }` living in the stand-in's handle arena; their instance methods go to the
// managed simulation in StandIn/. Records whose fields the managed code reads keep the x86 offsets.
using System;
using System.Runtime.InteropServices;

public enum stiHResult { stiRESULT_SUCCESS = 0, stiRESULT_ERROR = 1, stiRESULT_OFFLINE_ACTION_NOT_ALLOWED = 2 }
public enum EstiBool { estiFALSE = 0, estiTRUE = 1 }
public enum EstiDTMFDigit { eDTMF_0, eDTMF_1, eDTMF_2, eDTMF_3, eDTMF_4, eDTMF_5, eDTMF_6, eDTMF_7, eDTMF_8, eDTMF_9, eDTMF_Star, eDTMF_Octothorpe }
public enum EstiCmMessage { estiMSG_FAVORITE_ADDED = 120, estiMSG_FAVORITE_EDITED, estiMSG_FAVORITE_REMOVED, estiMSG_FAVORITE_LIST_CHANGED, estiMSG_FAVORITE_LIST_SET }
/// <summary>Numbered as gardaLia.Engine.SMVideoCodec, which is cast to it.</summary>
public enum EstiVideoCodec { estiVIDEO_NONE = 0, estiVIDEO_H263 = 2, estiVIDEO_H264 = 3, estiVIDEO_H265 = 8 }
public enum EstiMessageType { estiMT_NONE = 0, estiMT_SIGN_MAIL = 1 }
public enum RvSipTransportConnectionState { RVSIP_TRANSPORT_CONN_STATE_UNDEFINED = -1, RVSIP_TRANSPORT_CONN_STATE_TCP_CONNECTED = 4, RVSIP_TRANSPORT_CONN_STATE_TERMINATED = 7 }

[StructLayout(LayoutKind.Sequential)] public partial struct IstiVideophoneEngine { internal int _h; }
[StructLayout(LayoutKind.Sequential)] public partial struct IstiCall
{
    internal int _h;
    /// <summary>Numbered as gardaLia.Engine.DhviCallState, which it is cast to.</summary>
    public enum DhviState { NotAvailable = 0, Capable = 1, Connecting = 2, Connected = 3, Failed = 4 }
}
[StructLayout(LayoutKind.Sequential)] public partial struct IstiContactManager
{
    internal int _h;
    public enum Response { eSUCCESS = 0, eCONTACT_ADD_ERROR, eCONTACT_EDIT_ERROR, eCONTACT_DELETE_ERROR, eGROUP_EXISTS, eNOT_AUTHENTICATED, eAUTO_IMPORT_ERROR }
}
[StructLayout(LayoutKind.Sequential)] public partial struct IstiBlockListManager
{
    internal int _h;
    public enum Response { eSUCCESS = 0, eBLOCK_ADD_ERROR, eBLOCK_EDIT_ERROR, eBLOCK_DELETE_ERROR, eNUMBER_ALREADY_IN_LIST, eDENIED }
}
[StructLayout(LayoutKind.Sequential)] public partial struct IstiCallHistoryManager { internal int _h; }
[StructLayout(LayoutKind.Sequential)] public partial struct IstiMessageManager { internal int _h; }
[StructLayout(LayoutKind.Sequential)] public partial struct IstiMessageViewer
{
    internal int _h;
    /// <summary>Numbered as gardaLia.Engine.MessageViewerStates, which it is cast to.</summary>
    public enum EState { estiUNINITIALIZED = 0, estiOPENING = 1, estiRELOADING = 2, estiPLAY_WHEN_READY = 4, estiPLAYING = 8, estiPAUSED = 16, estiCLOSING = 32, estiCLOSED = 64, estiERROR = 128, estiVIDEO_END = 256, estiPLAYER_IDLE = 1 << 18 }
}
public struct IstiTunnelManager { public enum EApplicationState { estiTUNNEL_STATE_NETWORK_UP = 0, estiTUNNEL_STATE_NETWORK_DOWN = 1 } }
[StructLayout(LayoutKind.Sequential)] public partial struct IstiUser { internal int _h; }
[StructLayout(LayoutKind.Sequential)] public partial struct IstiEmergencyAddress { internal int _h; }
[StructLayout(LayoutKind.Sequential)] public partial struct CstiSignal { internal int _h; }
/// <summary>40 bytes, as the managed code frees it with delete(p, 40).</summary>
[StructLayout(LayoutKind.Sequential, Size = 40)] public struct CstiSignalConnection { internal int _signal; internal int _slot; }
public struct CstiCallList { public enum EType { eANSWERED = 3, eMISSED = 4, eDIALED = 5, eBLOCKED = 7 } }

/// <summary>The user account record: std::string fields at the offsets UserAccountInfo reads.</summary>
[StructLayout(LayoutKind.Sequential, Size = 760)] public struct CstiUserAccountInfo { }
[StructLayout(LayoutKind.Sequential, Size = 76)] public struct SstiSharedContact { internal std.fq Name, Company, Number; internal int PhoneNumberType; }
[StructLayout(LayoutKind.Sequential)] public struct AVFormatContext { public long duration; }
public struct CstiCoreResponse { [StructLayout(LayoutKind.Sequential, Size = 72)] public struct SAgreement { } public struct SRingGroupInfo { } }
public struct CstiMessageResponse
{
    public enum EResponse { eRESPONSE_UNKNOWN = 0 }
    [StructLayout(LayoutKind.Sequential, Size = 112)]
    public struct CstiMessageDownloadURLItem { public std.fq downloadURL; public std.fq Profile; public std.fq Codec; public std.fq Level; public int nMaxBitRate; }
}
public struct CstiMessageInfo { } public struct CstiMessageList { } public struct CstiMessageListItem { } public struct CstiMessageRequest { }
public struct CstiVPServiceRequest { } public struct CstiVPServiceResponse { } public struct CstiList { } public struct CstiContactList { }
public struct CstiContactListItem { } public struct CstiCallListItem { } public struct ContactListItem { } public struct IstiContact { }
public struct CstiItemId { } public struct SstiSettingItem { }
public struct ab { public struct __clr_placement_new_t { } }
public struct ay { public struct __clr_placement_new_t { } }

namespace vpe
{
    [StructLayout(LayoutKind.Sequential, Size = 120)] public struct Address { internal std.fq Address1, Address2, City, State, Zip; }
    public struct pm { } public struct pn { } public struct po { } public struct pp { }
    namespace Serialization { public struct ISerializable { } }
}
namespace boost.optional_detail { public struct ku { } public struct kt { } }
namespace Vp200Ui { public struct CErrorCodeLookup { } }
namespace WillowPM
{
    /// <summary>The native property store; its one instance is a handle (see StandIn.PropertyStore).</summary>
    public struct PropertyManager { internal int _h; public enum EStorageLocation { Persistent = 0, Temporary = 1, User = 2 } }
    public struct XMLManager { }
}
