/*
 * Managed front end for a native media session that plays a URL. Playback commands and position
 * queries go straight to the session pointer. Status, back-buffer and drawing-area notifications
 * come back through private callbacks, which convert the native values and raise three public
 * events. The event accessors are synchronized on the instance, and each raise method reads its
 * delegate field once before invoking it. Disposal deletes the session, frees any allocated
 * GCHandles and, on the disposing path, disposes the Media Foundation instance.
 */
namespace gardaLia.Players
{
    using gardaLia.Devices;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows;

    public partial class VideoURLPlayer : IDisposable
    {
        private Action<PlayerStatus> m_StatusEvent;
        private Action<IntPtr> m_SendBackBufferEvent;
        private Action<Int32Rect> m_RefreshDrawingAreaEvent;
        /// <summary>
        /// Each handle is freed in dispose only when IsAllocated is true, so a handle that was
        /// never allocated is skipped.
        /// </summary>
        private GCHandle m_gcRefreshDrawingAreaHandle;
        private GCHandle m_gcSendBackBufferHandle;
        private GCHandle m_gcStatusHandle;
        private readonly MFInstance mediaFoundationInstance;
        private unsafe MFVideoURLSession* m_session;

        public event Action<PlayerStatus> VideoStatusUpdate
        {
            // Synchronized on an instance method locks this object, so concurrent subscribers
            // cannot lose each other's handlers in the combine-and-store step.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_StatusEvent = (Action<PlayerStatus>)Delegate.Combine(m_StatusEvent, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_StatusEvent = (Action<PlayerStatus>)Delegate.Remove(m_StatusEvent, value);
                GC.KeepAlive(this);
            }
        }

        public event Action<IntPtr> BackBufferUpdate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_SendBackBufferEvent = (Action<IntPtr>)Delegate.Combine(m_SendBackBufferEvent, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_SendBackBufferEvent = (Action<IntPtr>)Delegate.Remove(m_SendBackBufferEvent, value);
                GC.KeepAlive(this);
            }
        }

        public event Action<Int32Rect> DrawingAreaUpdate
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_RefreshDrawingAreaEvent = (Action<Int32Rect>)Delegate.Combine(m_RefreshDrawingAreaEvent, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_RefreshDrawingAreaEvent = (Action<Int32Rect>)Delegate.Remove(m_RefreshDrawingAreaEvent, value);
                GC.KeepAlive(this);
            }
        }

        private void ___dispose()
        {
            dispose();
        }

        private unsafe void dispose()
        {
            if (m_session != null)
            {
                // The pointer is cleared after Delete so that a repeated dispose does not delete
                // the session twice.
                m_session->Delete(1u);
                m_session = null;
            }
            if (m_gcStatusHandle.IsAllocated)
            {
                m_gcStatusHandle.Free();
            }
            if (m_gcRefreshDrawingAreaHandle.IsAllocated)
            {
                m_gcRefreshDrawingAreaHandle.Free();
            }
            if (m_gcSendBackBufferHandle.IsAllocated)
            {
                m_gcSendBackBufferHandle.Free();
            }
            GC.KeepAlive(this);
        }

        public unsafe void Pause()
        {
            // Requires a live session: after Dispose, m_session is null, and these forwarding
            // methods dereference it without a check.
            m_session->Pause();
            GC.KeepAlive(this);
        }

        public unsafe void Play()
        {
            m_session->Play();
            GC.KeepAlive(this);
        }

        public unsafe void Stop()
        {
            m_session->Stop();
            GC.KeepAlive(this);
        }

        public unsafe void Skip(int skipEntries)
        {
            m_session->Skip(skipEntries);
            GC.KeepAlive(this);
        }

        public unsafe void Seek(long position, [MarshalAs(UnmanagedType.U1)] bool scrub)
        {
            m_session->Seek(position, scrub);
            GC.KeepAlive(this);
        }

        public unsafe void SetPlaybackRate(float rate)
        {
            m_session->SetPlaybackRate(rate);
            GC.KeepAlive(this);
        }

        public unsafe long GetPosition()
        {
            // Position and duration are returned exactly as the session reports them, with no
            // conversion.
            long num = m_session->GetPosition();
            GC.KeepAlive(this);
            return num;
        }

        public unsafe long GetDuration()
        {
            long num = m_session->GetDuration();
            GC.KeepAlive(this);
            return num;
        }

        [SpecialName]
        protected void raise_VideoStatusUpdate(PlayerStatus value0)
        {
            // Copying the field to a local means a handler removed on another thread between the
            // null check and the call cannot turn the field null underneath it.
            Action<PlayerStatus> action6 = m_StatusEvent;
            if (action6 != null)
            {
                action6(value0);
            }
        }

        [SpecialName]
        protected void raise_BackBufferUpdate(IntPtr value0)
        {
            Action<IntPtr> action5 = m_SendBackBufferEvent;
            if (action5 != null)
            {
                action5(value0);
            }
        }

        [SpecialName]
        protected void raise_DrawingAreaUpdate(Int32Rect value0)
        {
            Action<Int32Rect> action4 = m_RefreshDrawingAreaEvent;
            if (action4 != null)
            {
                action4(value0);
            }
        }

        private void StatusUpdate(VideoURLStatus status)
        {
            // This is a plain numeric cast, so the two enums must share values. A status with no
            // PlayerStatus counterpart passes through as an undefined PlayerStatus.
            raise_VideoStatusUpdate((PlayerStatus)status);
        }

        private unsafe void SendBackBuffer(IDirect3DSurface9* backBuffer)
        {
            // Only the pointer value is wrapped for subscribers; nothing here changes the
            // surface's ownership.
            IntPtr local = new IntPtr((void*)backBuffer);
            raise_BackBufferUpdate(((IntPtr)local));
            GC.KeepAlive(this);
        }

        private void RefreshDrawingArea(int left, int right, int width, int height)
        {
            // The four arguments go to Int32Rect as X, Y, Width and Height, in that order.
            Int32Rect local = new Int32Rect(left, right, width, height);
            raise_DrawingAreaUpdate(((Int32Rect)local));
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The finally ensures the Media Foundation instance is disposed even if session
                // teardown or handle freeing throws. The disposing-false path calls dispose alone
                // and leaves mediaFoundationInstance untouched.
                try
                {
                    ___dispose();
                }
                finally
                {
                    mediaFoundationInstance.Dispose();
                }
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

        /// <summary>
        /// Delegate signatures matching the three private callbacks RefreshDrawingArea,
        /// SendBackBuffer and StatusUpdate.
        /// </summary>
        private delegate void RefreshDrawingDelegate(int left, int right, int width, int height);

        private unsafe delegate void SendBackBufferDelegate(IDirect3DSurface9* backBuffer);

        private delegate void StatusDelegate(VideoURLStatus status);
    }
}
