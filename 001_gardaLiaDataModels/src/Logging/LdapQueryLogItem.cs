/*
 * Logs a directory query with an event kind, reason text, a nullable contact count and a long
 * identifier.
 */
using System.Runtime.Serialization;

namespace gardaLia.DataModels.Logging
{
    [DataContract]
    public class LdapQueryLogItem : IEventType
    {
        [DataMember]
        public EventType EventType { get; set; }

        [DataMember]
        public string Reason { get; set; }

        [DataMember]
        public int? NumContacts { get; set; }

        [DataMember]
        public long CoreId { get; set; }
    }
}
