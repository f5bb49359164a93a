/*
 * Abstract audio output device. Subclasses implement packet receipt, start, stop and configuration
 * reporting. The base class only stores a name and ID, with no validation.
 */
using System;

namespace gardaLia.Devices
{
    /// <summary>
    /// Base class for an audio output device.
    /// </summary>
    public abstract class Speaker
    {
        private string deviceName;
        private string deviceID;

        /// <summary>
        /// The packet arrives as a raw pointer, and each override defines its layout and lifetime.
        /// </summary>
        public abstract void ReceiveAudioPacket(IntPtr packet);

        public abstract void Start();

        public abstract void Stop();

        public abstract AudioConfiguration GetAudioConfiguration();

        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }

        public string DeviceID
        {
            get { return deviceID; }
            set { deviceID = value; }
        }
    }
}
