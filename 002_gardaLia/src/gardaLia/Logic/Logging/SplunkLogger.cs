/*
 * Sends user and system events as remote log entries. Each method wraps the item in a
 * SplunkSerializer, sets the event kind on the item after creating the serializer, then sends the
 * output of Serialize.
 */
using gardaLia.DataModels.Logging;
using gardaLia.Engine;

namespace gardaLia.Logic.Logging
{
    public class SplunkLogger
    {
        public void LogUserEvent<T>(T logItem, UserEvent userEventType) where T : IUserEvent
        {
            var serializer = new SplunkSerializer<T>(logItem);
            logItem.UserEvent = userEventType;
            CoreService.RemoteLogEventSend(serializer.Serialize());
        }

        public void LogEvent<T>(T logItem, EventType eventType) where T : IEventType
        {
            var serializer = new SplunkSerializer<T>(logItem);
            logItem.EventType = eventType;
            CoreService.RemoteLogEventSend(serializer.Serialize());
        }
    }
}
