/*
 * Data contract for one graphics adapter, with every field, including RAM size and driver date,
 * kept as a string.
 */
using System.Runtime.Serialization;

namespace gardaLia.DataModels.Logging
{
    [DataContract]
    public class VideoControllerData
    {
        [DataMember]
        public string AdapterDACType { get; set; }

        [DataMember]
        public string AdapterRAM { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string DriverDate { get; set; }

        [DataMember]
        public string DriverVersion { get; set; }
    }
}
