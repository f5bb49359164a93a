/*
 * Error log event made of an event kind and a free-text message.
 */
using System.Runtime.Serialization;

namespace gardaLia.DataModels.Logging
{
    [DataContract]
    public class ErrorLogItem : IEventType
    {
        [DataMember]
        public EventType EventType { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
