using System;
using System.Collections.Generic;
using System.Threading;

namespace gardaLia.Devices
{
    /// <summary>
    /// A Media Foundation capture device. Start runs the capture at CurrentAttribute, delivering
    /// each frame in OutputFormat at the encode size to ReceiveFrame. A frame stays valid until
    /// the next one has been delivered or the camera stops; then the camera frees it.
    /// </summary>
    public class Camera
    {
        private readonly MFCaptureDevice m_device;
        private CameraController m_controller;
        private CameraFrameBuffer m_lastFrame;

        public Action<CameraFrameBuffer> ReceiveFrame;
        public Action<CameraFrameBuffer> ReceiveSnapshot;
        public event Action<CameraStates> CameraStateChange;

        internal Camera(MFCaptureDevice device, List<CameraAttributes> attributes)
        {
            m_device = device;
            Name = device.FriendlyName;
            DeviceID = device.SymbolicLink;
            Attributes = attributes;
            CurrentAttribute = attributes.Count > 0 ? attributes[0] : null;
            OutputFormat = VideoFormat.RGB24;
            if (CurrentAttribute != null)
                CaptureDimensions(CurrentAttribute, CurrentAttribute.Width, CurrentAttribute.Height);
        }

        public string Name { get; private set; }
        public string DeviceID { get; private set; }
        public List<CameraAttributes> Attributes { get; private set; }
        public CameraAttributes CurrentAttribute { get; set; }
        public VideoFormat OutputFormat { get; set; }
        public int EncodeWidth { get; private set; }
        public int EncodeHeight { get; private set; }
        public CameraStates CurrentState { get; private set; } = CameraStates.Stopped;

        /// <summary>
        /// Chooses the capture mode and the size frames are handed on at. A running capture
        /// carries on at the new size.
        /// </summary>
        public void CaptureDimensions(CameraAttributes attributes, int width, int height)
        {
            CurrentAttribute = attributes;
            EncodeWidth = width;
            EncodeHeight = height;
            if (CurrentState == CameraStates.Active && !StartDevice())
                SetState(CameraStates.Error);
        }

        public CameraController GetCameraController()
        {
            if (m_controller == null)
            {
                unsafe
                {
                    m_controller = new CameraController(IAMCameraControl.Create(m_device, 0), IAMVideoProcAmp.Create(m_device));
                }
            }
            return m_controller;
        }

        public void Start()
        {
            if (CurrentAttribute == null)
                return;
            SetState(StartDevice() ? CameraStates.Active : CameraStates.Error);
        }

        public void Stop()
        {
            m_device.Stop();
            Interlocked.Exchange(ref m_lastFrame, null)?.Dispose();
            SetState(CameraStates.Stopped);
        }

        /// <summary>
        /// MJPG modes arrive compressed and go through MJPGDecoder; other modes come from the
        /// source already in the output format.
        /// </summary>
        private bool StartDevice()
        {
            var attributes = CurrentAttribute;
            int width = EncodeWidth, height = EncodeHeight;
            VideoFormat format = OutputFormat;
            bool mjpg = attributes.VideoFormat == VideoFormat.MJPG || attributes.VideoFormat == VideoFormat.MJPGC;
            return m_device.Start(mjpg ? VideoFormat.MJPG : format, width, height, (int)attributes.FrameRate, (buffer, length) =>
            {
                var frame = mjpg ? MJPGDecoder.Decode(buffer, length, format, attributes)
                    : new CameraFrameBuffer(buffer, length, width, height, format, attributes);
                if (frame == null)
                    return;
                var previous = Interlocked.Exchange(ref m_lastFrame, frame);
                ReceiveFrame?.Invoke(frame);
                previous?.Dispose();
            });
        }

        private void SetState(CameraStates state)
        {
            CurrentState = state;
            CameraStateChange?.Invoke(state);
        }
    }
}
