/*
 * Picks which video URL of a message to play. Candidates above the receive-speed limit are dropped
 * and the rest are ranked by codec and bit rate. If no candidate remains, the lowest-bit-rate URL
 * is used.
 */
using gardaLia.Devices;
using gardaLia.Engine;
using System;
using System.Collections.Generic;
using System.Linq;


namespace gardaLia.Logic.Messaging
{
    public static class SignMailExtensions
    {
        /// <summary>
        /// The comparison is exact and case-sensitive against "hevc".
        /// </summary>
        public static bool IsHEVC(this MessageUrl @this)
        {
            return @this.Codec == SignMailLogic.HEVC;
        }
    }
    public class SignMailLogic
    {
        internal const string HEVC = "hevc";
        internal const string H264 = "h264";

        /// <summary>
        /// Gives the sort rank for a codec: hevc 2, h264 1, anything else 0. Higher ranks sort
        /// first.
        /// </summary>
        private static int CodecOrder(string codec)
        {
            switch (codec)
            {
                case HEVC:
                    return 2;
                case H264:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Example with a limit of 1000: given hevc@800, h264@900 and h264@1500, allowHEVC returns
        /// hevc@800; otherwise it returns h264@900. With a limit of 500, both return the lowest,
        /// hevc@800. An empty list returns null.
        /// </summary>
        public static MessageUrl GetMessageUrl(IList<MessageUrl> messageUrls, bool allowHEVC)
        {
            if (messageUrls == null)
            {
                throw new ArgumentNullException(nameof(messageUrls));
            }
            var maxReceiveSpeed = PropertyManager.MaxReceiveSpeed.Value;

            IEnumerable<MessageUrl> urls;
            if (allowHEVC)
            {
                urls = messageUrls
                    .Where(m => m.MaxBitRate <= maxReceiveSpeed)
                    .OrderByDescending(m => CodecOrder(m.Codec))
                    .ThenByDescending(m => m.MaxBitRate);
            }
            else
            {
                urls = messageUrls
                    .Where(m => m.Codec == H264 && m.MaxBitRate <= maxReceiveSpeed)
                    .OrderByDescending(m => m.MaxBitRate);
            }

            if (urls.Count() > 0)
            {
                return urls.FirstOrDefault();
            }

            // The fallback ignores both codec and speed limit.
            return messageUrls
                .OrderBy(m => m.MaxBitRate)
                .FirstOrDefault();
        }
    }
}
