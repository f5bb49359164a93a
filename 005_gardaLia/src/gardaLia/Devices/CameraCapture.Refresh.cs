using System.Collections.Generic;

namespace gardaLia.Devices
{
    /// <summary>
    /// The list of capture devices; Refresh brings it up to date with the devices present.
    /// </summary>
    public abstract class CameraCapture
    {
        public List<Camera> Cameras { get; protected set; } = new List<Camera>();

        public virtual void Refresh()
        {
        }
    }
}
