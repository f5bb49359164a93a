/*
 * Starts COM and Media Foundation for camera capture. It then builds the Camera list from the
 * capture devices, with one CameraAttributes for each format a device reports.
 */
using System.Collections.Generic;
using System.Linq;

namespace gardaLia.Devices
{
    public unsafe partial class MFCameraCapture
    {
        public MFCameraCapture()
        {
            // COM is initialised on this thread before Media Foundation starts. A flags argument
            // of 0 requests the multithreaded model.
            Module1.CoInitializeEx(null, 0);
            mediaFoundationInstance = new MFInstance();
            Refresh();
        }

        /// <summary>
        /// Lists the video capture sources. A camera still present keeps its Camera object, so
        /// callers can compare devices by reference.
        /// </summary>
        public override void Refresh()
        {
            var cameras = new List<Camera>();
            foreach (MFCaptureDevice device in MFCaptureDevice.Cameras)
            {
                // Cameras are matched by symbolic link. A matched camera keeps its old attribute
                // list, so a device's formats are read only the first time it is seen.
                Camera camera = Cameras.FirstOrDefault(x => x.DeviceID == device.SymbolicLink);
                if (camera == null)
                {
                    var attributes = new List<CameraAttributes>();
                    foreach (var format in device.Formats)
                        attributes.Add(new MFCameraAttributes(IMFMediaType.Create(format.Format, format.Width, format.Height, format.FrameRate)));
                    camera = new Camera(device, attributes);
                }
                cameras.Add(camera);
            }
            // The list is replaced in a single reference assignment, so readers see either the old
            // list or the new one, never a half-built list.
            Cameras = cameras;
        }
    }
}
