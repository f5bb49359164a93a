/*
 * Data contract that carries a render capability tier as a single integer.
 */
using System.Runtime.Serialization;

namespace gardaLia.DataModels.Logging
{
    [DataContract]
    public class RenderTierChanged
    {
        [DataMember]
        public int RenderCapabilityTier { get; set; }
    }
}
