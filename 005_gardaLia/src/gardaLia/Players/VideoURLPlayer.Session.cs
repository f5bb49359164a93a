namespace gardaLia.Players
{
    using gardaLia.Devices;
    using System.Runtime.InteropServices;

    public partial class VideoURLPlayer
    {
        /// <summary>
        /// Opens the URL in a native session. The session calls back through the three delegates,
        /// which the GCHandles keep alive until dispose() has deleted the session.
        /// </summary>
        public unsafe VideoURLPlayer(string url)
        {
            mediaFoundationInstance = new MFInstance();
            StatusDelegate status = StatusUpdate;
            SendBackBufferDelegate backBuffer = SendBackBuffer;
            RefreshDrawingDelegate drawingArea = RefreshDrawingArea;
            m_gcStatusHandle = GCHandle.Alloc(status);
            m_gcSendBackBufferHandle = GCHandle.Alloc(backBuffer);
            m_gcRefreshDrawingAreaHandle = GCHandle.Alloc(drawingArea);
            m_session = MFVideoURLSession.Create(url, Marshal.GetFunctionPointerForDelegate(status),
                Marshal.GetFunctionPointerForDelegate(backBuffer), Marshal.GetFunctionPointerForDelegate(drawingArea));
        }
    }
}
