/*
 * Camera attributes backed by a Media Foundation media type pointer together with a DirectShow
 * AM_MEDIA_TYPE representation, both released through the dispose pattern. GetMediaType returns
 * the DirectShow form, not the Media Foundation one.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace gardaLia.Devices
{
    public partial class MFCameraAttributes : CameraAttributes, IDisposable
    {
        private unsafe IMFMediaType* m_mediaType;
        private unsafe _AMMediaType*  m_pDShowRepresentation;

        private void ___dispose()
        {
            dispose();
        }

        /// <summary>
        /// Reads and writes m_mediaType directly; the setter stores the pointer as given and does
        /// nothing with any previous value.
        /// </summary>
        public unsafe IMFMediaType* m_pMediaType
        {
            get
            {
                IMFMediaType* local;
                local = m_mediaType;
                return local;
            }
            set
            {
                m_mediaType = value;
            }
        }

        /// <summary>
        /// Returns the stored pointer itself, so callers share it with this object.
        /// </summary>
        public override unsafe _AMMediaType* GetMediaType()
        {
            _AMMediaType* local;
            local = m_pDShowRepresentation;
            return local;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ___dispose();
            }
            else
            {
                dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
