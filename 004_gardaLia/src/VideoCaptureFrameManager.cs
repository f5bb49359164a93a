using System.Windows.Interop;

namespace gardaLia
{
    /// <summary>
    /// The self-view image the capture renders into, shared by the windows that show it: made on
    /// the first AddRef, released after the last RemoveRef or at shutdown.
    /// </summary>
    public class VideoCaptureFrameManager
    {
        private static VideoCaptureFrameManager _instance;
        private int refCount;

        public static VideoCaptureFrameManager Instance => _instance ??= new VideoCaptureFrameManager();

        public D3DImage SelfViewImage { get; private set; }

        public void AddRefD3DImage()
        {
            if (refCount++ == 0)
                SelfViewImage = new D3DImage();
        }

        public void RemoveRefD3DImage()
        {
            if (refCount == 0)
                return;
            if (--refCount == 0)
                SelfViewImage = null;
        }

        public static void Shutdown()
        {
            if (_instance == null)
                return;
            _instance.refCount = 0;
            _instance.SelfViewImage = null;
            _instance = null;
        }
    }
}
