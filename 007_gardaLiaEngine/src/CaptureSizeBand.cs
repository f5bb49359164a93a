namespace gardaLia.Engine
{
    /// <summary>
    /// A capture size the encoder may send, with the bit rate it needs. The band tables are set
    /// from the measured encoder capabilities (VideoCapabilitiesLogic) and ordered smallest first.
    /// </summary>
    public class CaptureSizeBand
    {
        public const int MIN_FRAME_RATE = 20;
        public const int MAX_FRAME_RATE = 30;

        public static CaptureSizeBand[] H264_4x3Bands;
        public static CaptureSizeBand[] H264_16x9Bands;
        public static CaptureSizeBand[] H265_4x3Bands;
        public static CaptureSizeBand[] H265_16x9Bands;

        /// <summary>A band given without a bit rate needs 1.5 bit/s per pixel, as the given H.264 bands do.</summary>
        public CaptureSizeBand(int width, int height) : this(width, height, width * height * 3 / 2)
        {
        }

        public CaptureSizeBand(int width, int height, int bitRate)
        {
            Width = width;
            Height = height;
            BitRate = bitRate;
            FrameRate = MAX_FRAME_RATE;
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public int BitRate { get; set; }
        public int FrameRate { get; set; }

        /// <summary>
        /// True when a frame fits in maxFrameMacroblocks 16x16 macroblocks (8100 is 1920x1080) and
        /// the band's bit rate fits in maxBitRate.
        /// </summary>
        public bool CanFlowUpTo(int maxFrameMacroblocks, int maxBitRate)
        {
            return Width * Height / 256 <= maxFrameMacroblocks && BitRate <= maxBitRate;
        }

        public override string ToString()
        {
            return $"{Width} x {Height}";
        }
    }
}
