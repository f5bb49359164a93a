/*
 * Works out the largest frame size in pixels each codec can handle, either from cached settings or
 * from a timed encoder benchmark, then trims the static capture-size tables to that limit.
 * PopulateVideoCapabilities reads the saved capabilities. When they are missing or implausible, it
 * sets H.264 to 1080p without testing, benchmarks H.265 and saves both. Each table is filtered by
 * pixel count against its codec's maximum and published through CaptureSizeBand's static arrays.
 * H.265 is switched off when the saved H.265 maximum is below 640×480.
 */
using gardaLia.DataModels.CallInformation;
using gardaLia.Engine;
using Common.Settings;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace gardaLia.Logic.CallInformation
{
    public class VideoCapabilitiesLogic
    {
        private static CaptureSizeBand[] H264_4x3Bands = new CaptureSizeBand[]
        {
            new CaptureSizeBand(320, 240),
            new CaptureSizeBand(480, 360),
            new CaptureSizeBand(640, 480),
            new CaptureSizeBand(960, 720),
        };

        /// <summary>
        /// The 16:9 tables are the ones benchmarked; the 4:3 tables are only filtered by the limit
        /// found.
        /// </summary>
        private static CaptureSizeBand[] H264_16x9Bands = new CaptureSizeBand[]
        {
            new CaptureSizeBand(432, 240),
            new CaptureSizeBand(640, 360),
            new CaptureSizeBand(864, 480),
            new CaptureSizeBand(1280, 720),
            new CaptureSizeBand(1600, 896, 2048000),
            new CaptureSizeBand(1920, 1080, 3072000),
        };

        private static CaptureSizeBand[] H265_4x3Bands = new CaptureSizeBand[]
        {
            new CaptureSizeBand(320, 240, 64000),
            new CaptureSizeBand(480, 360, 128000),
            new CaptureSizeBand(640, 480, 192000),
            new CaptureSizeBand(960, 720, 640000),
        };

        private static CaptureSizeBand[] H265_16x9Bands = new CaptureSizeBand[]
        {
            new CaptureSizeBand(432, 240, 64000),
            new CaptureSizeBand(640, 360, 128000),
            new CaptureSizeBand(864, 480, 192000),
            new CaptureSizeBand(1280, 720, 640000),
            new CaptureSizeBand(1600, 896, 1768000),
            new CaptureSizeBand(1920, 1080, 2048000),
        };

        public static void PopulateVideoCapabilities()
        {
            var capabilities = TordelorSettings.Settings.VideoCapabilities;

            CodecCapabilities h264Capabilities;
            CodecCapabilities h265Capabilities;

            if (InvalidData(capabilities))
            {
                var newCapabilities = new VideoCapabilities();

                h264Capabilities = new CodecCapabilities();
                h265Capabilities = new CodecCapabilities();

                h264Capabilities.MaxResolution = 1920 * 1080; //1080p

                // Only H.265 is benchmarked here; H.264 is assumed to reach 1920×1080 = 2,073,600
                // pixels, which keeps every H.264 band.
                h265Capabilities.MaxResolution = TestH265();

                newCapabilities.H264Capabilities = h264Capabilities;
                newCapabilities.H265Capabilities = h265Capabilities;
                TordelorSettings.Settings.VideoCapabilities = newCapabilities;
                TordelorSettings.SaveSettings();
            }
            else
            {
                h264Capabilities = capabilities.H264Capabilities;
                h265Capabilities = capabilities.H265Capabilities;
            }

            // Example: an H.265 limit of 921,600 (1280×720) keeps the 16:9 bands up to 1280×720
            // and every 4:3 band, since 960×720 is only 691,200.
            CaptureSizeBand.H264_4x3Bands = GetBands(H264_4x3Bands, h264Capabilities.MaxResolution);
            CaptureSizeBand.H264_16x9Bands = GetBands(H264_16x9Bands, h264Capabilities.MaxResolution);
            CaptureSizeBand.H265_4x3Bands = GetBands(H265_4x3Bands, h265Capabilities.MaxResolution);
            CaptureSizeBand.H265_16x9Bands = GetBands(H265_16x9Bands, h265Capabilities.MaxResolution);

            // Reads the saved settings, so on the invalid-data path it sees the values that were
            // just saved.
            if (!H265Capable())
            {
                PropertyManager.EnableH265.Value = false;
            }
        }

        public static int TestH265()
        {
            var h265Capabilities = new CodecCapabilities();
            h265Capabilities.MaxResolution = TestBands(H265_16x9Bands, SMVideoCodec.H265);

            CaptureSizeBand.H265_4x3Bands = GetBands(H265_4x3Bands, h265Capabilities.MaxResolution);
            CaptureSizeBand.H265_16x9Bands = GetBands(H265_16x9Bands, h265Capabilities.MaxResolution);

            // Without saved capabilities, the result is only returned and applied to the bands,
            // not stored.
            if (TordelorSettings.Settings.VideoCapabilities != null)
            {
                TordelorSettings.Settings.VideoCapabilities.H265Capabilities = h265Capabilities;
                TordelorSettings.SaveSettings();
            }

            return h265Capabilities.MaxResolution;
        }

        public static int TestH264()
        {
            var h264Capabilities = new CodecCapabilities();
            h264Capabilities.MaxResolution = TestBands(H264_16x9Bands, SMVideoCodec.H264);

            CaptureSizeBand.H264_4x3Bands = GetBands(H264_4x3Bands, h264Capabilities.MaxResolution);
            CaptureSizeBand.H264_16x9Bands = GetBands(H264_16x9Bands, h264Capabilities.MaxResolution);

            if (TordelorSettings.Settings.VideoCapabilities != null)
            {
                TordelorSettings.Settings.VideoCapabilities.H264Capabilities = h264Capabilities;
                TordelorSettings.SaveSettings();
            }

            return h264Capabilities.MaxResolution;
        }

        private static CaptureSizeBand[] GetBands(CaptureSizeBand[] band, int MaxResolution)
        {
            // Keeps, in table order, the bands whose width×height is at most the limit; a limit of
            // 0 gives an empty array.
            return band.Where(x => x.Height * x.Width <= MaxResolution).ToArray();
        }

        /// <summary>
        /// Returns the pixel count of the last band encoded fast enough, or 0 if none passes. Bands
        /// are tried in table order, skipping those under 640×480 (307,200 pixels), and the loop
        /// stops at the first band that is too slow. Example with the H.265 16:9 table: 432×240 and
        /// 640×360 are skipped, so 864×480 is tried first. If it passes and 1280×720 then takes
        /// over 3 seconds, the result is 414,720.
        /// </summary>
        private static int TestBands(CaptureSizeBand[] band, SMVideoCodec codec)
        {
            int maxResolution = 0;
            Random randomNumberGenerator = new Random();

            for (int i = 0; i < band.Length; i++)
            {
                var currentResolution = band[i].Width * band[i].Height;

                if (currentResolution < 640 * 480) continue;

                var encoder = new VideoEncoder(band[i].Width, band[i].Height, band[i].BitRate, band[i].FrameRate, 0, codec);

                // NV12 size: a full-resolution luma plane plus a half-size interleaved chroma
                // plane, which is 1.5 bytes per pixel.
                var bufferSize = (int)(currentResolution * 1.5);

                var nv12 = Marshal.AllocHGlobal(bufferSize);

                // The 150 spare bytes let each of the 150 frames be copied from a window shifted
                // by one byte, so the frames differ while every copy stays inside the array.
                var random = new byte[bufferSize + 150];

                randomNumberGenerator.NextBytes(random);

                var start = DateTime.Now;
                for (int j = 0; j < 150; j++)
                {
                    Marshal.Copy(random, j, nv12, bufferSize);
                    encoder.EncodeFrame(nv12);
                }
                var end = DateTime.Now;

                Marshal.FreeHGlobal(nv12);

                var testTime = end - start;

                // Taking over 3 seconds for 150 frames means under 50 frames per second, which
                // fails this band and ends the search before any larger one.
                if (testTime.TotalSeconds > 3)
                {
                    break;
                }

                maxResolution = band[i].Width * band[i].Height;
            }

            return maxResolution;
        }

        private static bool InvalidData(VideoCapabilities data)
        {
            // Missing data, or an H.264 limit below the smallest 16:9 band (432×240 = 103,680
            // pixels), forces a fresh benchmark.
            return data == null ||
                   data.H265Capabilities == null ||
                   data.H264Capabilities == null ||
                   data.H264Capabilities.MaxResolution < (H264_16x9Bands[0].Width * H264_16x9Bands[0].Height);
        }

        public static bool H265Capable()
        {
            var data = TordelorSettings.Settings.VideoCapabilities;
            // 307,200 pixels is below the smallest band TestBands measures in the H.265 16:9 table
            // (864×480), so any passing band qualifies.
            return (data != null &&
                    data.H265Capabilities != null &&
                    data.H265Capabilities.MaxResolution >= (640 * 480));
        }
    }
}
