/*
 * Handles teardown for a Media Foundation camera. Dispose(true) releases the capture, which calls
 * CoUninitialize, and then disposes the Media Foundation instance. Dispose(false) only calls
 * CoUninitialize.
 */
using System;
using System.Runtime.InteropServices;

namespace gardaLia.Devices
{
    public unsafe partial class MFCameraCapture : CameraCapture, IDisposable
    {
        #region Definitions
        private readonly MFInstance mediaFoundationInstance;
        #endregion

        [DllImport("ole32.dll")]
        private static extern void CoUninitialize();

        private void ReleaseCapture()
        {
            this.UninitializeCom();
        }
        private void UninitializeCom()
        {
            CoUninitialize();
            GC.KeepAlive(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.ReleaseCapture();
                }
                finally
                {
                    // Sits in finally so the Media Foundation instance is disposed even when
                    // ReleaseCapture throws.
                    this.mediaFoundationInstance.Dispose();
                }
            }
            else
            {
                this.UninitializeCom();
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
