/*
 * Data contracts for video limits per codec, with one CodecCapabilities entry for H.265 and one
 * for H.264, each holding a single integer maximum resolution.
 */
using System.Runtime.Serialization;

namespace gardaLia.DataModels.CallInformation
{
    [DataContract]
    public class CodecCapabilities
    {
        [DataMember]
        public int MaxResolution { get; set; }
    }

    [DataContract]
    public class VideoCapabilities
    {
        [DataMember]
        public CodecCapabilities H265Capabilities { get; set; }

        [DataMember]
        public CodecCapabilities H264Capabilities { get; set; }

        /// <summary>
        /// Both codec entries start out null, so callers must check them before reading
        /// MaxResolution.
        /// </summary>
        public VideoCapabilities()
        {

        }
    }
}
