/*
 * Abstract Direct3D 9 renderer that owns a device, a surface, a vertex buffer and a pixel shader
 * for drawing frames into a window. Subclasses supply format-specific texture upload, rendering,
 * resizing and resource creation through the abstract members. The constructor records the window
 * handle, shader stream and size before running Initialize. The result of Initialize is exposed
 * through InitializeSucceeded, which callers should check before rendering.
 */
namespace ManagedDirectX
{
    using gardaLia.Devices;
    using System;
    using System.IO;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public abstract partial class DirectXPlayback : IDisposable
    {
        protected uint Width;
        protected uint Height;
        protected unsafe IDirect3D9* d3d;
        protected unsafe IDirect3DDevice9* d3ddevice;
        protected unsafe IDirect3DSurface9* d3dSurface;
        protected unsafe IDirect3DVertexBuffer9* vertexBuffer;
        protected unsafe IDirect3DPixelShader9* pixelShader;
        protected unsafe uint* ShaderData;
        private IntPtr m_windowHandle;
        private UnmanagedMemoryStream m_shaderStream;
        private bool m_initializeSucceeded;

        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool Render();
        public abstract void WriteToTexture(FrameInfo info);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool RenderSizeChange(int width, int height);
        protected abstract void TextureCleanup();
        [return: MarshalAs(UnmanagedType.U1)]
        protected abstract bool CreateResources();

        public DirectXPlayback(IntPtr windowHandle, int width, int height, UnmanagedMemoryStream shaderStream)
        {
            m_windowHandle = windowHandle;
            m_shaderStream = shaderStream;
            m_initializeSucceeded = false;
            // Casting to uint turns a negative size into a large value, e.g. -1 becomes
            // 4294967295.
            Width = (uint)width;
            Height = (uint)height;
            // This runs inside the base constructor, so the fields above must be set first, and
            // any derived-class constructor body runs only after it returns.
            m_initializeSucceeded = Initialize();
        }

        private void ___dispose()
        {
            dispose();
        }

        public unsafe IntPtr GetSurface()
        {
            IntPtr local;
            // Hands out the raw surface pointer wrapped in an IntPtr; the value is zero while no
            // surface has been assigned.
            IntPtr ptr = new IntPtr((void*)d3dSurface);
            local = ptr;
            GC.KeepAlive(this);
            return local;
        }

        public bool InitializeSucceeded
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool local;
                local = m_initializeSucceeded;
                return local;
            }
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
