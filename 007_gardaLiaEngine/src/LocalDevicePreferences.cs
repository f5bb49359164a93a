/*
 * Each public property reads or writes the Value of one static StringProperty of type LocalDevice,
 * keyed by the name passed to its constructor. Storage and default values therefore come from
 * StringProperty.
 */
namespace gardaLia.Engine
{
    /// <summary>
    /// The camera, microphone and speaker chosen on this machine, kept as local-device properties.
    /// </summary>
    public static class LocalDevicePreferences
    {
        private static readonly StringProperty _videoCaptureDevice = new StringProperty("VideoCaptureDevice", PropertyType.LocalDevice);
        /// <summary>
        /// The device name has its own key, separate from VideoCaptureDevice, so setting one
        /// property does not change the other.
        /// </summary>
        private static readonly StringProperty _videoCaptureDeviceName = new StringProperty("VideoCaptureDeviceName", PropertyType.LocalDevice);
        private static readonly StringProperty _audioRecordingDevice = new StringProperty("AudioRecordingDevice", PropertyType.LocalDevice);
        private static readonly StringProperty _audioPlayoutDevice = new StringProperty("AudioPlayoutDevice", PropertyType.LocalDevice);

        public static string VideoCaptureDevice { get { return _videoCaptureDevice.Value; } set { _videoCaptureDevice.Value = value; } }
        public static string VideoCaptureDeviceName { get { return _videoCaptureDeviceName.Value; } set { _videoCaptureDeviceName.Value = value; } }
        public static string AudioRecordingDevice { get { return _audioRecordingDevice.Value; } set { _audioRecordingDevice.Value = value; } }
        public static string AudioPlayoutDevice { get { return _audioPlayoutDevice.Value; } set { _audioPlayoutDevice.Value = value; } }
    }
}
