/*
 * Holds a capture endpoint's friendly name and ID as read at refresh time. Either one can be null
 * if reading it failed.
 */
namespace gardaLia.Devices
{
    /// <summary>
    /// An audio capture device.
    /// </summary>
    public class Microphone
    {
        public Microphone(string deviceName, string deviceID)
        {
            DeviceName = deviceName;
            DeviceID = deviceID;
        }

        public string DeviceName { get; private set; }
        public string DeviceID { get; private set; }
    }
}
