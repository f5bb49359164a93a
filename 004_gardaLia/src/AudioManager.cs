using gardaLia.Engine;

namespace gardaLia
{
    /// <summary>
    /// The microphone and speaker the user chose (by device name); empty means the system default.
    /// </summary>
    public static class AudioManager
    {
        public static string RecordingDevice { get; private set; } = string.Empty;

        public static string PlayoutDevice { get; private set; } = string.Empty;

        public static void SelectDevice(string recordingDevice, string playoutDevice)
        {
            RecordingDevice = recordingDevice ?? string.Empty;
            PlayoutDevice = playoutDevice ?? string.Empty;
            Logger.Trace($"AudioManager.SelectDevice: recording \"{RecordingDevice}\", playout \"{PlayoutDevice}\"", TraceCategory.Application);
        }
    }
}
