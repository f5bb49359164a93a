/*
 * Startup timing and network context recorded as a log event, along with SplunkAttribute, which
 * lets a property choose whether SplunkSerializer quotes its value.
 */
using System.Runtime.Serialization;

namespace gardaLia.DataModels.Logging
{
    [DataContract]
    public class ApplicationStartupData : IEventType
    {
        [DataMember]
        public EventType EventType { get; set; }

        [DataMember]
        public double TimeFromAppStart { get; set; }

        [DataMember]
        public double TimeFromLogin { get; set; }

        [DataMember]
        public NetworkType NetworkType { get; set; }

        [DataMember]
        public string NetworkInterface { get; set; }

        [DataMember]
        public System.Version SystemVersion { get; set; }

        [DataMember]
        public string DeviceModel { get; set; }

        /// <summary>
        /// SplunkSerializer writes this value without quotes or escaping, e.g. PublicIP=1.2.3.4.
        /// </summary>
        [DataMember]
        [Splunk(SerializeWithQuotes = false)]
        public string PublicIP { get; set; }

        [DataMember]
        public bool InstantLogIn { get; set; }    
    }

    public class SplunkAttribute : System.Attribute
    {
        /// <summary>
        /// Defaults to true, so a bare [Splunk] still quotes; in that case SplunkSerializer casts
        /// the value to string before escaping it.
        /// </summary>
        public bool SerializeWithQuotes { get; set; } = true;
    }
}
