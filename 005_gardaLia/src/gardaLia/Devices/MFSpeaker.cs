/*
 * Plays audio through a native renderer pointer. Start and Stop take SpeakerProcessingLock through
 * ScopeLock, so they cannot interleave with each other. Both Dispose paths end in Stop, which
 * frees the device ID string and stops the renderer. GC.KeepAlive calls keep the object reachable
 * until each native call has finished.
 */
using System;
using System.Runtime.InteropServices;

namespace gardaLia.Devices
{
    public unsafe partial class MFSpeaker
        : Speaker, IDisposable
    {
        private WinAudioRenderer* m_audioRenderer;
        private IMMDevice* m_pDevice;
        private object SpeakerProcessingLock;
        private IPropertyStore* m_pPS;
        private int m_speakerDeviceIndex;
        /// <summary>
        /// Allocated with CoTaskMem. Stop frees it and sets it to null, so a second Stop passes
        /// null to FreeCoTaskMem, which ignores a null pointer.
        /// </summary>
        private char* m_speakerDeviceID;

        private void ReleaseSpeaker()
        {
            this.Stop();
        }
        private void DestroySpeaker()
        {
            this.ReleaseSpeaker();
        }
        /// <summary>
        /// Start the object if it is not started. If it is already started, turn on its outputs.
        /// </summary>
        public override void Start()
        {
            using (ScopeLock sl = new ScopeLock(SpeakerProcessingLock))
            {
                // If the renderer is already running, Start returns without calling Start again.
                if (WinAudioRenderer.IsStarted(m_audioRenderer))
                {
                    GC.KeepAlive(this);
                    return;
                }
                WinAudioRenderer.Start(m_audioRenderer);
            }
            GC.KeepAlive(this);

        }

        /// <summary>
        /// Stop the object.
        /// </summary>
        public override void Stop()
        {
            using (ScopeLock sl = new ScopeLock(SpeakerProcessingLock))
            {
                // Frees the ID before stopping the renderer, whether or not a renderer exists.
                Marshal.FreeCoTaskMem((IntPtr)m_speakerDeviceID);
                m_speakerDeviceID = null;

                if (m_audioRenderer != null)
                {
                    WinAudioRenderer.Stop(m_audioRenderer);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns speaker index
        /// </summary>
        /// <returns>Speaker index</returns>
        public int GetSpeakerIndex()
        {
            return m_speakerDeviceIndex;
        }

        public override AudioConfiguration GetAudioConfiguration()
        {
            AudioConfiguration result;
            // With no renderer, the method returns null rather than throwing, so callers must
            // check for null.
            if (m_audioRenderer == null)
            {
                GC.KeepAlive(this);
                result = null;
            }
            else
            {
                AudioConfiguration configuration = WinAudioRenderer.GetAudioConfiguration(m_audioRenderer);
                GC.KeepAlive(this);
                result = configuration;
            }
            return result;
        }
        /// <summary>
        /// Both branches reach Stop: DestroySpeaker calls ReleaseSpeaker, which calls Stop. So
        /// disposing true or false does the same work.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DestroySpeaker();
            }
            else
            {
                this.ReleaseSpeaker();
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
