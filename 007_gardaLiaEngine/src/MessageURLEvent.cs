using System.Collections.Generic;
namespace gardaLia.Engine
{
/// <summary>
/// Interface for Core event OnMessagePlayerFile, Used for hooking event
/// </summary>
public delegate void MessageURLEvent(MessageListItem messageListItem, MessageUrl messageUrl);
/// <summary>
/// One message item may come with several URLs.
/// </summary>
public delegate void MessageUrlListEvent(MessageListItem messageListItem, System.Collections.Generic.IList<MessageUrl> messageUrls);
}
#pragma warning restore 1591
