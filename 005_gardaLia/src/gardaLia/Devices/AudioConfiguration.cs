namespace gardaLia.Devices
{
    /// <summary>
    /// The PCM format an audio device plays or records in.
    /// </summary>
    public class AudioConfiguration
    {
        public AudioConfiguration(int sampleRate, int channels, int bitsPerSample)
        {
            SampleRate = sampleRate;
            Channels = channels;
            BitsPerSample = bitsPerSample;
        }

        public int SampleRate { get; private set; }
        public int Channels { get; private set; }
        public int BitsPerSample { get; private set; }

        /// <summary>
        /// Bytes of one 20 ms packet, the unit the engine hands audio on in.
        /// </summary>
        public int PacketBytes
        {
            get { return SampleRate / 50 * Channels * BitsPerSample / 8; }
        }
    }
}
