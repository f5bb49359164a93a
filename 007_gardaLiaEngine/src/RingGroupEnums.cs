/*
 * Declares the callbacks for ring-group changes and requests; most operations come as a pair, one
 * delegate for success and one carrying a uint error code, so a caller needs both to learn how a
 * request ended.
 */
using System;
using System.Collections.Generic;
namespace gardaLia.Engine
{
public delegate void RingGroupChangedEvent();
/// <summary>
/// The bool is marshalled as one byte; result is typed object, so handlers must cast it, and
/// errorCode gives the CoreErrorEnum reason.
/// </summary>
public delegate void RingGroupResponseEvent(CoreResponseEnum requestType, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool success, object result, CoreErrorEnum errorCode);
public delegate void RingGroupInfoChangedEvent(UserAccountInfo userAccountInfo, List<RingGroupInfo> ringGroupInfo);
public delegate void RingGroupItemEditedEvent(string number);
public delegate void RingGroupItemEditErrorEvent(uint errorCode);
public delegate void RingGroupItemAddedEvent(string number);
public delegate void RingGroupItemAddErrorEvent(uint errorCode);
public delegate void RingGroupItemDeletedEvent(string number);
public delegate void RingGroupItemDeleteErrorEvent(uint errorCode);
public delegate void RingGroupModeChangedEvent(RingGroupDisplayMode mode);
public delegate void RingGroupRemovedEvent();
/// <summary>
/// Reports membership changes as two lists, one of added items and one of removed items.
/// </summary>
public delegate void RingGroupMembersChangedEvent(List<String> addedItems, List<String> removedItems);
public delegate void RingGroupCreatedEvent();
public delegate void RingGroupCreateErrorEvent(uint errorCode);
public delegate void RingGroupPasswordSetEvent();
public delegate void RingGroupPasswordSetErrorEvent(uint errorCode);
public delegate void RingGroupCredentialsValidateErrorEvent(uint errorCode);
public delegate void RingGroupCredentialsValidatedEvent();
public delegate void RingGroupCredentialsUpdateErrorEvent(uint errorCode);
public delegate void RingGroupCredentialsUpdatedEvent();
public delegate void RingGroupInviteAcceptedEvent();
public delegate void RingGroupInviteAcceptErrorEvent(uint errorCode);
public delegate void RingGroupInviteRejectedEvent();
public delegate void RingGroupInviteRejectErrorEvent(uint errorCode);
/// <summary>
/// Carries the invite details on success; failure arrives through RingGroupInviteInfoGetErrorEvent
/// instead.
/// </summary>
public delegate void RingGroupInviteInfoReceivedEvent(RingGroupInviteInfo inviteInfo);
public delegate void RingGroupInviteInfoGetErrorEvent(uint errorCode);
}
#pragma warning restore 1591
