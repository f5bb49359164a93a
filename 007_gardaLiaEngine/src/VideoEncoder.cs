using System;
using System.Runtime.InteropServices;

namespace gardaLia.Engine
{
    /// <summary>
    /// The engine's video encoder over NV12 frames; stands in for the native H.264/H.265 encoder.
    /// Each frame is compared with the previous one per 16x16 luma macroblock, and only changed
    /// macroblocks (all of them on a key frame) count as coded, so the work grows with the size.
    /// </summary>
    public class VideoEncoder
    {
        private readonly byte[] _previous;
        private readonly byte[] _current;
        private readonly int _keyFrameInterval;

        /// <param name="keyFrameInterval">Frames between key frames; 0 makes only the first one a key frame.</param>
        public VideoEncoder(int width, int height, int bitRate, int frameRate, int keyFrameInterval, SMVideoCodec codec)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentOutOfRangeException(nameof(width));
            Width = width;
            Height = height;
            BitRate = bitRate;
            FrameRate = frameRate;
            Codec = codec;
            _keyFrameInterval = keyFrameInterval;
            _previous = new byte[width * height];
            _current = new byte[width * height];
        }

        public int Width { get; }
        public int Height { get; }
        public int BitRate { get; }
        public int FrameRate { get; }
        public SMVideoCodec Codec { get; }
        public long FramesEncoded { get; private set; }
        public long MacroblocksCoded { get; private set; }

        public void EncodeFrame(IntPtr nv12)
        {
            Marshal.Copy(nv12, _current, 0, _current.Length);
            bool key = FramesEncoded == 0 || (_keyFrameInterval > 0 && FramesEncoded % _keyFrameInterval == 0);
            for (int mbY = 0; mbY < Height; mbY += 16)
                for (int mbX = 0; mbX < Width; mbX += 16)
                {
                    int sad = 0;
                    for (int y = mbY; y < Math.Min(mbY + 16, Height); y++)
                        for (int x = mbX, i = y * Width + mbX; x < Math.Min(mbX + 16, Width); x++, i++)
                            sad += Math.Abs(_current[i] - _previous[i]);
                    if (key || sad > 256)
                        MacroblocksCoded++;
                }
            Array.Copy(_current, _previous, _current.Length);
            FramesEncoded++;
        }
    }
}
