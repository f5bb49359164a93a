using System;
using System.ComponentModel;
using System.Windows.Media;
using Common.Managers;
using gardaLia.Engine;

namespace gardaLia
{
    /// <summary>
    /// The self-view image the capture renders into, shared by the windows that show it: made on
    /// the first AddRef, released after the last RemoveRef or at shutdown. While it exists, the
    /// capture manager's frames are drawn by a SelfViewRenderer whose surface is the image's back
    /// buffer.
    /// </summary>
    public class VideoCaptureFrameManager : INotifyPropertyChanged
    {
        private static VideoCaptureFrameManager _instance;
        private readonly object _lock = new object();
        private int refCount;
        private DirectXImagePlayback _image;
        private SelfViewRenderer _renderer;
        private IntPtr _refusedSurface;

        public static VideoCaptureFrameManager Instance => _instance ??= new VideoCaptureFrameManager();

        public event PropertyChangedEventHandler PropertyChanged;

        public ImageSource SelfViewImage => _image?.ImageSource;

        public void AddRefD3DImage()
        {
            if (refCount++ != 0)
                return;
            _image = new DirectXImagePlayback(0, 0);
            lock (_lock)
                _renderer = new SelfViewRenderer();
            VideoCaptureManager.Instance.NewFrame += CaptureManager_NewFrame;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelfViewImage)));
        }

        public void RemoveRefD3DImage()
        {
            if (refCount == 0)
                return;
            if (--refCount == 0)
                Release();
        }

        public static void Shutdown()
        {
            if (_instance == null)
                return;
            if (_instance.refCount != 0)
                _instance.Release();
            _instance.refCount = 0;
            _instance = null;
        }

        private void Release()
        {
            VideoCaptureManager.Instance.NewFrame -= CaptureManager_NewFrame;
            lock (_lock)
            {
                _renderer.Dispose();
                _renderer = null;
                _refusedSurface = IntPtr.Zero;
            }
            _image.Dispose();
            _image = null;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelfViewImage)));
        }

        /// <summary>
        /// Runs on the capture side: the frame is drawn there, and the image, which belongs to the
        /// thread that made it, is pointed at the drawn surface on that thread.
        /// </summary>
        private void CaptureManager_NewFrame(IntPtr frame, int width, int height, ColorSpace colorSpace)
        {
            DirectXImagePlayback image = _image;
            IntPtr surface;
            lock (_lock)
            {
                if (_renderer == null || image == null)
                    return;
                surface = _renderer.Draw(frame, width, height, colorSpace);
            }
            if (surface != IntPtr.Zero)
                image.ImageSource.Dispatcher.BeginInvoke(new Action(() => ShowSurface(image, surface, width, height)));
        }

        private void ShowSurface(DirectXImagePlayback image, IntPtr surface, int width, int height)
        {
            // A surface the renderer has since released or replaced is not shown, nor one the image
            // has refused as a surface it cannot share; the image then stays blank.
            lock (_lock)
            {
                if (_image != image || _renderer == null || _renderer.Surface != surface || surface == _refusedSurface)
                    return;
                try
                {
                    image.SetSurface(surface, width, height);
                }
                catch (Exception)
                {
                    _refusedSurface = surface;
                }
            }
        }
    }
}
