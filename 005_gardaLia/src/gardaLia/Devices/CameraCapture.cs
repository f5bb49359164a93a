/*
 * Defines two enums that camera code uses: one for a capture device's run state and one for the
 * format of its frames. Both enums give some values a second name, so a single number can have two
 * names.
 */
#undef DEBUG

using System.Runtime.InteropServices.ComTypes;
using System.Windows;

namespace gardaLia.Devices
{
    /// <summary>
    /// Values follow declaration order: InUse 0, Stopped 1, Started 2. Active and Error are
    /// aliases, not new states: Active equals Started (2) and Error equals InUse (0). A test for
    /// Error therefore also matches InUse, and a switch cannot list both names of one value as
    /// separate cases.
    /// </summary>
    public enum CameraStates
    {
        InUse, // Tried to start, but camera is used
        Stopped, // Camera has been asked to be stopped
        Started, // Camera was successfully started
        Active = Started,
        Error = InUse
    }

    /// <summary>
    /// The long names take 0 through 57 in declaration order, ending with VideoFormat_Unknown at
    /// 57. The short names at the end reuse existing values and add no new numbers. Inserting a
    /// member above any other shifts every later number.
    /// </summary>
    public enum VideoFormat
    {
        VideoFormat_I420,
        VideoFormat_YUY2,
        VideoFormat_RGB24,
        VideoFormat_NV12,
        VideoFormat_MJPG,
        VideoFormat_H263,
        VideoFormat_H264,
        VideoFormat_H264_ES,
        VideoFormat_HEVC,
        VideoFormat_HEVC_ES,
        VideoFormat_RGB32,
        VideoFormat_RGB8,
        VideoFormat_RGB555,
        VideoFormat_RGB565,
        VideoFormat_ARGB32,
        VideoFormat_AI44,
        VideoFormat_AYUV,
        VideoFormat_NV11,
        VideoFormat_UYVY,
        VideoFormat_Y41P,
        VideoFormat_Y41T,
        VideoFormat_Y42T,
        VideoFormat_YV12,
        VideoFormat_P010,
        VideoFormat_P016,
        VideoFormat_P210,
        VideoFormat_P216,
        VideoFormat_v210,
        VideoFormat_v216,
        VideoFormat_v410,
        VideoFormat_Y210,
        VideoFormat_Y216,
        VideoFormat_Y410,
        VideoFormat_Y416,
        VideoFormat_DV25,
        VideoFormat_DV50,
        VideoFormat_DVC,
        VideoFormat_DVH1,
        VideoFormat_DVHD,
        VideoFormat_DVSD,
        VideoFormat_DVSL,
        VideoFormat_M4S2,
        VideoFormat_MP43,
        VideoFormat_MP4S,
        VideoFormat_MP4V,
        VideoFormat_MPEG2,
        VideoFormat_MPG1,
        VideoFormat_MSS1,
        VideoFormat_MSS2,
        VideoFormat_WMV1,
        VideoFormat_WMV2,
        VideoFormat_WMV3,
        VideoFormat_WVC1,
        VideoFormat_420O,
        HKYV,
        RGB48,
        MJPGC, // MJPG that the camera hands on decoded (MJPGDecoder)
        VideoFormat_Unknown,
        /// <summary>
        /// For example, I420 equals VideoFormat_I420 (0) and H264 equals VideoFormat_H264 (6), so
        /// ToString on such a value may return either name.
        /// </summary>
        I420 = VideoFormat_I420,
        YUY2 = VideoFormat_YUY2,
        RGB24 = VideoFormat_RGB24,
        RGB32 = VideoFormat_RGB32,
        MJPG = VideoFormat_MJPG,
        H264 = VideoFormat_H264
    }
}
