/*
 * Empties the camera and video property lists, then releases both control interfaces and sets
 * their fields to null.
 */
namespace gardaLia.Devices
{
    public partial class CameraController
    {
        private unsafe void dispose()
        {
            CameraControlProperties.Clear();
            VideoControlProperties.Clear();
            Module1.ReleaseInterface(ControlProperties);
            Module1.ReleaseInterface(VideoQualityProperties);
            ControlProperties = null;
            VideoQualityProperties = null;
        }
    }
}
